// Stand-in for the Unity engine, not the engine itself: the assets and built-in components that
// the game's scripts call. Nothing is drawn; each clip played prints a line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        public bool flipX;
    }

    /// <summary>
    /// Any parameter name is accepted and stored, and a trigger stays true. There is no Animator
    /// Controller or state machine behind it, unlike Unity.
    /// </summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop is called, even after the clip would have ended,
            // unlike Unity.
            isPlaying = clip != null;
            if (isPlaying)
                Console.WriteLine("[music] " + clip.name);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
                Console.WriteLine("[sound] " + clip.name);
        }
    }

    /// <summary>
    /// Orthographic and unrotated: it looks along +z.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;

        /// <summary>
        /// This returns the first active Camera found, whereas Unity looks for the camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => (Camera)FindObjectOfType(typeof(Camera));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            var offset = new Vector3((pos.x / Screen.width * 2 - 1) * halfWidth, (pos.y / Screen.height * 2 - 1) * orthographicSize, 0);
            return new Ray(transform.position + offset, new Vector3(0, 0, 1));
        }
    }

    /// <summary>
    /// A box around its object's position.
    /// </summary>
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Cross(Ray ray, out float distance)
        {
            var min = transform.position + center - size * 0.5f;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { min.x, min.y, min.z };
            float[] high = { min.x + size.x, min.y + size.y, min.z + size.z };
            float enter = 0, exit = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0)
                {
                    if (origin[i] < low[i] || origin[i] > high[i])
                        exit = -1;
                    continue;
                }
                float t1 = (low[i] - origin[i]) / direction[i], t2 = (high[i] - origin[i]) / direction[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            distance = enter;
            return enter <= exit;
        }
    }

    /// <summary>
    /// A box around its object's position, in x and y.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        internal bool Overlaps(Collider2D other)
        {
            Vector2 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x + offset.x - b.x - other.offset.x) < (size.x + other.size.x) / 2
                && Math.Abs(a.y + offset.y - b.y - other.offset.y) < (size.y + other.size.y) / 2;
        }
    }
}
