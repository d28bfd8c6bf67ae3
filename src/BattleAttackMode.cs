/*
 * Runs a real attack battle. The constructor subscribes to battle-control, entity, map-loader and
 * scene events and registers two star triggers. During the battle, unit and spell placements, star
 * gains and stolen resources are forwarded to the trigger system and the daily quests. When the
 * battle ends, it computes loot bonuses, crowns, matchmaking points, tournament streaks and quest
 * progress, and applies them to the main player. onGameClose must undo the subscriptions, because
 * the static BattleMapGameEntity events would otherwise keep calling this instance.
 */
using UnityEngine;
using Prot2D;
using System.Collections.Generic;
using Prot2D.Replay;
using SimpleJSON;
using EvtaDor.Framework.TriggerSys;
using Prot2D.Game;
using Facebook.Unity;

public class BattleAttackMode : BattleScoutMode{

	/// <summary>
	/// The main player's trigger system, cached here; addTriggers and removeTriggers reach the same
	/// system through the singleton.
	/// </summary>
	Prot2DTriggerSys triggerSys;

	GenerateInfoAfterBattle _infoAfterBattle;

	/// <summary>
	/// IDs returned by addTrigger, kept so that removeTriggers can drop exactly these two triggers.
	/// </summary>
	int endBattleWinStarsTriggerId;
	int duringBattleWinStarsTriggerId;

	public BattleAttackMode(BattleManager attackM) : base(attackM) {

		battleCtrl.OnCurStarsChanged += onCurStarsChanged;
		battleCtrl.OnStartBattle += startBattle;

		triggerSys = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys();

		BattleMapGameEntity.ResourceStolenEvent += onResourceStolenHandler;
		BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;

		Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded += onBuildingsWereLoaded;

		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;

		addTriggers();
	}

	void onBuildingsWereLoaded () {
		prepareForBattle (true);
	}

	void addTriggers () {

		//end battle
		var c = new TriggerCondition (int.MaxValue, TAction.end_battle_win_stars,  string.Empty, -1, -1, 0);
		// Both triggers use an EmptyTR and the same kind of condition; they differ only in action
		// and in the last Trigger argument.
		var trigger = new Trigger (Connector.AND, new EmptyTR (), c, true);
		endBattleWinStarsTriggerId = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().addTrigger(trigger);

		//during battle
		c = new TriggerCondition (int.MaxValue, TAction.during_battle_win_stars,  string.Empty, -1, -1, 0);
		trigger = new Trigger (Connector.AND, new EmptyTR (), c, false);
		duringBattleWinStarsTriggerId = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().addTrigger (trigger);
	}

	void removeTriggers () {
		Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().removeTrigger (endBattleWinStarsTriggerId);
		Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().removeTrigger (duringBattleWinStarsTriggerId);
	}

	void onBattleMapSceneWasLoaded (GameScene gameScene) {

		// Placement and death handlers are attached only once the battle map scene has loaded, so
		// events raised before that are not seen.
		BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent += onUnitDiedHandler;
		BattleMapGameEntity.SpellSpawnEvent += onSpellSpawnHandler;

		loadUnitInBattleCount ();
	}

	void onCurStarsChanged (int curStars, int incremented) {

		// Reacts only to real gains after the battle has started; in PVP, the first star shows the
		// duration from the "1 Star Shield" model.
		if (battleCtrl.isBattleStarted () && incremented >= 1) {

			if (curStars == 1 && Singleton<DataPersistent>.Instance.getOtherPlayer ().getPlayerInfo ().getTID ().isPVP ()) {
				string firstStarShieldText = BaseModel<ShieldModel>.FindByName ("1 Star Shield", 1).TimeH.ToString ();
				SingletonMono<BothGUIManager>.Instance.showMessage (TID.TID_FIRST_STAR_SHIELD_MESSAGE, Color.white, "<count>", firstStarShieldText);
			}

			// Fires with a value of 1 for each change event.
			triggerSys.trigger (TAction.during_battle_win_stars, string.Empty, -1, 1);

		}
	}

