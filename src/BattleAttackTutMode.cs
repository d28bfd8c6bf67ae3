/*
 * Runs a tutorial attack battle. Like the attack mode, it prepares for battle when buildings load
 * and reloads the in-battle unit counts when the battle scene loads, but it has no triggers,
 * rewards or quest updates. When the battle ends, it only clears the bandit-campaign flag, and
 * onGameClose unsubscribes both events.
 */
using UnityEngine;
using Prot2D;

public class BattleAttackTutMode : BattleScoutMode{

	public BattleAttackTutMode (BattleManager attackM) : base(attackM) {

		Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded += onBuildingsWereLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
	}
	
	void onBuildingsWereLoaded () {
		prepareForBattle (true);
	}

	/// <summary>
	/// Does directly what the two event handlers do, for a start that does not wait for those
	/// events.
	/// </summary>
	public void init () {
		prepareForBattle (true);
		loadUnitInBattleCount ();
	}

	void onBattleMapSceneWasLoaded (GameScene gameScene) {
		loadUnitInBattleCount ();
	}

	protected override void endBattle () {
		base.endBattle ();

		Singleton<DataPersistent>.Instance.getMainPlayer ().getBanditCampaign ().setBattleBanditCampaignOn (false);
	}

	public override void onGameClose () {
		base.onGameClose ();
		Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded -= onBuildingsWereLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}
}
