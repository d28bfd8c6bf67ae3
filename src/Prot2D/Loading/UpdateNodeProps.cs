/*
 * Startup task that sends the main player's node and play-time updates to the server in its
 * completion step; execute only marks it ready.
 */
using UnityEngine;
using SimpleJSON;
using Prot2D.Game;


namespace Prot2D.Loading
{
	public class UpdateNodeProps : Task
	{
		public UpdateNodeProps( StartGameFlow sgf, Task[] startTaskDependences, Task[] endTaskDependences ) : base( TaskID.UpdateNodeProps, sgf, startTaskDependences, endTaskDependences )
		{}
	
		public override void execute()
		{	
			_Start_Watch();	
			
			state = State.ReadyToComplete;
		}
		
		public override void executeComplete()
		{
			Point pos = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
			
			// The node update is sent only when both map cell coordinates are above zero. For
			// example, cell (0, 5) sends only the play-time command below.
			if( pos.x > 0 && pos.y > 0 )
			{
				JSONNode node = new JSONClass();
				node[ "i" ] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		
				// Indexing a missing key on a SimpleJSON node creates a nested object, which
				// builds the m and n sub-objects.
				node[ "m" ][ "x" ] = pos.x.ToString();
				node[ "m" ][ "y" ] = pos.y.ToString();
		
				int phy = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt() + 130;
				node[ "n" ][ "o" ] = phy.ToString();
		
				node[ "n" ][ "l" ] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString();
			
				Client.emitCmd( CMD.NodeUpdate, node.ToString() );
			}
			
			// Sent on every completion, whatever the map cell.
			JSONNode node1 = new JSONClass();
			node1[ "i" ] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
			Client.emitCmd( CMD.PlayTime, node1.ToString() );
			
			state = State.Completed;
			_Stop_Watch();
		}
	}
}
