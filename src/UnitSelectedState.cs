/*
 * Selection state for any BaseGameEntity, exposed as one static instance behind a private
 * constructor; all its hooks are empty, and onMessage returns false for every telegram.
 */
using UnityEngine;
public class UnitSelectedState : State
{
     private UnitSelectedState ()
     {
     }

     static UnitSelectedState instance = new UnitSelectedState ();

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
