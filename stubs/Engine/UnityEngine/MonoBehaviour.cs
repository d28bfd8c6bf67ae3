// Stand-in for the engine's MonoBehaviour: the script base class whose messages (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy, ...) the frame loop finds by name; coroutines, Invoke/InvokeRepeating/CancelInvoke, print.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, enabledState;

        public static void print(object message) { Debug.Log(message); }
        public bool useGUILayout { get; set; } = true;

        // --- coroutines
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        // --- invokes
        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
    }
}
