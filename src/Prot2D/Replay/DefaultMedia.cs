/*
 * The media of the village and of scouting: nothing is recorded or replayed, the clock just steps
 * the battle map's simulation 60 times a second (units walking to their camps, defenses idling).
 */
namespace Prot2D.Replay
{
	public class DefaultMedia : Media
	{
		public DefaultMedia()
		{
			play();
		}

		protected override void step()
		{
			base.step();
			BattleMap battleMap = SingletonMono<BattleMap>.InstanceNoNCreating;
			if (battleMap != null)
			{
				battleMap.fixedUpdate(dt);
			}
		}
	}
}
