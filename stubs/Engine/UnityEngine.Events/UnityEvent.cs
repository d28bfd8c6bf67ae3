// Stand-in for the engine's UnityEngine.Events: UnityAction delegates (0-4 arguments) and UnityEvent, UnityEvent<T0> and
// UnityEvent<T0, T1>, which keep a list of listeners added at run time and call them in order on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // The listener list shared by every UnityEvent: a copy is called so that a listener may add or remove listeners.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

        internal void AddDelegate(Delegate d) { if (d != null) listeners.Add(d); }
        internal Delegate[] Snapshot() { return listeners.ToArray(); }

        public void RemoveAllListeners() { listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
