/*
 * Base for the battle modes. The constructor resets unit production, builds a BattleInfo with 3
 * total stars and the given pre-battle and battle seconds, creates the controller, hooks endBattle
 * to its post-end event and turns off big map move notifications. onGameClose reverses the hook
 * and the notifications, and subclasses call prepareForBattle to supply attack items.
 */
using UnityEngine;
using Prot2D;
using Prot2D.Game;
using EvtaDor.Production;

public abstract class BattleMode
{

    protected BattleManager attackM;
    protected BattleController battleCtrl;

    protected int bountyLevel;

    public BattleMode(BattleManager attackM, int preBattleSec, int battleSec)
    {
        this.attackM = attackM;
        SingletonMono<UnitProductionManager>.Instance.reset();
        BattleInfo bI = new BattleInfo(3, preBattleSec, battleSec);
        this.battleCtrl = new BattleController(bI);


        this.battleCtrl.OnPostEndBattle += endBattle;
        this.bountyLevel = 1;
        //Disable new move notification while attacking.
        Client.turnBigMapMovesNotificationsOn(false);
    }

    public virtual void onGameClose()
    {
        this.battleCtrl.OnPostEndBattle -= endBattle;
        //Enable again
        Client.turnBigMapMovesNotificationsOn(true);
    }
    public int getBountyLevel()
    {
        return bountyLevel;
    }

    public virtual void update(float dt)
    {
    }

    public BattleController getBattleCntrl()
    {
        return battleCtrl;
    }

    /// <summary>
    /// The map's initTPS runs before PrepareForBattle is built. Its attack items then replace the
    /// ones the controller created, and the replaced set is not disposed here.
    /// </summary>
    protected void prepareForBattle(bool isAttack)
    {
        attackM.getBattleMap().initTPS();

        PrepareForBattle prepareForBattle = new PrepareForBattle(attackM.getBattleMap(), isAttack);
        battleCtrl.setAttackItems(prepareForBattle.getAttackItems());

    }

    /// <summary>
    /// Runs after every OnEndBattle listener, because it is hooked to OnPostEndBattle.
    /// </summary>
    protected virtual void endBattle()
    {

    }

    protected void loadUnitInBattleCount()
    {
    }
}
