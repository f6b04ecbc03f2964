// Stand-in for the Unity engine's base object (UnityEngine.Object): naming, destruction with Unity's
// "destroyed objects compare equal to null" rule, instantiation and object search.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Marks a non-public field as serialized (copied by Instantiate).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        string objectName = "";

        /// <summary>True once the object has been destroyed (it then compares equal to null).</summary>
        internal bool isDestroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value ?? "";
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);

        public override int GetHashCode() => base.GetHashCode();

        static bool IsAlive(Object o) => o is not null && !o.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = IsAlive(a), bAlive = IsAlive(b);
            if (!aAlive || !bAlive)
                return aAlive == bAlive && (!aAlive || ReferenceEquals(a, b));
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => IsAlive(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
                EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsAlive(go))
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
            => (T)EngineHost.Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)EngineHost.Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)EngineHost.Instantiate(original, parent, worldPositionStays);

        public static Object Instantiate(Object original)
            => EngineHost.Instantiate(original, null, false);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object FindObjectOfType(Type type) => FindActive(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type) => FindActive(type).ToArray();

        static IEnumerable<Object> FindActive(Type type)
        {
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component component in go.components)
                    if (type.IsInstanceOfType(component) && IsAlive(component))
                        yield return component;
            }
        }
    }

    /// <summary>A data asset; Resources.Load fills it from its json file.</summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            return instance;
        }
    }
}
