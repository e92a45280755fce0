// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): what the game's scripts call, kept in plain lists, no rendering.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        internal Object Copy() => (Object)MemberwiseClone();

        public static GameObject Instantiate(GameObject original) => Engine.Copy(original, null);

        public static void Destroy(GameObject obj, float t = 0f) => Engine.Destroy(obj, t);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform(this);
            Engine.Roots.Add(transform);
        }

        public Transform transform { get; }

        /// <summary>
        /// Here only destruction turns this false; in Unity it is also false while this object or
        /// any parent is deactivated.
        /// </summary>
        public bool activeInHierarchy => !destroyed;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }

        public static GameObject Find(string name) => Engine.Objects().FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine, this);

        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    /// <summary>Position, scale and rotation relative to the parent; children in hierarchy order.</summary>
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        internal Transform(GameObject owner) => gameObject = owner;

        /// <summary>Setting the parent keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var world = position;
                (_parent == null ? Engine.Roots : _parent.children).Remove(this);
                _parent = value;
                (value == null ? Engine.Roots : value.children).Add(this);
                // Only localPosition is recomputed here; Unity's parent setter also changes local
                // rotation and scale so that the world ones stay the same.
                localPosition = value == null ? world : Vector3.Scale(world - value.position, new Vector3(1f / value.lossyScale.x, 1f / value.lossyScale.y, 1f / value.lossyScale.z));
            }
        }

        /// <summary>
        /// Parent localEulerAngles are ignored here, so a rotated parent does not turn its
        /// children's offsets, unlike in Unity.
        /// </summary>
        public Vector3 position => _parent == null ? localPosition : _parent.position + Vector3.Scale(localPosition, _parent.lossyScale);

        private Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(localScale, _parent.lossyScale);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
