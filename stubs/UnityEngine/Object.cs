// Stand-in for the Unity engine, which does not run here: a plain replacement with only the members
// that the game's scripts and the example call. Objects, their destruction and copies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // Equals stays reference equality; only == knows destroyed objects.
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        internal static readonly List<Object> pending = new List<Object>();

        // The object goes at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj) pending.Add(obj);
        }

        internal static void DestroyPending()
        {
            foreach (Object obj in pending.ToArray())
                if (!obj.destroyed) obj.Destroyed();
            pending.Clear();
        }

        internal virtual void Destroyed()
        {
            destroyed = true;
        }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object obj) => obj != null;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        // Copies the original's GameObject with its children and components into the scene.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component component ? component.gameObject : (GameObject)(Object)original;
            GameObject copy = source.Clone(parent);
            copy.Refresh();
            return (T)(original is Component part ? copy.components[source.components.IndexOf(part)] : (Object)copy);
        }

        // Copies the fields that Unity serializes (public or [SerializeField]); a list is copied, and one
        // left unset becomes an empty list.
        internal static void Serialize(Object from, Object to)
        {
            for (Type type = to.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        object value = field.GetValue(from);
                        if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                            value = value == null ? Activator.CreateInstance(field.FieldType) : Activator.CreateInstance(field.FieldType, value);
                        field.SetValue(to, value);
                    }
        }
    }

    public class ScriptableObject : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }
}
