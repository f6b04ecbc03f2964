// Stand-in for the Unity engine's MonoBehaviour and coroutine yields: lifecycle flags, StartCoroutine /
// StopCoroutine, Invoke / InvokeRepeating; the engine host runs them frame by frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, c => c.root == routine);

        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);

        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.methodName == methodName);

        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
            => EngineHost.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine; yield it to wait until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal bool finished;

        internal Coroutine() { }
    }

    /// <summary>Waits the given seconds of scaled time (frozen while Time.timeScale is 0).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waits the given seconds of unscaled time (Time.realtimeSinceStartup).</summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    /// <summary>An operation that is already complete (nothing loads in the background here).</summary>
    public class AsyncOperation : YieldInstruction { }
}
