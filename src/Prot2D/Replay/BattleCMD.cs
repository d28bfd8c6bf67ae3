/*
 * One recorded battle command: kind, item TID, level, cell, army camp level and battle frame.
 */
using UnityEngine;
using SimpleJSON;

namespace Prot2D.Replay
{
	public class BattleCMD {
		public int 	battleFrame;
		public int 	cmdId 			= 1;
		public int 	armyCampLevel;
		public int	tid;
		public int	lvl;
		public Point cell;
	}
}
