using System.Collections;
using Prot2D.Game;
using SocketIO;
using UnityEngine;

namespace Prot2D.Loading
{
    /// <summary>
    /// Connects the event socket to the game server once the player is known (the socket's address
    /// carries the credentials, which a first start only has after signing up). When it does not
    /// connect within SOCKET_TIME_OUT seconds the start goes on without it: the socket keeps trying
    /// and keeps the events sent meanwhile.
    /// </summary>
    public class ConnectSocketTask : Task
    {
        public ConnectSocketTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.SetupSocket, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            startGameFlow.StartCoroutine(connect());
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }

        IEnumerator connect()
        {
            while (!Client.hasCredentials())
            {
                if (GameApplication.reLoading)
                    yield break;
                yield return null;
            }

            SocketIOComponent socket = Client.Socket;
            if (!socket.IsConnected)
            {
                socket.Connect();
            }

            float waitedSec = 0;
            while (!socket.IsConnected && waitedSec < SOCKET_TIME_OUT)
            {
                if (GameApplication.reLoading)
                    yield break;
                yield return null;
                waitedSec += Time.unscaledDeltaTime;
                setProgress(Mathf.Min(0.99f, waitedSec / SOCKET_TIME_OUT));
            }

            if (socket.IsConnected)
            {
                Debug.Log("ConnectSocketTask: connected to " + socket.url);
            }
            else
            {
                Debug.LogWarning("ConnectSocketTask: no connection to " + socket.url + " after " + SOCKET_TIME_OUT + " s; going on without it");
            }

            setProgress(1);
            state = Task.State.ReadyToComplete;
        }
    }
}
