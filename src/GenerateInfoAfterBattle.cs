/*
 * Takes the post-battle crowns, points, bounty level and map version. From these, the battle
 * controller and DataPersistent it builds the end-battle JSON, attaches analytics under "an", and
 * sends an EndBattle command. The completion callback is the only place the new rank position is
 * set. getNewRankPosition returns -1 until a successful answer arrives for a battle that is not
 * PVE.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using Prot2D;
using Prot2D.Game;
using System.Collections.Generic;
using Prot2D.Replay;

/// <summary>
/// Generes info´after combat.
/// </summary>

/// NOTE: "Attack" means from User Prespective (TargetPlayer if it's PvP - MainBasePlayer if it's PVE).
public class GenerateInfoAfterBattle
{
		/// <summary>
		/// Source of the battle controller used by both JSON builders.
		/// </summary>
		BattleAttackMode _battleAttackMode;

		private int _newAtkCrowns;
		private int _newDefCrowns;
		private int _bountyLevel;
		
		private int _mapVersion;

		private int _newAtkPoints;

		/// <summary>
		/// -1 means no rank has been received yet.
		/// </summary>
		private int _newRankPosition;
	
		public GenerateInfoAfterBattle (BattleAttackMode battleAttackMode, int newAtkCrowns, int newDefCrowns, int newAtkPoints, int bountyLevel, int mapVersion)
		{
				_battleAttackMode = battleAttackMode;
				_newAtkCrowns = newAtkCrowns;
				_newDefCrowns = newDefCrowns;
				_bountyLevel = bountyLevel;
				_newAtkPoints = newAtkPoints;
				_mapVersion = mapVersion;
				_newRankPosition = -1;
		}

		public int getAttackerCrownsAfterBattle ()
		{
				return _newAtkCrowns;
		}

		public int getDefenderCrownsAfterBattle ()
		{
				return _newDefCrowns;
		}

		public int getAttackPointsAfterBattle ()
		{
				return _newAtkPoints;
		}
	
		/// <summary>
		/// Prepares and JSO. Then sends it to Client.
		/// </summary>
		public void prepareAndJSON ()
		{
				// Game data is built first. Analytics are then nested in the same object, so a
				// single string is sent.
				JSONNode obj = generateGameData ();

				JSONNode analitics = generateAnaliticsData ();

				obj ["an"] = analitics;

				// onCmdComplete runs when this command completes, and it is what fills
				// _newRankPosition.
				Client.sendCmd (CMD.EndBattle, CMDExtensions.sharedObjCMD, onCmdComplete,
						new[] {
								obj.ToString ()
						});
		}

		private void onCmdComplete (ClientAction answer)
		{
				// Against a PVE opponent the response is ignored and the rank stays -1.
				bool isPVE = Singleton<DataPersistent>.Instance.getOtherPlayer ().getPlayerInfo ().getTID ().isPVE ();

				if (isPVE)
						return;

				if (answer.success ()) {
						// The response result is parsed and its "r" field is read as an int.
						JSONNode response = JSONNode.Parse (answer.Response.Result, false);
						_newRankPosition = response ["r"].AsInt;
				}
		}

		public int getNewRankPosition ()
		{
				return _newRankPosition;
		}
		
		/// <summary>
		/// Loads de JSON game data.
		/// </summary>
		/// <returns>The JSON game data.</returns>
		private JSONNode generateGameData ()
		{
				//****************************************************************************************************
				//* {
				//*   "ai": "9681380626112442570",
				//*   "di": "-4466485810047424063",
				//*   "r": {
				//*    "b":[
				//*			{"i":"9488409944233038","v":"12"},
				//*			.... all buildings destroyed. Precise return value
				//*		  ]
				//*			,
				//*			"g":"32",
				//*			"f":"32",
				//*			"s":"32",
				//*			"l":{
				//*				"g":"128",
				//*				"f":"158",
				//*				"s":"188"
				//*			},
				//*		},
				//*		"s": "2",
				//*   "u": [                              ->   "u" : Remaining Units.
				//*			{"i":"9488409944233038","q":1,"l":1},
				//*			{"i":"2118956687535831","q":2,"l":3}		
				//*		],
				//*		"su": [
				//*			{"i":"9488409944233038","q":1,"l":1},
				//*			{"i":"2118956687535831","q":2,"l":3}
				//*		],
				//*		"acr": "12"
				//*		"dcr": "4"
				//* }
		
				JSONNode obj = new JSONClass ();
				JSONNode buildingNodes = new JSONArray ();
		
				BattleController battleController = _battleAttackMode.getBattleCntrl ();
				BattleInfo battleInfo = battleController.getBattleInfo ();
				Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer ();

				// The cur rewards are the basis for the gained values. The extra rewards are added
				// only for the looted values further down.
				int minReceivedGold = battleInfo.getReward (EResource.GOLD, BattleInfo.ETypeReward.cur);
				int minReceivedFood = battleInfo.getReward (EResource.FOOD, BattleInfo.ETypeReward.cur);
				int minReceivedStones = battleInfo.getReward (EResource.STONES, BattleInfo.ETypeReward.cur);
		
				int additionalReceivedGold = battleInfo.getReward (EResource.GOLD, BattleInfo.ETypeReward.extra);
				int additionalReceivedFood = battleInfo.getReward (EResource.FOOD, BattleInfo.ETypeReward.extra);
				int additionalReceivedStones = battleInfo.getReward (EResource.STONES, BattleInfo.ETypeReward.extra);

				// Indexing the missing "r" key and assigning through it relies on SimpleJSON
				// creating the "r" object on first assignment.
				obj ["r"] ["b"] = buildingNodes;

				//DESTROY LEVEL:
				obj ["d"] = (battleInfo.getCurPercentageDestroyed ()).ToString ("0.00"); 

				IList<Building> buildings = Singleton<DataPersistent>.Instance.getDefender ().getEntitties ().getBuildings ();
				
				int stolenGold = 0;
				int stolenFood = 0;
				int stolenStone = 0;

				TownHall townHall = (TownHall)Singleton<DataPersistent>.Instance.getDefender ().getEntitties ().getBuildingByTID (TID.TID_BUILDING_TOWN_HALL);

				
				// The flag can only be true when the defender actually has a town hall, so
				// townHall is not null wherever the flag is checked.
				bool isTownHallDisabled = (townHall != null && townHall.isDisabled ());

				for (int i = 0; i < buildings.Count; i++) {
						bool isGoldMine = false;
						bool isFoodMine = false;
						bool isStoneMine = false;
						// The flags are assigned inside the condition, and || stops at the first
						// match. Exactly one flag is therefore true inside the block, and the
						// other two stay false.
						if ((isGoldMine = (buildings [i].buildingModel.TID == TID.TID_BUILDING_GOLD_MINE))
				    	||
				    	(isFoodMine = (buildings [i].buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR))
								||
								(isStoneMine = (buildings [i].buildingModel.TID == TID.TID_BUILDING_STONE_COLLECTOR))
								) {
								// The cast assumes gold mines, food collectors and stone
								// collectors are all BuildingResource.
								BuildingResource mine = (BuildingResource)buildings [i];
								// Nothing changes removedValue, so every building entry carries
								// "v":"0".
								int removedValue = 0;
								
								if (isGoldMine) {
										int internalStolenGold = mine.getLootyStolen();

										// When the town hall is disabled, a gold mine also counts
										// a share of the gold it moved to the town hall. The share
										// is scaled by EffectiveStolen and truncated. For example,
										// 250 moved times 0.3 adds 75.
										if(isTownHallDisabled)
										{
												float effectiveStolen =  townHall.EffectiveStolen;

												int storedInMine = mine.getMainStorage().GoldMovedToTH;

												int stolenFromMine = (int)(storedInMine * effectiveStolen);
												internalStolenGold += stolenFromMine;
										}
										stolenGold += internalStolenGold;
								}
								
								if (isFoodMine)
										stolenFood += mine.getLootyStolen();

								if (isStoneMine)
										stolenStone += mine.getLootyStolen();

								JSONNode building = new JSONClass ();

								building ["i"] = (mine.getID ()).ToString ();
								building ["v"] = (removedValue).ToString ();
				
								buildingNodes.Add (building);
						}
				}
				
				// Gained is the cur reward minus what was stolen from collectors. For example, 500
				// gold with 120 stolen sends "g":"380".
				int gainedGold = minReceivedGold - stolenGold;
				
				int gainedFood = minReceivedFood - stolenFood;
				
				int gainedStones = minReceivedStones - stolenStone;
				
				// diffGold is the free gold capacity, the maximum minus the current amount.
				int diffGold = mainPlayer.getResourceManager().getMaxValue (EResource.GOLD) - mainPlayer.getResourceManager().getCurrentValue (EResource.GOLD);
				
				// Looted is cur plus extra, clamped to the free capacity. For example, max 10000
				// and current 9800 give room for 200, so 300 plus 50 becomes 200.
				int backLimitedGold = Mathf.Clamp (minReceivedGold + additionalReceivedGold, 0, diffGold);
				
				int diffFood = mainPlayer.getResourceManager().getMaxValue (EResource.FOOD) - mainPlayer.getResourceManager().getCurrentValue (EResource.FOOD);
				
				int backLimitedFood = Mathf.Clamp (minReceivedFood + additionalReceivedFood, 0, diffFood);
				
				int diffStones = mainPlayer.getResourceManager().getMaxValue (EResource.STONES) - mainPlayer.getResourceManager().getCurrentValue (EResource.STONES);
				
				int backLimitedStones = Mathf.Clamp (minReceivedStones + additionalReceivedStones, 0, diffStones);

				//AI = user_id
				obj ["ai"] = (JSONNode) mainPlayer.getPlayerInfo ().getPlayerID ();
				//DI = detination_id
				obj ["di"] = (JSONNode) Singleton<DataPersistent>.Instance.getDefender ().getPlayerInfo ().getPlayerID ();
				
				//GAINED RESOURCES
				obj ["r"] ["g"] = (JSONNode) gainedGold.ToString ();
				obj ["r"] ["f"] = (JSONNode) gainedFood.ToString ();
				obj ["r"] ["s"] = (JSONNode) gainedStones.ToString ();
				
				//LOOTED RESOURCES
				JSONNode lootedResources = new JSONClass ();
				
				obj ["r"] ["l"] = lootedResources;
				
				lootedResources ["g"] = (JSONNode) backLimitedGold.ToString ();
				lootedResources ["f"] = (JSONNode) backLimitedFood.ToString ();
				lootedResources ["s"] = (JSONNode) backLimitedStones.ToString ();
				
				//STARS
				obj ["s"] = (JSONNode) battleInfo.getCurStars ().ToString ();
		
				//FINAL MANA BAR
				//Valor mana barra final de ataque. Si la barra de ataque era superior a la última mana se devuelve la última.
				int curAtkMana = Mathf.Min(battleController.getAttackItems().getCurrentMana(), mainPlayer.getResourceManager().getMaxValue(EResource.MANA));
				//Mana antes del combate + mana robado (si no se ha penalizado el mana total es un número).
				int maxAtkMana = mainPlayer.getManaSys().getManaBeforeBattle() + battleController.getManaStolenOnBattle() - battleController.getAttackItems().getCurrentMana();

				// These two are written as numbers, while most other fields here are strings.
				obj["mau"].AsInt = maxAtkMana;
				obj["ma"].AsInt = curAtkMana;
		
				// The unit and spell arrays are attached empty, and nothing adds to them in this
				// method.
				JSONNode remainingUnits = new JSONArray ();
				obj ["u"] = remainingUnits;
		
				JSONNode remainingSpells = new JSONArray ();
				obj ["su"] = remainingSpells;
		
				obj ["acr"] = _newAtkCrowns.ToString ();
				obj ["dcr"] = _newDefCrowns.ToString ();

				obj ["mp"] = _newAtkPoints.ToString ();

				// The short and long replays from the main player's media recorder go under "ry"
				// as "sry" and "lry".
				MediaRecorder mediaRecorder = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder();

				JSONNode replayNode = new JSONClass ();
				replayNode["sry"] = mediaRecorder.getShortReplay();
				replayNode["lry"] = mediaRecorder.getLongReplay();
				obj ["ry"] = replayNode;
		
				return obj;
		}
		/// <summary>
		/// Loads de JSON Analitics data.
		/// </summary>
		/// <returns>The JSON analitics data.</returns>
		private JSONNode generateAnaliticsData ()
		{
				//* "an": {                                                  -> Analitics
				//*			"hd": 175,                                         -> Housing Space Units deployed by main player.
				//*			"hab": 223,                                        -> Housing Space initial minus deployed.
				//*			"ha": 398,                                         -> Housing Space Units left alive by main player.
				//*			"mu": 823,                                         -> Mana Used by main player.
				//*			"mab": 900,                                        -> Mana available by main player.
				//*			"bl": 3,                                           -> Bounty level.
				//*			"d": 54.23,                                        -> Destroyed percentage.
				//*			"v": 124,                                          -> Version of the map.
				//*			"td": 1,                                           -> Town hall destroyed.
				//*			"r": {"g": 123 ,"f":98 ,"s":320}                   -> Resources obtained.
				//* }
		
				JSONNode analitics = new JSONClass ();

				BattleController battleController = _battleAttackMode.getBattleCntrl ();
				BattleInfo battleInfo = battleController.getBattleInfo ();
				// huDeployed and huStart are never changed from 0, so "hd" and "hab" are always
				// "0".
				int huDeployed = 0;
				int huLeftAlive = 0;
				int manaUsed = 0;
				int manaStart = 0;
				int huStart = 0;

				// Calculo de Housing Units que siguen vivas (huLeftAlive).
				IList<Unit> units = Singleton<DataPersistent>.Instance.getMainPlayer().getEntitties ().getUnits ();
				
				// A unit counts as alive unless it is in the spawn, dead or disabled state. The
				// housing space of each alive unit is summed.
				for (int i = 0; i < units.Count; i++) {
						if(units [i].state != BattleMapGameEntity.Status.spawn && 
				   		   units [i].state != BattleMapGameEntity.Status.dead && 
						   units [i].state != BattleMapGameEntity.Status.disabled)
						{
							huLeftAlive += units [i].unitModel.HousingSpace;					
						}
				}
				
				// Calculo del Mana
				manaUsed = Mathf.Min(battleController.getAttackItems().getCurrentMana(), Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA));
				manaStart = Singleton<DataPersistent>.Instance.getMainPlayer().getManaSys().getManaBeforeBattle() + battleController.getManaStolenOnBattle() - battleController.getAttackItems().getCurrentMana();
				
				analitics ["hd"] = (huDeployed).ToString ();
				analitics ["hab"] = (huStart - huDeployed).ToString ();
				analitics ["ha"] = (huLeftAlive).ToString ();
				// "mu" receives manaStart and "mab" receives manaUsed, so they match "mau" and
				// "ma" respectively.
				analitics ["mu"] = (manaStart).ToString ();
				analitics ["mab"] = (manaUsed).ToString ();
				analitics ["bl"] = (_bountyLevel).ToString ();
				// Default float formatting is used here, unlike the two-decimal "0.00" format of
				// "d" in the game data.
				analitics ["d"] = (battleInfo.getCurPercentageDestroyed()).ToString ();
				analitics ["v"] = (_mapVersion).ToString ();
				// Town hall destruction is encoded as the number 1 or 0.
				analitics["td"].AsInt = (battleController.isTownHallDestoyed() ? 1 : 0);

				// The analytics resources are the raw cur rewards, without the stolen amounts
				// subtracted or the capacity clamp applied, and they are written as numbers.
				int gainedGold = battleInfo.getReward (EResource.GOLD, BattleInfo.ETypeReward.cur);
				
				int gainedFood = battleInfo.getReward (EResource.FOOD, BattleInfo.ETypeReward.cur);
				
				int gainedStones = battleInfo.getReward (EResource.STONES, BattleInfo.ETypeReward.cur);

				analitics ["r"] ["g"].AsInt = gainedGold;
				analitics ["r"] ["f"].AsInt = gainedFood;
				analitics ["r"] ["s"].AsInt = gainedStones;

				return analitics;
		}
}
