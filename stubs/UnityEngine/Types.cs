// Stand-in for the Unity engine, not the engine itself: the value types, physics queries and
// inspector attributes that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        /// <summary>
        /// This struct carries no rotation data at all, so identity and every other value are the
        /// same and setting a rotation has no effect.
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// The project's layer names, which Unity keeps in its settings: a name is given the next
        /// layer the first time it is asked for.
        /// </summary>
        private static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// An unknown name is given the next free index instead of -1 as in Unity. Since Default
        /// holds 0, the first new name gets 1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName))
                names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, layerName) => mask | 1 << NameToLayer(layerName));
    }

    public static class Physics
    {
        /// <summary>
        /// Hits the nearest active collider box, on a layer in the mask, that the ray crosses
        /// within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // A ray that starts inside a box hits it at distance 0, unlike Unity's
            // Physics.Raycast, which misses colliders that contain the ray's origin.
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (var go in GameObject.scene)
                if (go.activeInHierarchy && (layerMask & 1 << go.layer) != 0)
                    foreach (var collider in go.components.OfType<Collider>())
                        if (collider.Cross(ray, out float distance) && distance <= maxDistance && distance < nearest)
                        {
                            nearest = distance;
                            hitInfo = new RaycastHit { collider = collider, point = ray.origin + ray.direction * distance };
                        }
            return hitInfo.collider != null;
        }
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
