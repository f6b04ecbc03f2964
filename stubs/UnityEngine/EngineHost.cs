// Stand-in for the Unity engine's player loop: scenes and prefabs built in code, one frame per Step
// (scene load, Start, Update, coroutines and Invokes, end-of-frame yields, destroys), lifecycle
// messages found by name as Unity does, and Instantiate's copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string methodName;
            public float dueTime;
            public float repeatRate;
        }

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly List<GameObject> liveObjects = new List<GameObject>();
        static readonly List<Component> liveComponents = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<(Object target, float dueTime)> destroys = new List<(Object, float)>();
        static readonly List<Action> nextFrameActions = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int buildingScene;
        static int buildingAssets;
        static long creationCounter;
        static string pendingScene;
        static bool inEndOfFrame;

        public static string ResourcesDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Action<string> Output { get; set; } = Console.WriteLine;

        /// <summary>Raised after a scene is built and its Awake/OnEnable ran.</summary>
        public static event Action<string> SceneLoaded;

        /// <summary>Raised after Object.Instantiate made a copy; the copy's root.</summary>
        public static event Action<GameObject> Instantiated;

        internal static string ActiveScene { get; private set; } = "";

        /// <summary>True while a scene or prefab builder runs (UnityEvent listeners added then are kept by copies).</summary>
        internal static bool Building => buildingScene > 0 || buildingAssets > 0;

        /// <summary>Resets the engine for one player whose prefs and device id live in dataDir.</summary>
        public static void Setup(string dataDir)
        {
            // Until none is left: an OnDestroy may make an object again (a singleton it reaches).
            GameObject[] roots;
            while ((roots = liveObjects.Where(go => go.transform.parent == null).ToArray()).Length > 0)
                foreach (GameObject go in roots)
                    DestroyNow(go);
            foreach (Object asset in assets.Values)
                if (asset is GameObject go)
                    MarkDestroyed(go);
                else
                    asset.isDestroyed = true;
            liveObjects.Clear();
            liveComponents.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            nextFrameActions.Clear();
            assets.Clear();
            pendingScene = null;
            ActiveScene = "";
            buildingScene = buildingAssets = 0;
            Time.Reset();
            Directory.CreateDirectory(dataDir);
            PlayerPrefs.Open(Path.Combine(dataDir, "PlayerPrefs.json"));
            SystemInfo.Open(Path.Combine(dataDir, "device-id"));
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;

        /// <summary>The live root objects (scene and DontDestroyOnLoad), in creation order.</summary>
        public static IEnumerable<GameObject> SceneRoots()
            => liveObjects.Where(go => !go.isDestroyed && go.transform.parent == null).ToArray();

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the player does on pause and resume.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Component component in liveComponents.ToArray())
                if (component is MonoBehaviour behaviour && behaviour.isActiveAndEnabled && behaviour.awoken)
                    CallMethod(behaviour, "OnApplicationPause", paused);
        }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float seconds)
        {
            Time.Advance(seconds);
            if (pendingScene != null)
                LoadPendingScene();
            RunStarts();
            // Step sends no LateUpdate or FixedUpdate, unlike Unity's player loop, which sends
            // LateUpdate after Update every frame and FixedUpdate on its fixed timestep.
            foreach (Component component in liveComponents.ToArray())
                if (component is MonoBehaviour behaviour && behaviour.started && behaviour.isActiveAndEnabled && !behaviour.isDestroyed)
                    CallMethod(behaviour, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Action action in nextFrameActions.ToArray())
            {
                nextFrameActions.Remove(action);
                Guard(action);
            }
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            // Destroy requests are carried out here only after the end-of-frame coroutines have
            // run; Unity carries them out after the current Update loop and before rendering, so
            // an object destroyed during Update is already gone when WaitForEndOfFrame code
            // resumes.
            RunDestroys();
            if (pendingScene != null)
                LoadPendingScene();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var waiting = liveComponents.OfType<MonoBehaviour>()
                    .Where(b => !b.started && b.awoken && b.isActiveAndEnabled && !b.isDestroyed).ToArray();
                if (waiting.Length == 0)
                    return;
                foreach (MonoBehaviour behaviour in waiting)
                {
                    if (behaviour.started || !behaviour.isActiveAndEnabled || behaviour.isDestroyed)
                        continue;
                    behaviour.started = true;
                    if (CallMethod(behaviour, "Start") is IEnumerator routine && behaviour.gameObject.activeInHierarchy)
                        StartCoroutine(behaviour, routine, "Start");
                }
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name) => pendingScene = name;

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in liveObjects.ToArray())
                if (!go.isDestroyed && go.transform.parent == null && !go.keptOnLoad)
                    DestroyNow(go);
            ActiveScene = name;
            if (scenes.TryGetValue(name, out Action build))
            {
                buildingScene++;
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    buildingScene--;
                }
            }
            else
            {
                // In this stub, a scene with no builder is reported with plain Debug.Log, and the
                // old non-kept roots have already been destroyed and ActiveScene changed; Unity
                // reports an unknown scene as an error and leaves the current scene loaded.
                Debug.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            }
            foreach (GameObject go in liveObjects.ToArray())
                if (!go.isDestroyed && go.activeInHierarchy)
                    ActivateComponents(go);
            SceneLoaded?.Invoke(name);
        }

        // ---- objects and lifecycle ----

        internal static void Register(GameObject go)
        {
            go.creationIndex = ++creationCounter;
            if (buildingAssets > 0)
                go.isAsset = true;
            else
                liveObjects.Add(go);
        }

        internal static void Register(Component component)
        {
            component.creationIndex = ++creationCounter;
            if (!component.gameObject.isAsset)
                liveComponents.Add(component);
        }

        internal static IEnumerable<GameObject> LiveObjects() => liveObjects.Where(go => !go.isDestroyed).ToArray();

        static bool LifecycleSuspended(GameObject go) => go.isAsset || buildingScene > 0 || suspendedForCopy > 0;

        static int suspendedForCopy;

        internal static void ComponentAdded(Component component)
        {
            if (!LifecycleSuspended(component.gameObject) && component.gameObject.activeInHierarchy)
                RefreshComponent(component);
        }

        /// <summary>Brings the hierarchy under go in line with its active state (Awake, OnEnable, OnDisable).</summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (LifecycleSuspended(go))
                return;
            bool active = go.activeInHierarchy;
            foreach (Component component in go.components.ToArray())
            {
                RefreshComponent(component);
                if (!active && component is MonoBehaviour behaviour)
                    StopCoroutines(behaviour, c => true);
            }
            foreach (Transform child in go.transform.children.ToArray())
                RefreshActivation(child.gameObject);
        }

        static void ActivateComponents(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
                RefreshComponent(component);
        }

        internal static void RefreshComponent(Component component)
        {
            if (component is not MonoBehaviour behaviour || behaviour.isDestroyed || LifecycleSuspended(behaviour.gameObject))
                return;
            bool active = behaviour.gameObject.activeInHierarchy;
            if (active && !behaviour.awoken)
            {
                behaviour.awoken = true;
                CallMethod(behaviour, "Awake");
            }
            if (behaviour.isDestroyed)
                return;
            bool shouldBeEnabled = behaviour.isActiveAndEnabled;
            if (shouldBeEnabled && !behaviour.enableCalled)
            {
                behaviour.enableCalled = true;
                CallMethod(behaviour, "OnEnable");
            }
            else if (!shouldBeEnabled && behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                CallMethod(behaviour, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
            => destroys.Add((target, Time.time + Math.Max(0f, delay)));

        static void RunDestroys()
        {
            var due = destroys.Where(entry => entry.dueTime <= Time.time).ToArray();
            destroys.RemoveAll(entry => entry.dueTime <= Time.time);
            foreach (var entry in due)
                if (entry.target)
                    DestroyNow(entry.target);
        }

        static void DestroyNow(Object target)
        {
            switch (target)
            {
                case GameObject go:
                    var all = go.GetComponentsInChildren<Component>(true);
                    foreach (Component component in all)
                        if (component is MonoBehaviour b && b.enableCalled)
                        {
                            b.enableCalled = false;
                            CallMethod(b, "OnDisable");
                        }
                    foreach (Component component in all)
                        if (component is MonoBehaviour b && b.awoken)
                            CallMethod(b, "OnDestroy");
                    go.transform.parentTransform?.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                    go.transform.parentTransform = null;
                    MarkDestroyed(go);
                    break;
                case Transform:
                    Debug.LogError("Can't destroy Transform component of '" + target.name + "'.");
                    break;
                case Component component:
                    if (component is MonoBehaviour behaviour)
                    {
                        if (behaviour.enableCalled)
                        {
                            behaviour.enableCalled = false;
                            CallMethod(behaviour, "OnDisable");
                        }
                        if (behaviour.awoken)
                            CallMethod(behaviour, "OnDestroy");
                    }
                    component.gameObject.components.RemoveAll(c => ReferenceEquals(c, component));
                    ForgetComponent(component);
                    break;
                default:
                    target.isDestroyed = true;
                    break;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                MarkDestroyed(child.gameObject);
            foreach (Component component in go.components)
                ForgetComponent(component);
            go.isDestroyed = true;
            liveObjects.RemoveAll(o => ReferenceEquals(o, go));
        }

        static void ForgetComponent(Component component)
        {
            component.isDestroyed = true;
            liveComponents.RemoveAll(c => ReferenceEquals(c, component));
            coroutines.RemoveAll(c => ReferenceEquals(c.owner, component));
            invokes.RemoveAll(i => ReferenceEquals(i.target, component));
        }

        // ---- messages ----

        internal static object CallMethod(MonoBehaviour target, string methodName, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, args.Length);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string methodName, int parameterCount)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, methodName), out MethodInfo cached))
                    return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == parameterCount && !m.IsGenericMethod);
                methods[(type, methodName)] = found;
                return found;
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Runs an action on the main thread during the next frame (store callbacks).</summary>
        internal static void RunNextFrame(Action action) => nextFrameActions.Add(action);

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { owner = owner, root = routine, methodName = methodName };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (ReferenceEquals(coroutine.owner, owner) && match(coroutine))
                {
                    coroutine.finished = true;
                    coroutines.Remove(coroutine);
                }
        }

        static void Resume(Coroutine coroutine)
        {
            while (!coroutine.finished)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    coroutine.stack.Clear();
                    coroutine.stack.Push(top);
                }
                if (coroutine.finished)
                    return;
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.finished = true;
                        coroutines.Remove(coroutine);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingOn = current;
                coroutine.yieldFrame = Time.frameCount;
                coroutine.yieldedAtEndOfFrame = inEndOfFrame;
                if (current is WaitForSeconds wait)
                    coroutine.resumeAt = Time.time + wait.seconds;
                else if (current is WaitForSecondsRealtime realtimeWait)
                    coroutine.resumeAt = Time.realtimeSinceStartup + realtimeWait.seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.finished || coroutine.owner.isDestroyed)
                    continue;
                bool ready;
                if (endOfFrame)
                    ready = coroutine.waitingOn is WaitForEndOfFrame
                        && !(coroutine.yieldFrame == Time.frameCount && coroutine.yieldedAtEndOfFrame);
                else if (coroutine.waitingOn is WaitForEndOfFrame || coroutine.yieldFrame == Time.frameCount)
                    ready = false;
                else
                    ready = coroutine.waitingOn switch
                    {
                        WaitForSeconds => Time.time >= coroutine.resumeAt,
                        WaitForSecondsRealtime => Time.realtimeSinceStartup >= coroutine.resumeAt,
                        Coroutine other => other.finished,
                        _ => true,
                    };
                if (ready)
                    Resume(coroutine);
            }
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate)
        {
            if (FindMethod(target.GetType(), methodName, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            invokes.Add(new PendingInvoke { target = target, methodName = methodName, dueTime = Time.time + time, repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour target, string methodName)
            => invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (methodName == null || i.methodName == methodName));

        static void RunInvokes()
        {
            foreach (PendingInvoke invoke in invokes.OrderBy(i => i.dueTime).ToArray())
            {
                if (!invokes.Contains(invoke) || invoke.dueTime > Time.time)
                    continue;
                if (invoke.repeatRate > 0f)
                    invoke.dueTime += invoke.repeatRate;
                else
                    invokes.Remove(invoke);
                if (!invoke.target.isDestroyed)
                    CallMethod(invoke.target, invoke.methodName);
            }
        }

        // ---- resources ----

        internal static GameObject LoadPrefab(string path)
        {
            if (assets.TryGetValue("prefab:" + path, out Object cached))
                return (GameObject)cached;
            if (!prefabs.TryGetValue(path, out Func<GameObject> build))
                return null;
            GameObject root;
            buildingAssets++;
            try
            {
                root = build();
            }
            finally
            {
                buildingAssets--;
            }
            assets["prefab:" + path] = root;
            return root;
        }

        internal static T LoadAsset<T>(string key, Func<T> create) where T : Object
        {
            if (assets.TryGetValue(key, out Object cached))
                return (T)cached;
            T asset = create();
            if (asset != null)
                assets[key] = asset;
            return asset;
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopySerializedFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root;
            suspendedForCopy++;
            try
            {
                root = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from)
                        CopySerializedFields(from, pair.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        root.transform.localPosition = source.transform.position;
                        root.transform.localScale = source.transform.lossyScale;
                    }
                    root.transform.SetParent(parent, worldPositionStays);
                }
            }
            finally
            {
                suspendedForCopy--;
            }
            RefreshActivation(root);
            if (!root.isAsset)
                Instantiated?.Invoke(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
                if (!component.isDestroyed)
                {
                    Component added = copy.AddComponentInternal(component.GetType());
                    if (component is Behaviour b)
                        ((Behaviour)added).enabledValue = b.enabledValue;
                    map[component] = added;
                }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly object NotCopied = new object();

        static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsLiteral
                        || (field.IsPublic ? field.IsDefined(typeof(NonSerializedAttribute)) : !field.IsDefined(typeof(SerializeField))))
                        continue;
                    object value = CopyValue(field.GetValue(from), field.FieldType, map, depth);
                    if (value != NotCopied)
                        field.SetValue(to, value);
                }
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a reference type stays null in the copy here; Unity's serializer,
            // which Instantiate goes through, gives a null field of a plain [Serializable] class a
            // new default instance in the clone instead.
            if (value == null)
                return type.IsValueType ? NotCopied : null;
            switch (value)
            {
                case Object reference:
                    return map.TryGetValue(reference, out Object copy) ? copy : reference;
                case string:
                    return value;
                case Events.UnityEventBase unityEvent:
                    return unityEvent.CopyFor(target => map.TryGetValue(target, out Object copy) ? copy : target);
                case Array array when array.Rank == 1:
                    Type elementType = type.GetElementType() ?? array.GetType().GetElementType();
                    var newArray = Array.CreateInstance(elementType, array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = CopyValue(array.GetValue(i), elementType, map, depth + 1);
                        if (element == NotCopied)
                            return NotCopied;
                        newArray.SetValue(element, i);
                    }
                    return newArray;
            }
            Type valueType = value.GetType();
            if (valueType.IsPrimitive || valueType.IsEnum || value is decimal)
                return value;
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = valueType.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(valueType);
                foreach (object element in (IList)value)
                {
                    object copied = CopyValue(element, elementType, map, depth + 1);
                    if (copied == NotCopied)
                        return NotCopied;
                    list.Add(copied);
                }
                return list;
            }
            if (valueType.Assembly == typeof(EngineHost).Assembly && valueType.IsValueType)
                return value;
            bool serializable = valueType.IsDefined(typeof(SerializableAttribute), false)
                && valueType.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(valueType)
                && !valueType.IsGenericType && depth < 10;
            if (!serializable)
                return NotCopied;
            object instance = valueType.IsValueType || valueType.GetConstructor(Type.EmptyTypes) == null
                ? (valueType.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(valueType))
                : Activator.CreateInstance(valueType);
            CopySerializedFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
