/*
 * Runs a battle that plays back a recorded replay, with a 5-second pre-battle and a battle time of
 * -1 passed to BattleMode. Three singleton events drive it. Loaded buildings trigger the replay
 * form of battle preparation, the loaded battle map scene loads unit counts, and an imminent
 * replay sets the total battle seconds from its log. onGameClose detaches all three handlers.
 */
using Prot2D.Replay;
using UnityEngine;

public class BattleReplayMode : BattleMode
{
    public BattleReplayMode(BattleManager atkM)
        : base(atkM, 5, -1)
    {
        Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded += onBuildingsWereLoaded;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().OnAboutToPlayAReplay += handleOnAboutToPlayAReplay;
    }

    #region EventHandlers

    private void onBuildingsWereLoaded()
    {
        prepareForBattle(false);
    }

    private void handleOnAboutToPlayAReplay(ReplayLog replayLog)
    {
        double start = replayLog.getBattleStartTime();
        double complete = replayLog.getBattleCompleteTime();
        // Rounds the recorded duration up to whole seconds, e.g. start 10.0 and complete 42.3 give
        // 33.
        int difference = Mathf.CeilToInt((float)(complete - start));
        battleCtrl.getBattleInfo().setTotalSec(difference);
    }

    private void onBattleMapSceneWasLoaded(GameScene gameScene)
    {
        loadUnitInBattleCount();
    }

    #endregion
    #region method overrides

    public override void onGameClose()
    {
        base.onGameClose();

        // The singletons outlive this mode, so these handlers must be removed or they would keep
        // firing into a closed battle.
        Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded -= onBuildingsWereLoaded;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().OnAboutToPlayAReplay -= handleOnAboutToPlayAReplay;
    }

    #endregion
}
