using UnityEngine;
using UnityEngine.Events;

namespace Prot2D.Loading
{
    /// <summary>
    /// Downloads the player's saved values from the game server (SaveSys): they replace the local
    /// ones and SaveSys raises OnGetValuesFromServer for the settings that listen. Without them the
    /// start stops with the connection-error dialog; its button starts the game again.
    /// </summary>
    public class DownloadSaveSystemTask : Task
    {
        private bool downloaded;

        public DownloadSaveSystemTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.DownloadSaveSys, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            Singleton<SaveSys>.Instance.downloadFromServer(onDownloadComplete);
        }

        void onDownloadComplete(bool ok)
        {
            downloaded = ok;
            setProgress(1);
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            _Stop_Watch();

            if (!downloaded)
            {
                SingletonMono<ModalPanel>.Instance.Choice(true,
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT),
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT),
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT),
                    new UnityAction(SingletonMono<GameApplication>.Instance.doReload), true);
                state = Task.State.Fail;
                return;
            }

            state = Task.State.Completed;
        }
    }
}
