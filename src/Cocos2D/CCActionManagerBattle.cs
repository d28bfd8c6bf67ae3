/*
 * The action manager of the battle simulation: a second manager, apart from the one that ticks
 * with the frames, so that the battle's effects advance only with the simulation's own steps
 * (BattleMap.fixedUpdate calls update(dt)) and stop when it is paused.
 */
namespace Cocos2D
{
    public class CCActionManagerBattle : CCActionManager
    {
        public static new CCActionManagerBattle Instance
        {
            get { return Singleton<CCActionManagerBattle>.Instance; }
        }

        public void update(float dt)
        {
            Update(dt);
        }
    }
}
