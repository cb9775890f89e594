// Stand-in for the Unity engine (UnityEngine): coroutines and what they can wait for.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        object waitFor;
        double resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready() => waitFor switch
        {
            WaitForSeconds _ => Time.now + 1e-6 >= resumeAt,
            Coroutine c => c.done,
            CustomYieldInstruction y => !y.keepWaiting,
            _ => true
        };

        // Runs the routine to its next yield; a yielded IEnumerator runs as a nested coroutine.
        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
            }
            if (done)
                return;
            waitFor = routine.Current;
            if (waitFor is WaitForSeconds w)
                resumeAt = Time.now + w.seconds;
            else if (waitFor is IEnumerator nested)
                waitFor = owner.StartCoroutine(nested);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
