// Stand-in for the Unity engine's UnityEngine.Object: Unity's null semantics (a destroyed object equals null),
// Instantiate (clones a hierarchy, references inside it remapped), Destroy, DontDestroyOnLoad, FindObjectOfType.
// Plain, only the members the game calls.
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Clone of a GameObject (its hierarchy), of a component (its object's hierarchy; the clone's
        /// matching component is returned) or of a plain asset. The clone goes into the scene.</summary>
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Serialization.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Serialization.Instantiate(original, position, rotation);
        }

        /// <summary>Destroyed at the end of the current frame (at once when called outside a frame).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (StandIn.InStep) { if (!StandIn.PendingDestroy.Contains(obj)) StandIn.PendingDestroy.Add(obj); }
            else StandIn.DestroyNow(obj, true);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) StandIn.DestroyNow(obj, true); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        /// <summary>An object of the type, or a component of it, on an active scene object; or null.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in StandIn.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }
}
