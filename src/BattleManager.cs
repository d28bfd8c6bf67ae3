/*
 * Picks the battle mode from scene state and keeps the controller that mode built. It forwards
 * per-frame updates to that controller and shuts both down on close.
 */
using UnityEngine;

public class BattleManager {

    //objects
    private BattleController battleCtrl;
    private BattleMap battleMap;

    //Info params
    private BattleMode battleMode;

    //----------------------------------------------------------------------
    public BattleManager(BattleMap battleMap)
    {
        this.battleMap = battleMap;
        this.initBattleMode();

    }

    /// <summary>
    /// Checks attack, scout, replay, then tutorial. One of them must hold, otherwise battleMode is
    /// null and the getBattleCntrl call throws NullReferenceException.
    /// </summary>
    public void initBattleMode()
    {
        bool attack = SingletonMono<SceneManager>.Instance.isAttack();
        bool scout = SingletonMono<SceneManager>.Instance.isScout();
        bool replay = SingletonMono<SceneManager>.Instance.isReplay();
        if (attack)
        {
            battleMode = new BattleAttackMode(this);
        }
        else if (scout)
        {
            battleMode = new BattleScoutMode(this);
        }
        else if (replay)
        {
            battleMode = new BattleReplayMode(this);
        }
        else if (GameInfo.Instance.playingTutorial)
        {
            battleMode = new BattleAttackTutMode(this);
        }

        this.battleCtrl = battleMode.getBattleCntrl();
    }

    public BattleController getBattleController()
    {
        return battleCtrl;
    }

    public void update(float dt, bool isDragPause)
    {
        this.battleCtrl.update(dt, isDragPause);
    }

    /// <summary>
    /// The mode unhooks its end handler first. clear then removes the static subscriptions, and
    /// dispose drops the remaining listeners.
    /// </summary>
    public void onGameClose()
    {
        battleMode.onGameClose();
        this.battleCtrl.clear();
        this.battleCtrl.dispose();
    }

    public AttackItems getAttackItems()
    {
        return battleCtrl.getAttackItems();
    }

    //gets

    public BattleMode getBattleMode()
    {
        return this.battleMode;
    }

    public BattleMap getBattleMap()
    {
        return this.battleMap;
    }
}
