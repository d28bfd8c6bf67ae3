/*
 * Asks the game server for its status, starts the global time planner from the server's clock, and
 * keeps the version and maintenance time. executeComplete checks them in order: no answer, then a
 * maintenance end later than the server time, then a server version newer than the app's. The
 * first that holds shows its dialog, whose button reloads, and fails the task. Only when none
 * holds does the task complete.
 */
using System;
using Prot2D.Game;
using UnityEngine;
using UnityEngine.Events;
using Warlanders.Networking;

namespace Prot2D.Loading
{
    /// <summary>
    /// Asks the game server for its state: the game's clock starts from the server's time, and once
    /// the texts are loaded the start stops with a dialog when the server cannot be reached, is in a
    /// maintenance break, or runs a newer version of the game than this one (each dialog's button
    /// starts the game again).
    /// </summary>
    public class GetServerStatusTask : Task
    {
        /// <summary>
        /// When false, the fields below keep their defaults and are not consulted, since the first
        /// check in executeComplete fails the task.
        /// </summary>
        private bool answered;
        private string gameVersion;
        /// <summary>
        /// Compared directly with serverTimeSec, so both are read in the same unit; a value at or
        /// before the server time means no break.
        /// </summary>
        private int maintenanceCT;
        private int serverTimeSec;

        public GetServerStatusTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.ServerStatusCheck, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            new GetServerStatus(new GameClient(), onActionComplete).send();
        }

        void onActionComplete(ClientAction action)
        {
            GetServerStatus status = (GetServerStatus)action;
            answered = status.success();

            if (answered)
            {
                gameVersion = status.getGameVersion();
                maintenanceCT = status.getServerMaintenanceCT();
                serverTimeSec = status.getServerTimeSec();

                // The clock starts here in the callback, before executeComplete, so it has started
                // even when a maintenance or update dialog follows.
                SingletonMono<GlobalTimePlanner>.Instance.startWithServerTimeSec(serverTimeSec);
                Debug.Log("GetServerStatusTask: server version " + gameVersion + ", big map version " + status.getBigMapVersion());
            }
            else
            {
                Debug.LogWarning("GetServerStatusTask: no answer from the game server (" + (int)action.Response.Metadata.StatusCode + ")");
            }

            setProgress(1);
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            _Stop_Watch();

            if (!answered)
            {
                showDialog(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT, TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT, TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT);
                state = Task.State.Fail;
            }
            else if (maintenanceCT > serverTimeSec)
            {
                // With maintenanceCT 1000 and server time 900 this branch is taken; a
                // maintenanceCT of 0 never takes it while the server time is positive.
                Debug.LogWarning("GetServerStatusTask: maintenance break until " + maintenanceCT);
                showDialog(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_TITLE_TEXT, TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BODY_TEXT, TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BTN_TEXT);
                state = Task.State.Fail;
            }
            else if (isNewerVersion(gameVersion, Application.version))
            {
                // Application.version is the app's own version string, compared part by part with
                // the server's.
                Debug.LogWarning("GetServerStatusTask: version " + gameVersion + " needed, this is " + Application.version);
                showDialog(TID.TID_NOTIFICATION_UPDATE_TITLE_TEXT, TID.TID_NOTIFICATION_UPDATE_BODY_TEXT, TID.TID_NOTIFICATION_UPDATE_BTN_TEXT);
                state = Task.State.Fail;
            }
            else
            {
                state = Task.State.Completed;
            }
        }

        private void showDialog(TID title, TID body, TID button)
        {
            SingletonMono<ModalPanel>.Instance.Choice(true,
                TextModel.findByNameAndReplaceLbs(title),
                TextModel.findByNameAndReplaceLbs(body),
                TextModel.findByNameAndReplaceLbs(button),
                new UnityAction(SingletonMono<GameApplication>.Instance.doReload), true);
        }

        // Is version a newer one than current? Both are numbers separated by dots ("1.2.10"); a part
        // that is not a number counts as 0.
        private static bool isNewerVersion(string version, string current)
        {
            if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(current))
            {
                // A missing version on either side never blocks the start.
                return false;
            }

            string[] a = version.Split('.');
            string[] b = current.Split('.');
            // The shorter version is padded with zero parts: "1.2" against "1.2.0" compares equal
            // and gives false.
            int count = Math.Max(a.Length, b.Length);
            for (int i = 0; i < count; i++)
            {
                int partA = 0;
                int partB = 0;
                if (i < a.Length)
                {
                    // TryParse leaves the out value 0 when parsing fails, so a part such as "2b"
                    // counts as 0.
                    int.TryParse(a[i], out partA);
                }
                if (i < b.Length)
                {
                    int.TryParse(b[i], out partB);
                }
                if (partA != partB)
                {
                    // The first differing part decides, compared as numbers: "1.10" against "1.9"
                    // is newer (10 > 9), and "2.0" against "1.9.9" is newer at the first part.
                    return partA > partB;
                }
            }
            // Equal versions are not newer, so the start goes on.
            return false;
        }
    }
}
