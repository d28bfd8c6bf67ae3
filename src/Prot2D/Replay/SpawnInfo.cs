/*
 * Pairs a TID with the Point of the cell where it spawns.
 */
namespace Prot2D.Replay {
	public struct SpawnInfo
	{
		public TID spawnTID;
		public Point spawnCell;
		public SpawnInfo( TID t, Point c ) {
			this.spawnTID = t;
			this.spawnCell = c;
		}
	}
}
