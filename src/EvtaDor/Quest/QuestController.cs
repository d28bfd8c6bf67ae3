/*
 * Counts the daily quests the main player has completed (claimed) over time, for the achievements that ask for a
 * number of them (AchievementSys reads getQuestCompleted; each new one fires TAction.ach_daily_quest). The count
 * comes from the game state qst["dq"]["qc"], or from the daily quests' copy kept with SaveSys, and travels back with
 * the daily quests (DailyQuests.asJson).
 */
using SimpleJSON;

namespace EvtaDor.Quest
{
	public class QuestController
	{
		private Player _player;
		private int _questCompleted;

		public QuestController(JSONNode qst, Player player)
		{
			_player = player;

			JSONNode state = qst != null ? qst[DailyQuests.GAME_STATE_KEY] : null;
			if (state == null || state["qc"] == null)
			{
				string saved = Singleton<SaveSys>.Instance.getString(DailyQuests.SAVE_KEY, string.Empty);
				state = string.IsNullOrEmpty(saved) ? null : JSONNode.Parse(saved, false);
			}
			_questCompleted = state != null ? state["qc"].AsInt : 0;
		}

		public int getQuestCompleted()
		{
			return _questCompleted;
		}

		// A daily quest was claimed
		public void addQuestCompleted()
		{
			_questCompleted++;
			Prot2DTriggerSys triggerSys = _player.getTriggerSys();
			if (triggerSys != null)
			{
				triggerSys.trigger(TAction.ach_daily_quest, string.Empty, -1, 1);
			}
		}

		public void dispose()
		{
		}
	}
}
