/*
 * Timed sleep state created for each use, because it stores a countdown, the status to restore and
 * a tint. enter records the unit's status, puts it to sleep, drops its target, freezes it, tints
 * it translucent blue and stops any path search. exit puts back the recorded status, unfreezes the
 * unit and resets the tint to white.
 */
using UnityEngine;

public class UnitSleepState : UnitState
{
     float seconds;
     BattleMapGameEntity.Status prevState;
     private Color color;

     public UnitSleepState (float seconds)
     {
          this.seconds = seconds;
     }

     public override void enter (Unit entity)
     {
          prevState = entity.state;
          entity.setSleep ();
          entity.getTargetSys ().clearTarget ();
          entity.becomeStatic (true);
          entity.getAnimSys ().setColor (new Color (0f, 0f, 1f, 0.5f));
          color = Color.white;

          if (entity.getPathPlanner ().isSearchOn ())
               entity.getPathPlanner ().unregisgerSearch ();
     }

     public override void execute (Unit entity, float dt)
     {
          // seconds is not reset in enter, so reusing this instance continues from the time left;
          // reaching zero triggers nothing within this method.
          seconds -= dt;
          if (seconds <= 0f)
          {
          }
     }

     public override void exit (Unit entity)
     {
          entity.state = prevState;
          entity.becomeStatic (false);
          entity.getAnimSys().setColor (color);
     }

     /// <summary>
     /// Replaces the status that exit will restore.
     /// </summary>
     public void setNewPrevState (BattleMapGameEntity.Status state)
     {
          prevState = state;
     }

     public override bool onMessage (Unit agent, Telegram msg)
     {
          return false;
     }
}
