/*
 * Loads the main player's game state as a start-up task. execute subscribes to the scene manager's
 * battle map loaded event and then starts the load. The handler unsubscribes and marks the task
 * ready to complete. executeComplete then sets it completed and stops the timer that execute
 * started.
 */
using Prot2D.Game;
using SimpleJSON;

namespace Prot2D.Loading
{
    public class LoadPlayerGSTask : Task
    {
        public LoadPlayerGSTask(StartGameFlow sgf, Task[] startTaskDependences, Task[] endTaskDependences)
            : base(TaskID.LoadPlayerGameState, sgf, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            // Subscribing before the load call means that a load which raises the event at once
            // still reaches the handler.
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loading(onActionComplete);
            SingletonMono<SceneManager>.Instance.loadMainPlayerGameState();
        }

        void onActionComplete(GameScene gameScene)
        {
            // A new delegate for the same method and instance removes the earlier subscription, so
            // later battle map loads no longer reach this task.
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loading(onActionComplete);

            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }
    }
}