	void onResourceStolenHandler (Building buildingResource, EResource res, int stolen) {

		TAction triggerName = TAction.none;
		// GOLD and FOOD keep the gold-stealing quest ID; only STONES switches it.
		TID questTID = TID.TID_QUEST_STEAL_GOLD;
		switch (res) {
		case EResource.GOLD:
			break;
		case EResource.FOOD:
			break;
		case EResource.STONES:
			questTID = TID.TID_QUEST_STEAL_STONES;
			break;
		}

		if (Singleton<DataPersistent>.Instance.getOtherPlayer ().getPlayerInfo ().getTID ().isPVP ()) {
			Player player = Singleton<DataPersistent>.Instance.getMainPlayer ();
			DailyQuests quests = player.DailyQuests;
			// Only the first active quest with a matching ID receives the stolen amount, and only
			// against a PVP opponent.
			foreach (QuestRegister qr in quests.QuestRegisters)
			{
				if (!qr.Active) {
					continue;
				}

				if (qr.Data.QuestTID == questTID) {

					qr.AddCurrentValue (stolen);
					break;
				}
			}
		}

		if (triggerName != TAction.none) {
			triggerSys.trigger (triggerName, buildingResource.buildingModel.Name, buildingResource.buildingModel.Level, stolen);
		}
	}

	void onBuildingDestroyed (Building building) {
		if (building.buildingModel.TID != TID.TID_BUILDING_WALL && building.buildingModel.TID != TID.TID_BUILDING_STONE_WALL) {
		}
	}
	
	void onUnitDiedHandler (Unit unit) {
		if (!unit.getPlayer ().isAttacker ()) {
		}
	}
	
	void onUnitSpawnHandler (Unit unit) {
		triggerSys.trigger (TAction.player_place_unit1, unit.unitModel.Name, unit.unitModel.Level, 1);
	}

	void onSpellSpawnHandler (Spell spell) {
		triggerSys.trigger (TAction.battle_place_spell1, spell.spellModel.Name, spell.spellModel.Level, 1);
	}

	void startBattle () {
		// a battle against another player costs one attack energy (checked before looking for the opponent)
		if (Singleton<DataPersistent>.Instance.getOtherPlayer ().getPlayerInfo ().getTID ().isPVP ()) {
			Singleton<DataPersistent>.Instance.getMainPlayer ().getEnergySystem ().spentEnergy ();
		}
	}

	protected override void endBattle () {
		// generateBattleInfo must run before the bandit-campaign flag is cleared, because it reads
		// that flag to decide whether to update the campaign map.
		base.endBattle ();
		generateBattleInfo ();
		Singleton<DataPersistent>.Instance.getMainPlayer ().getBanditCampaign ().setBattleBanditCampaignOn (false);
	}

