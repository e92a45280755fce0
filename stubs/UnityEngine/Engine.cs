// Stand-in for the Unity engine's player loop: simulated time, frames, coroutines, delayed
// destruction, copies of prefabs and scene loading through the host's scene builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float realtimeSinceStartup;
        public static float timeSinceLevelLoad;
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal float resumeAt;
        internal bool done;

        /// <summary>Runs the routine to its next yield; an exception is logged and ends it.</summary>
        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                done = true;
            }

            wait = done ? null : routine.Current;
            if (wait is WaitForSeconds w)
                resumeAt = Time.time + w.seconds;
        }

        internal bool Ready(bool endOfFrame) => wait switch
        {
            WaitForEndOfFrame => endOfFrame,
            WaitForSeconds => !endOfFrame && Time.time >= resumeAt - 0.0001f,
            Coroutine inner => !endOfFrame && inner.done,
            _ => !endOfFrame
        };
    }

    /// <summary>Drives the stand-in: the host registers scene builders, loads a scene and runs frames.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        internal static string ActiveScene = string.Empty;
        internal static string PendingScene;
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(GameObject obj, float at)> Doomed = new List<(GameObject, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Every object of the loaded scene, parents before children, in hierarchy order.</summary>
        public static IEnumerable<GameObject> Objects() => Roots.ToList().SelectMany(Tree).Where(o => !o.destroyed);

        private static IEnumerable<GameObject> Tree(Transform t) =>
            new[] { t.gameObject }.Concat(t.children.ToList().SelectMany(Tree));

        /// <summary>Destroys the scene's objects and builds the named one at once.</summary>
        public static void Load(string scene)
        {
            foreach (var root in Roots.ToList())
                Kill(root.gameObject);
            Doomed.Clear();
            Coroutines.Clear();
            ActiveScene = scene;
            Time.timeSinceLevelLoad = 0f;
            Scenes[scene]();
        }

        public static void Run(float seconds)
        {
            for (var i = 0; i < Math.Round(seconds / FrameTime); i++)
                Frame();
        }

        public static void Frame()
        {
            // Every frame lasts exactly 1/30 s of simulated time here, unlike Unity, where
            // deltaTime is the measured frame time.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            // realtimeSinceStartup follows the simulated frames here, whereas in Unity it reads
            // the real clock.
            Time.realtimeSinceStartup += FrameTime;
            Time.timeSinceLevelLoad += FrameTime;

            foreach (var b in Behaviours().Where(b => !b.started && b.enabled).ToList())
            {
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine)
                    b.StartCoroutine(routine);
            }

            foreach (var b in Behaviours().Where(b => b.enabled).ToList())
                Send(b, "Update");
            Resume(false);
            foreach (var b in Behaviours().Where(b => b.enabled).ToList())
                Send(b, "LateUpdate");
            Resume(true);

            foreach (var doomed in Doomed.Where(d => d.at <= Time.time + 0.0001f).ToList())
            {
                Doomed.Remove(doomed);
                Kill(doomed.obj);
            }

            if (PendingScene == null)
                return;
            var scene = PendingScene;
            PendingScene = null;
            Load(scene);
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            Objects().SelectMany(o => o.components.OfType<MonoBehaviour>());

        private static void Resume(bool endOfFrame)
        {
            Coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (var c in Coroutines.ToList().Where(c => !c.done && !c.owner.destroyed && c.Ready(endOfFrame)))
                c.Step();
        }

        internal static Coroutine StartCoroutine(IEnumerator routine, MonoBehaviour owner)
        {
            var coroutine = new Coroutine { routine = routine, owner = owner };
            Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Calls a message method found by name, private ones too, as Unity does.</summary>
        internal static object Send(object target, string message)
        {
            var key = (target.GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                Messages[key] = method;
            }

            try
            {
                return method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
                return null;
            }
        }

        internal static void Destroy(GameObject obj, float delay) => Doomed.Add((obj, Time.time + delay));

        private static void Kill(GameObject obj)
        {
            var t = obj.transform;
            (t.parent == null ? Roots : t.parent.children).Remove(t);
            foreach (var o in Tree(t).ToList())
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
        }

        /// <summary>
        /// An independent copy: own components and children; references into the original point into
        /// the copy. Awake runs on the copy's behaviours.
        /// </summary>
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Clone(original, parent, map);
            foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped))
                            field.SetValue(component, mapped);
            }

            // Only Awake is sent to the copies, whereas Unity's Instantiate also calls OnEnable on
            // the enabled behaviours of an active copy.
            foreach (var behaviour in map.Values.OfType<MonoBehaviour>())
                Send(behaviour, "Awake");
            return copy;
        }

        private static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name);
            map[original] = copy;
            map[original.transform] = copy.transform;
            if (parent != null)
                copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            foreach (var component in original.components)
            {
                var c = (Component)component.Copy();
                c.gameObject = copy;
                copy.components.Add(c);
                map[component] = c;
            }

            foreach (var child in original.transform.children)
                Clone(child.gameObject, copy.transform, map);
            return copy;
        }
    }
}
