// Stand-in for the Unity engine, not the engine itself: the objects, components and hierarchy
// that the game's scripts call, doing their plain work on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type) => GameObject.scene.Where(go => go.activeInHierarchy)
            .SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();

        /// <summary>
        /// Copies the object, its components' field values and its children; the copy is a root.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = original.Clone(null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Wake();
            return copy;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Every object of the running scene, in the order of creation.
        /// </summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            scene.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only Awake is ever sent from here; there is no OnEnable or OnDisable, unlike Unity.
            activeSelf = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.gameObject = this;
            // A Transform added to an object takes the place of its own, as a RectTransform does.
            if (component is Transform transformComponent)
                components[0] = transformComponent;
            else
                components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T found)
                    return found;
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found)
                    return found;
            return default;
        }

        /// <summary>
        /// Inactive children are searched too, unlike Unity's GetComponentInChildren(), which by
        /// default returns only components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (GetComponent<T>() is T found)
                return found;
            foreach (var child in transform.children)
                if (child.gameObject.GetComponentInChildren<T>() is T inChild)
                    return inChild;
            return default;
        }

        /// <summary>
        /// Sends Awake to each behaviour of this active subtree that has not had it yet.
        /// </summary>
        internal void Wake()
        {
            if (!activeInHierarchy)
                return;
            foreach (var component in components.ToArray())
                if (component is MonoBehaviour behaviour && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Send("Awake");
                }
            foreach (var child in transform.children.ToArray())
                child.gameObject.Wake();
        }

        internal void Send(string message, params object[] args)
        {
            foreach (var component in components.ToArray())
                (component as MonoBehaviour)?.Send(message, args);
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            copy.components.Clear();
            foreach (var component in components)
                copy.components.Add(component.CloneFor(copy));
            copy.transform.parent = parent;
            foreach (var child in transform.children)
                child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual Component CloneFor(GameObject owner)
        {
            // Field values are copied as they are, so a reference to another object inside the
            // original's hierarchy still points at the original. Unity instead redirects such
            // references to the copies.
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    /// <summary>
    /// Position only: no rotation or scale is applied.
    /// </summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 right => new Vector3(1, 0, 0);
        public Vector3 up => new Vector3(0, 1, 0);

        public Transform Find(string childName) => children.Find(child => child.gameObject.name == childName);

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Transform)base.CloneFor(owner);
            copy._parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);

        /// <summary>
        /// Calls the message by name on the behaviour's type or the nearest base type declaring it,
        /// private ones too.
        /// </summary>
        internal void Send(string message, params object[] args)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, flags);
                if (method != null)
                {
                    // An exception thrown by the message reaches the caller and stops the step,
                    // unlike Unity, which logs it and goes on.
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return;
                }
            }
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CloneFor(owner);
            copy.awoken = copy.started = false;
            return copy;
        }
    }
}