	void generateBattleInfo () {

		// A battle that never started sends a NodeUpdate with the defender ID and zeroed values,
		// drops the triggers and grants no rewards.
		if (!battleCtrl.isBattleStarted ()) {
			string defendPID = Singleton<DataPersistent>.Instance.getDefender ().getPlayerInfo ().getPlayerID ();
			JSONNode jsonCmd = new JSONClass();
			jsonCmd["i"] = defendPID;
			jsonCmd["m"]["x"] = "0";
			jsonCmd["m"]["y"] = "0";
			jsonCmd["n"]["ua"] = "0";
			Client.emitCmd(CMD.NodeUpdate, jsonCmd.ToString());
			removeTriggers ();
			return;
		}

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer ();

		BattleInfo bi = battleCtrl.getBattleInfo ();

		int stars = bi.getCurStars ();

		bool isBanditCampaignBattleOn = player.getBanditCampaign ().isBattleBanditCampaignOn ();

		bool isImmunityPvpShield = Singleton<DataPersistent>.Instance.getOtherPlayer ().getPlayerInfo ().getTID ().isPVP ();
		// showCrownsLog is also true for showdown opponents, while the PVP-only rewards below use
		// isImmunityPvpShield.
		bool showCrownsLog = isImmunityPvpShield || Singleton<DataPersistent>.Instance.getOtherPlayer ().getPlayerInfo ().getTID ().isShowdown ();

		if (isImmunityPvpShield) {
			if (stars > 0) {
				// Example: 2 stars gives a coefficient of about 0.667, so a BattleBonusGold of 900
				// adds 600 gold after truncation to int.
				float bountyCoef = stars /3f;
				LeaguesModel leagueModel = BaseModel<LeaguesModel>.getByTID (player.getPlayerInfo ().getLeague (), player.getPlayerInfo ().getLeagueLevel ());

				int extraGold = (int)(leagueModel.BattleBonusGold * bountyCoef);
				bi.addExtraReward (EResource.GOLD, extraGold);

				int extraStone = (int)(leagueModel.BattleBonusStone * bountyCoef);
				bi.addExtraReward (EResource.STONES, extraStone);

				player.getTriggerSys().trigger(TAction.battle_loot_bonus1, string.Empty, -1, stars);
				// the stars won fill the daily star chest
				player.getSingleChestController().addValue(ChestSequenceQuality.dailyChest, stars);

				if (player.Tournament.IsJoininedTournament) {
					// The streak bonus is computed from the streak before this battle's stars are
					// added; outside a tournament, the stars count toward entry instead, and zero
					// stars resets the streak.
					int bonus = player.Tournament.GetWinStreakCrownsBonus(stars);
					player.Tournament.WinStreak += stars;
					bi.StreakCrownsBonus = bonus;

				} else {
					player.Tournament.AddStarsToEnterTournament(stars);
				}

			} else {
				player.Tournament.WinStreak = 0;
			}
		}

		Player defender = Singleton<DataPersistent>.Instance.getDefender ();

		int curPlayerCrowns = player.getPlayerInfo ().getCrowns ();


		int atkTHLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel ();
		Building defender_th = defender.getEntitties().getBuildingByTID (TID.TID_BUILDING_TOWN_HALL);

		// Without a town hall the level is -1, and the defender's maximum crowns falls back to 0.
		int defTHLevel = defender_th != null ? defender_th.buildingModel.Level : -1;

		int atkMaxC = BaseModel<TownHallLevelModel>.FindByName (atkTHLevel.ToString (), 1).BattleCrowns;
		int defMaxC = defTHLevel != -1 ? BaseModel<TownHallLevelModel>.FindByName (defTHLevel.ToString (), 1).BattleCrowns : 0;

		var retTrophies = BattleUtils.calculateCrowns(
			curPlayerCrowns, 
			atkMaxC,
			defender.getPlayerInfo ().getCrowns (), 
			defMaxC,
			isImmunityPvpShield || showCrownsLog
		);

		BattleUtils.CrownsResult retMMPoints = BattleUtils.calculateMatchMakingPoints (
			player.getPlayerInfo ().getAtkPoints (), 
			defender.getPlayerInfo ().getDefPoints (),
			Singleton<BuildingManager>.Instance.getMainBaseLevel(),
			isImmunityPvpShield
		);

		// The result arrays are indexed by star count, so they need an entry for every value from
		// 0 up to the highest number of stars.
		int atkCAfterBattle = retTrophies.atkCronwsAfterBattle [stars];
		int defCAfterBattle = retTrophies.defCronwsAfterBattle [stars];

		int atkMMPointsAfter = retMMPoints.atkCronwsAfterBattle [stars];

		// Add a crown cound streak bonus if we are in tournament
		atkCAfterBattle += bi.StreakCrownsBonus;

		// Example: 1000 crowns before and 1030 after gives a difference of 30, which is stored in
		// the battle info and triggered.
		int crownsDiff = atkCAfterBattle - curPlayerCrowns;
		battleCtrl.getBattleInfo ().setAtkCrownsDiff (crownsDiff);

		if (crownsDiff > 0) {
			int crownsDiff1 = atkCAfterBattle - curPlayerCrowns;
			triggerSys.trigger (TAction.battle_inc_crowns, string.Empty, -1, crownsDiff1);

			if (isImmunityPvpShield) {
				// Add the progress to the daily quest;
				DailyQuests quests = player.DailyQuests;
				foreach (QuestRegister qr in quests.QuestRegisters)
				{
					if (!qr.Active) {
						continue;
					}
					if (qr.Data.QuestTID == TID.TID_QUEST_WIN_CROWNS) {
						qr.AddCurrentValue (crownsDiff1);
						break;
					}
				}
			}
		}

		if (stars > 0) {
			triggerSys.trigger (TAction.battle_stars1, string.Empty, -1, stars);
			triggerSys.trigger (TAction.battle_stars2, string.Empty, -1, stars);

			if (isImmunityPvpShield) {
				// Add the progress to the daily quest;
				DailyQuests quests = player.DailyQuests;
				foreach (QuestRegister qr in quests.QuestRegisters)
				{
					if (!qr.Active) {
						continue;
					}
					if (qr.Data.QuestTID == TID.TID_QUEST_WIN_STARS) {
						qr.AddCurrentValue (stars);
						break;
					}
				}
			}
		}

		// Removed only after the crown and star triggers above have fired.
		removeTriggers();

		// set league state
		player.getLeagues ().checkStateChanged (atkCAfterBattle);

		if (isBanditCampaignBattleOn) {
			int[] totalGoldFood = new int[2];
			totalGoldFood[0] = bi.getReward (EResource.GOLD, BattleInfo.ETypeReward.cur);
			totalGoldFood[1] = bi.getReward (EResource.FOOD, BattleInfo.ETypeReward.cur);
			player.getBanditCampaign ().updateMapAndSave (totalGoldFood, stars);
		}

		// PVP and showdown battles send -1; other battles send the bandit campaign's map version.
		int banditCampaningVersion = isImmunityPvpShield || showCrownsLog ? -1 : player.getBanditCampaign ().getMapVersion ();

		_infoAfterBattle = new GenerateInfoAfterBattle (this,
								  atkCAfterBattle,
								  defCAfterBattle,
								  atkMMPointsAfter,
								  bountyLevel,
								  banditCampaningVersion);
		_infoAfterBattle.prepareAndJSON ();
		int goldLoot = bi.getReward (EResource.GOLD, BattleInfo.ETypeReward.cur);
		int extraAmount = bi.getReward (EResource.GOLD, BattleInfo.ETypeReward.extra);

		// The gold granted is the looted amount plus the extra reward, which includes the league
		// bonus added above.
		player.getResourceManager ().modifyCurrentValue (EResource.GOLD, goldLoot + extraAmount, null);
		player.getPlayerInfo ().setAttackPoints (atkMMPointsAfter);
		player.getPlayerInfo ().setCrowns (atkCAfterBattle);

		QuestRegister[] lstQuest = player.DailyQuests.QuestRegisters;
		for (int i = 0; i < lstQuest.Length; i++) {
			if (lstQuest [i].Dirty) {
				// Dirty quests that require a win are reset instead of sent when the battle ended
				// with zero stars.
				if (lstQuest[i].RequiresWinBattle && stars == 0) {
					lstQuest [i].ResetDirty ();
				} else {
					lstQuest [i].SendQuestToServer ();
				}
			}
		}

		// FB track
		if (isImmunityPvpShield) {
			List<IShortReplayLog> lst = player.getReplaySys ().getAttackReplaysLog ();
			int count = lst.Count;
			// Walks backwards so that RemoveAt does not shift entries not yet visited; the
			// Facebook event is logged only when exactly two non-PVE entries remain.
			while (count-- > 0) {
				if (lst[count].getDefenderNodeTID ().isPVE ()) {
					lst.RemoveAt (count);
				}
			}
			if (lst.Count == 2) {
				var eventParams = new Dictionary<string, object>(1);
				eventParams[AppEventParameterName.Description] = "Third battle";
				FB.LogAppEvent(
					AppEventName.AchievementUnlocked,
					parameters: eventParams
				);
			}
		}
	}

	public GenerateInfoAfterBattle getInfoAfterBattle () {
		return this._infoAfterBattle;
	}

	public override void onGameClose () {
		base.onGameClose ();

		// Battle and entity events are removed only when battleCtrl exists; the loader and scene
		// subscriptions are always removed.
		if (battleCtrl != null) {
			battleCtrl.OnStartBattle -= startBattle;
			battleCtrl.OnCurStarsChanged -= onCurStarsChanged;

			BattleMapGameEntity.ResourceStolenEvent -= onResourceStolenHandler;
			BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;

			BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
			BattleMapGameEntity.UnitDiedEvent -= onUnitDiedHandler;
			BattleMapGameEntity.SpellSpawnEvent -= onSpellSpawnHandler;
		}
		Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded -= onBuildingsWereLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;

		Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().updateState ();
	}
}
