/*
 * Shared unit state with no behavior: a single static instance is handed out, its enter, execute
 * and exit do nothing, and onMessage reports every telegram as not handled.
 */
using UnityEngine;

public class UnitNormalState : UnitState
{
     private UnitNormalState ()
     {
     }

     static UnitNormalState instance = new UnitNormalState ();

     public static UnitState Instance
     {
          get { return instance; }
     }

     public override void enter (Unit entity)
     {

     }

     public override void execute (Unit entity, float dt)
     {

     }

     public override void exit (Unit entity)
     {

     }
     public override bool onMessage (Unit agent, Telegram msg)
     {
          return false;
     }
}
