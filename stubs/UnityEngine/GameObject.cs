// Stand-in for the Unity engine, which does not run here: a plain replacement with only the members
// that the game's scripts and the example call. GameObjects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            Attach(transform = new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !transform.root.gameObject.prefab;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Refresh();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Serialize(component, component);
            Refresh();
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.Find(obj => obj.tag == tag && obj.InScene && obj.activeInHierarchy);

        // Awakes, enables or disables the behaviours of this object and its children as their state asks.
        internal void Refresh()
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray()) behaviour.Refresh();
            foreach (Transform child in transform) child.gameObject.Refresh();
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name + "(Clone)") { tag = tag, active = active };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components.Skip(1))
            {
                Component part = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(part);
                Serialize(component, part);
            }
            foreach (Transform child in transform) child.gameObject.Clone(copy.transform);
            return copy;
        }

        internal override void Destroyed()
        {
            base.Destroyed();
            foreach (Transform child in transform) child.gameObject.Destroyed();
            foreach (Component component in components.ToArray()) component.Destroyed();
            transform.SetParent(null);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal override void Destroyed()
        {
            base.Destroyed();
            gameObject.components.Remove(this);
        }
    }

    public enum Space { World, Self }

    // Keeps a parent; localPosition is the position relative to it (parents here are neither turned
    // nor scaled). Enumerating a transform gives its children, as in Unity.
    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public Vector3 localPosition { get; set; }
        /// <summary>
        /// Rotation here is a System.Numerics quaternion, unlike Unity, whose Transform.rotation is
        /// a UnityEngine.Quaternion.
        /// </summary>
        public System.Numerics.Quaternion rotation { get; set; } = System.Numerics.Quaternion.Identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// This keeps localPosition, so the world position moves with the new parent. Unity's
        /// SetParent(parent) keeps the world position by default.
        /// </summary>
        internal void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Degrees about x, y and z, turned in Unity's order (z, then x, then y).
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            const float radians = MathF.PI / 180;
            var turn = System.Numerics.Quaternion.CreateFromYawPitchRoll(eulers.y * radians, eulers.x * radians, eulers.z * radians);
            rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = System.Numerics.Quaternion.CreateFromAxisAngle(System.Numerics.Vector3.Normalize(axis.Numerics), angle * MathF.PI / 180);
            position = point + Vector3.From(System.Numerics.Vector3.Transform((position - point).Numerics, turn));
            rotation = turn * rotation;
        }
    }
}
