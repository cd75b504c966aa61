// Stand-in for the Unity engine, not the engine itself: the player loop (a fixed step of 50 a
// second), coroutines, time, input and the other static services that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The engine's own part, which a host program drives: each Step is one frame.
    /// </summary>
    public static class Engine
    {
        public const int StepsPerSecond = 50;
        private static int frame;
        private static readonly List<Routine> routines = new List<Routine>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        private class Routine
        {
            public IEnumerator body;
            public int frame;
            public float resumeAt;
        }

        internal static void StartCoroutine(IEnumerator body)
        {
            var routine = new Routine { body = body };
            routines.Add(routine);
            Advance(routine);
        }

        private static void Advance(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            // null and WaitForFixedUpdate resume on the next step.
            routine.frame = frame;
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        public static void Step()
        {
            frame++;
            Time.time = frame / (float)StepsPerSecond;
            var behaviours = Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours)
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            SendTriggers();
            foreach (var behaviour in behaviours)
                if (behaviour.started && behaviour.gameObject.activeInHierarchy)
                    behaviour.Send("Update");
            foreach (var routine in routines.ToArray())
                if (routine.frame < frame && Time.time + 0.0001f >= routine.resumeAt)
                    Advance(routine);
            Input.keysDown.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * StepsPerSecond); i > 0; i--)
                Step();
        }

        /// <summary>
        /// OnTriggerEnter2D goes to a trigger's object when an active box starts to overlap it.
        /// </summary>
        private static void SendTriggers()
        {
            var colliders = Object.FindObjectsOfType(typeof(Collider2D)).Cast<Collider2D>().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
                foreach (var other in colliders)
                    if (other != trigger && trigger.Overlaps(other) && now.Add((trigger, other)) && !touching.Contains((trigger, other)))
                        trigger.gameObject.Send("OnTriggerEnter2D", other);
            touching = now;
        }

        /// <summary>
        /// Sends OnApplicationQuit to every behaviour and empties the scene.
        /// </summary>
        internal static void Quit()
        {
            foreach (var go in GameObject.scene.ToArray())
                go.Send("OnApplicationQuit");
            GameObject.scene.Clear();
            routines.Clear();
            touching.Clear();
            Input.keysDown.Clear();
            frame = 0;
            Time.time = 0;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => 1f / Engine.StepsPerSecond;
    }

    public enum KeyCode
    {
        None = 0,
        Alpha1 = 49,
        Mouse0 = 323,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Screen pixels from the bottom left; the host sets it.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>
        /// The host's key press: the key is down for the next step.
        /// </summary>
        public static void Press(KeyCode key) => keysDown.Add(key);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => source.Next(minInclusive, maxExclusive);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// Editor gizmo: nothing is drawn here.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Application
    {
        /// <summary>
        /// Refused, as the engine refuses it, inside a behaviour's constructor or field initializers.
        /// </summary>
        public static string streamingAssetsPath => new System.Diagnostics.StackTrace().GetFrames()
            .Any(f => f.GetMethod() is System.Reflection.ConstructorInfo c && typeof(MonoBehaviour).IsAssignableFrom(c.DeclaringType))
            ? throw new InvalidOperationException("get_streamingAssetsPath is not allowed to be called from a MonoBehaviour constructor")
            : Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void Quit() => Engine.Quit();
    }

    public static class Resources
    {
        /// <summary>
        /// An asset named after the file found at the path under Resources/, whatever its
        /// extension, else null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder) || Directory.GetFiles(folder, Path.GetFileName(full) + ".*").Length == 0)
                return null;
            var asset = Activator.CreateInstance<T>();
            asset.name = Path.GetFileName(full);
            return asset;
        }
    }
}
