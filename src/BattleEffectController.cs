/*
 * Holds no state; its constructor and overridable clear do nothing.
 */
using UnityEngine;

public class BattleEffectController {

    public BattleEffectController(){

    }

    public virtual void clear()
    {

    }
}
