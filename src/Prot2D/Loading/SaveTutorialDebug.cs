/*
 * Acts as a start-up task that becomes ready to complete as soon as execute runs. It also holds a
 * handler for client actions. On success, the handler parses integer x and y values from the JSON
 * response and stores them as the main player's map cell.
 */
using UnityEngine;
using Prot2D.Game;
using SimpleJSON;

namespace Prot2D.Loading
{
    public class SaveTutorialDebug : Task
    {
        public SaveTutorialDebug(StartGameFlow sgf, Task[] startTaskDependences, Task[] endTaskDependences)
                : base(TaskID.SaveTutorialDebug, sgf, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.ReadyToComplete;
        }

        void onCmdComplete(ClientAction cl)
        {
            // After a failed action nothing changes, and the player's map cell keeps its previous
            // value.
            if (cl.success())
            {
                JSONNode values = JSONNode.Parse(cl.Response.Result);
                int x = values["x"].AsInt;
                int y = values["y"].AsInt;

                Player player = Singleton<DataPersistent>.Instance.getMainPlayer();

                // For example, a response with x 3 and y 5 sets the map cell to Point(3, 5).
                player.getPlayerInfo().setMapCell(new Point(x, y));
            }
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }
    }
}
