/*
 * Unselected state for any BaseGameEntity, exposed as one static instance behind a private
 * constructor; all its hooks are empty, and onMessage returns false for every telegram.
 */
using UnityEngine;

public class UnitUnselectedState : State
{
     private UnitUnselectedState ()
     {
     }

     static UnitUnselectedState instance = new UnitUnselectedState ();

     public static State Instance
     {
          get { return instance; }
     }

     public override void enter (BaseGameEntity entity)
     {

     }

     public override void execute (BaseGameEntity entity, float dt)
     {

     }

     public override void exit (BaseGameEntity entity)
     {

     }

     public override bool onMessage (BaseGameEntity agent, Telegram msg)
     {
          return false;
     }
}
