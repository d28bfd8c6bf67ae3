using System;
using System.Collections.Generic;
using UnityEngine;

namespace Warlanders.Networking
{
    // Hands the answers of the requests (which arrive on worker threads) to the game on the engine's main thread: each
    // frame its Update runs what was posted since the last frame, in the order it was posted.
    public class GameClientDispatcher : MonoBehaviour
    {
        public const String OBJECT_NAME = "GameClientDispatcher";

        // Raised when the application is about to quit (before the connections close)
        public static event Action OnApplicationQuitting;

        private static readonly object queueLock = new object();
        private static List<Action> queue = new List<Action>();
        private static List<Action> running = new List<Action>();

        private static GameClientDispatcher instance;

        // Creates the dispatcher's object when there is none (call it from the main thread)
        public static void ensure()
        {
            if (instance == null)
            {
                instance = UnityEngine.Object.FindObjectOfType<GameClientDispatcher>();
                if (instance == null)
                {
                    GameObject go = new GameObject(OBJECT_NAME);
                    instance = go.AddComponent<GameClientDispatcher>();
                    DontDestroyOnLoad(go);
                }
            }
        }

        // Runs the action on the main thread in the next frame (callable from any thread)
        public static void post(Action action)
        {
            lock (queueLock)
            {
                queue.Add(action);
            }
        }

        void Update()
        {
            lock (queueLock)
            {
                List<Action> aux = running;
                running = queue;
                queue = aux;
            }

            for (int i = 0; i < running.Count; i++)
            {
                try
                {
                    running[i]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            running.Clear();
        }

        void OnApplicationQuit()
        {
            if (OnApplicationQuitting != null)
            {
                OnApplicationQuitting();
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
