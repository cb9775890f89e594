// Stand-in for the Unity engine (UnityEngine): a script; its messages are found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines() => PlayerLoop.coroutines.FindAll(c => c.owner == this).ForEach(c => c.done = true);

        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add(Tuple.Create(this, methodName, Time.now + time));

        internal void Enable()
        {
            if (destroyed || !gameObject.activeInHierarchy)
                return;
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !destroyed && gameObject.activeInHierarchy)
                Send("OnEnable");
        }

        // Calls the named method of this type or the nearest base declaring it, public or not.
        // An exception is printed, as Unity does, so one failing script does not stop the loop.
        internal void Send(string message, params object[] args)
        {
            if (!methods.TryGetValue((GetType(), message), out MethodInfo method))
            {
                Type[] types = args.Select(a => a.GetType()).ToArray();
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                methods[(GetType(), message)] = method;
            }
            try
            {
                if (method?.Invoke(this, args) is IEnumerator routine)
                    StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
