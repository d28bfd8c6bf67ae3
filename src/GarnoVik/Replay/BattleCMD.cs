using UnityEngine;
using SimpleJSON;

namespace GarnoVik.Replay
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
