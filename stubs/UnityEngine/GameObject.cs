// Stand-in for the Unity engine's GameObject: components, activation (OnEnable/OnDisable through the
// engine host), component lookup in the hierarchy and GameObject.Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool keptOnLoad;
        internal long creationIndex;

        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.Register(this);
            AddComponentInternal(typeof(RectTransform));
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue)
                        return false;
                return !isDestroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || isDestroyed)
                return;
            activeSelfValue = value;
            EngineHost.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component component = AddComponentInternal(componentType);
            EngineHost.ComponentAdded(component);
            return component;
        }

        internal Component AddComponentInternal(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            components.Add(component);
            EngineHost.Register(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
            => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.isDestroyed);

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.isDestroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
            => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectInChildren(transform, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children)
                CollectInChildren(child, includeInactive, found);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>Finds an active object by name, or by a path such as "Canvas/Panel" ("/Name" for a root).</summary>
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1])
                    continue;
                Transform t = go.transform;
                bool matches = true;
                for (int i = path.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parent;
                    matches = t != null && t.name == path[i];
                }
                if (matches && (!rootOnly || t.parent == null))
                    return go;
            }
            return null;
        }
    }
}
