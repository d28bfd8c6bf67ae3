/*
 * Maps message types to printable strings, and bundles a string with a color.
 */
using UnityEngine;
namespace EvtaDor.Messages{
	public class Messages
	{
		
		public string MessageToString(MessageType msg)
		{
			// Three cases return text that differs from the enum member name (Msg_TakeHitPoints,
			// Msg_YouKillMe, Msg_UnitRemoved), so searching output by enum name misses them.
			switch (msg)
			{
				
			case MessageType.Msg_PathReady:
				return "Msg_PathReady";


			case MessageType.Msg_NoPathAvailable:
				return "Msg_NoPathAvailable";

			case MessageType.Msg_TakeHitPoints:
				return "Msg_TakeThatMF";

			case MessageType.Msg_YouKillMe:
				return "Msg_YouGotMeYouSOB";

			case MessageType.Msg_GoalQueueEmpty: return "Msg_GoalQueueEmpty";
			
			/////////////////////////////////
			case MessageType.Msg_OpenSesame: return "Msg_OpenSesame";

			/////////////////////////////////
			case MessageType.Msg_UnitRemoved:
				return "Msg_UserHasRemovedBot";

			// Any type without a case, such as Msg_BuildingRemoved, gets this fallback text.
			default: return "Undefined message!";
			}
		}
	}

	public struct GUIMsg{
		public string text;
		public Color color;
		public GUIMsg(string t, Color c){text = t;color = c;}
	}
}
