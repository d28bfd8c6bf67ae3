/// <summary>
/// Battle mode for scouting and attacks. Pre-battle and battle seconds are int.MaxValue while
/// scouting, otherwise the PRE_BATTLE_TIME_SECONDS and BATTLE_TIME_SECONDS globals. After the
/// battle map scene loads, it starts scout analytics for attacks on PVP or fake-PVP defenders.
/// </summary>
public class BattleScoutMode : BattleMode
{
    public BattleScoutMode(BattleManager atkM)
        : base(atkM,
          preBattleSec: (SingletonMono<SceneManager>.Instance.isScout()) ? int.MaxValue : GlobalsModel.FindByName("PRE_BATTLE_TIME_SECONDS").NumberValue,
          battleSec: (SingletonMono<SceneManager>.Instance.isScout()) ? int.MaxValue : GlobalsModel.FindByName("BATTLE_TIME_SECONDS").NumberValue)
    {
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += HandleOnBattleMapSceneWasLoaded;
    }

    private void HandleOnBattleMapSceneWasLoaded(GameScene gameScene)
    {
        // Removed first, so this handler runs at most once per instance.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= HandleOnBattleMapSceneWasLoaded;

        TID defenderPlayerLvlTid = Singleton<DataPersistent>.Instance.getDefender().getPlayerInfo().getTID();

        if (SingletonMono<SceneManager>.Instance.isAttack() && defenderPlayerLvlTid.isPVP_or_FakePVP())
        {
            // fire and forget
            new BigMapScoutAnalytics(bountyLevel, battleCtrl);
        }
    }
}
