// Stand-in for the Unity engine's UnityEvents. Listeners added while a scene or prefab is being built
// stand for those a scene file wires: they stay through RemoveAllListeners and copies made by Instantiate
// call the copied targets, as Unity's persistent listeners do.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        sealed class Listener
        {
            public Delegate call;
            public bool persistent;
        }

        readonly List<Listener> listeners = new List<Listener>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
                listeners.Add(new Listener { call = call, persistent = EngineHost.Building });
        }

        protected void RemoveCall(Delegate call)
            => listeners.RemoveAll(l => !l.persistent && l.call.Equals(call));

        public void RemoveAllListeners() => listeners.RemoveAll(l => !l.persistent);

        protected void InvokeCalls(params object[] args)
        {
            foreach (Listener listener in listeners.ToArray())
            {
                try
                {
                    listener.call.DynamicInvoke(args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>A copy holding the persistent listeners, their targets passed through remap.</summary>
        internal UnityEventBase CopyFor(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Listener listener in listeners)
            {
                if (!listener.persistent)
                    continue;
                Delegate call = listener.call;
                if (call.Target is Object target && remap(target) is Object newTarget && !ReferenceEquals(newTarget, target))
                    call = Delegate.CreateDelegate(call.GetType(), newTarget, call.Method);
                copy.listeners.Add(new Listener { call = call, persistent = true });
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeCalls();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeCalls(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeCalls(arg0, arg1);
    }
}
