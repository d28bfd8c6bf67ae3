/*
 * Checks each server reply to a client game command against the local game state and logs any
 * difference it finds. resHandler is called with the finished request. On success it passes the
 * result text to callResponseMethod, which uses reflection to pick a handler whose name matches
 * the command and invokes it with the parsed JSON. On a precondition failure it shows a modal
 * whose button reloads the game. Each handler casts the shared obj field to the subject it needs,
 * then uses the equal* helpers to compare short-keyed JSON fields through
 * ComparationUtils.compareAndLog.
 */
using UnityEngine;
using SimpleJSON;
using System;
using Prot2D;
using System.Reflection;
using UnityEngine.Events;
using Prot2D.Replay;
using EvtaDor.Production;

namespace Prot2D.Game
{
	/// <summary>
	/// One instance is built per command sent, holding that command and its subject until the reply
	/// arrives and resHandler runs.
	/// </summary>
	public class CMDCheck
	{

		/// <summary>
		/// cmd.ToString() is used as a method name, so each CMD member that needs checking must
		/// have a handler below with exactly the same name.
		/// </summary>
		private CMD cmd;
		/// <summary>
		/// Each handler casts this value to its own expected type: an entity, a system, or a
		/// CMDCheck array for CompoundCommand. A wrong type throws inside the reflective Invoke,
		/// which surfaces it wrapped in a TargetInvocationException.
		/// </summary>
		private object obj; //Use for more than one argument

		public CMDCheck(CMD cmd, object obj){
			this.cmd = cmd;
			this.obj = obj;
		}
		public CMD getCmd()
		{
			return this.cmd;
		}
		public object getobject()
		{
			return this.obj;
		}
		/// <summary>
		/// Only the success branch runs the per-command checks. A precondition failure means the
		/// server rejected the command because its state differs, and the player is offered a
		/// reload. Any other failure is only logged.
		/// </summary>
		public void resHandler(ClientAction clientAction) {
			
			if (clientAction.success()) {
				string result = clientAction.Response.Result;
				callResponseMethod(result);
			} else if (clientAction.isPreconditionFailed()) { // Client game state not equal to the server
				string serverErrMessage = (string)JSON.Parse(clientAction.Response.Result)["error"];
				// The reply's numeric "code" is cast to a TID and used as the text key for the
				// dialog question, so the server picks which localized message is shown.
				TID tid = (TID)JSON.Parse(clientAction.Response.Result)["code"].AsInt;
				ModalPanelContext modalContext = new ModalPanelContext();
				modalContext.title = TextModel.findByNameAndReplaceLbs(TID.TID_SERVER_DISMATCH_DIALOG_HEADER);
				modalContext.showBG = true;
				modalContext.question = TextModel.findByNameAndReplaceLbs(tid);
				modalContext.okButtonText = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_RELOAD);
				// Pressing OK calls onClickInReload, which asks GameApplication to reload and so
				// rebuilds local state.
				modalContext.okEvent = new UnityAction(this.onClickInReload); 
				SingletonMono<ModalPanel>.Instance.Choice(modalContext);
			} else {
				string message = string.Empty;
				// The message read sits inside a try so that a missing Response or Exception
				// leaves the message empty instead of throwing from the handler.
				try{
					message = clientAction.Response.Exception.Message;
				} catch{
					//	DO nothing. Empty message
				}
				Debug.LogWarning(string.Format ("CMDCheck: error making the request: " + message));
			}
		}
		private void onClickInReload(){
			SingletonMono<GameApplication>.Instance.doReload ();
		}

		/// <summary>
		/// Looks up a non-public instance method by name alone. For cmd = CMD.TrainUnit it finds
		/// TrainUnit(JSONNode) and invokes it with the parsed reply. Public members such as this
		/// one and resHandler are never selected. If no method matches, the reply is silently
		/// ignored. CompoundCommand also calls this method on other instances with sub-replies.
		/// </summary>
		public void callResponseMethod(string response)
		{
			MethodInfo mi = this.GetType().GetMethod(cmd.ToString(), BindingFlags.Instance | BindingFlags.NonPublic);
			if(mi != null) {
				JSONNode jsonResponse = JSON.Parse(response);
				mi.Invoke(this, new object[] { jsonResponse });
			}
		}

		#region Equals

		/// <summary>
		/// Each helper below reads one field of the node, logs through compareAndLog when it
		/// differs from the client value, and returns the comparison result. Here "i" is compared
		/// as the id.
		/// </summary>
		bool equalID(JSONNode node, int entityID)
		{
			return ComparationUtils.compareAndLog("id", node["i"].AsInt, entityID, Comparation.equal);
		}
		bool equalLevel(JSONNode node, int level)
		{
			return ComparationUtils.compareAndLog("level", node["l"].AsInt, level, Comparation.equal);
		}
		/// <summary>
		/// The client time is floored before comparing, so a client shield time of 1500.7 must
		/// match a server "sct" of 1500.
		/// </summary>
		bool equalShieldTime(JSONNode node, double completeTime)
		{
			return ComparationUtils.compareAndLog("shieldTime", node["sct"].AsDouble, Math.Floor(completeTime), Comparation.equal);
		}
		bool equalTID(JSONNode node, TID tid)
		{
			return ComparationUtils.compareAndLog("TID", node["t"].AsInt, (int)tid, Comparation.equal);
		}
		/// <summary>
		/// Same flooring as the shield check, for example client 3600.9 vs server "ct" 3600.
		/// FinishNow handlers pass 0 to require a zero server time.
		/// </summary>
		bool equalCompleteTime(JSONNode node, double completeTime)
		{
			return ComparationUtils.compareAndLog("completeTime", node["ct"].AsDouble, Math.Floor(completeTime), Comparation.equal);
		}
		bool equalVolume(JSONNode node, int volume)
		{
			return ComparationUtils.compareAndLog("volume", node["v"].AsInt, volume, Comparation.equal);
		}
		bool equalResources(JSONNode node, ResourceManager resMan)
		{
            bool result = true;
            return result;
        }
		/// <summary>
		/// Finds, in the reply's "aq" array, the entry whose "i" equals the entity id. If neither
		/// that entry nor a local UnitProduction exists, there is nothing to compare. If only one
		/// side exists, a mismatch is logged and the method stops.
		/// </summary>
		void equalArmyQueue(JSONNode response, BattleMapGameEntity entity)
		{

			UnitProductionManager unitsMan = SingletonMono<UnitProductionManager>.Instance;
			UnitProduction clientUnitProd = (UnitProduction) unitsMan.getProduction(entity.getID());
			JSONNode serverUnitProdData = response["aq"].AsArray;	
			JSONNode serverBuildingArmyQueue = null;

			for(int i=0; i < serverUnitProdData.Count; i++)
			{
				if(serverUnitProdData[i]["i"].AsInt == entity.getID())
				{
					serverBuildingArmyQueue = serverUnitProdData[i];
					break;
				}
			}
			if(clientUnitProd == null && serverBuildingArmyQueue == null)
			{
				return;//both are null we dont compare nothing
			}
			
			if((clientUnitProd != null && serverBuildingArmyQueue == null) || (clientUnitProd == null && serverBuildingArmyQueue != null))
			{
				Debug.LogError("equalArmyQueue::Building army queues mismatch for building ID:" + entity.getID());
				return;
			}
			
			
			// From here on both sides exist, because the two checks above return in every other
			// case.
			UnitProfiles profiles = clientUnitProd.getUnitProfiles();
			
			int firstSecLeftUnit = serverBuildingArmyQueue["tl"].AsInt;
			// Only the first time prototype is compared, so the client queue must have at least
			// one prototype here.
			equalCompleteTime(serverBuildingArmyQueue, clientUnitProd.timePrototypeHelper.timePrototypes[0].completeTimeFirstUnit);
			
			// The server's "tl" is taken as an int while the client seconds-per-unit value is cast
			// to float, so the client value must already be whole seconds to compare equal.
			ComparationUtils.compareAndLog("unit first sec left", firstSecLeftUnit, (float)clientUnitProd.timePrototypeHelper.timePrototypes[0].remainingSecPerUnit, Comparation.equal);
			
			// The unit count is read from the reply's top-level "q" array, not from the matched
			// building entry. It is compared with the number of unit profiles and only logs on a
			// difference.
			JSONNode serverQueue = response["q"].AsArray;
			
			if(serverQueue.Count != profiles.getUnitCount()) //Number of unitProfiles != number of queues
			{
				Debug.LogError("equalArmyQueue::Production, different number of units in queue");
			}
		}
		/// <summary>
		/// Same lookup and one-sided mismatch handling as equalArmyQueue, but over the reply's "rq"
		/// array and a ResourceProduction. It then compares complete time, seconds left for the
		/// current unit ("tl") and units left in the queue ("n").
		/// </summary>
		void equalResourceQueue(JSONNode response, BattleMapGameEntity entity)
		{
			UnitProductionManager unitsMan = SingletonMono<UnitProductionManager>.Instance;
			ResourceProduction clientResourceProd = (ResourceProduction) unitsMan.getProduction(entity.getID());
			JSONNode serverResourceProdData = response["rq"].AsArray;	
			JSONNode serverBuildingResourceQueue = null;
			
			for(int i=0; i < serverResourceProdData.Count; i++)
			{
				if(serverResourceProdData[i]["i"].AsInt == entity.getID())
				{
					serverBuildingResourceQueue = serverResourceProdData[i];
					break;
				}
			}
			if(clientResourceProd == null && serverBuildingResourceQueue == null)
			{
				return;//both are null we dont compare nothing
			}
			
			if ((clientResourceProd != null && serverBuildingResourceQueue == null) || (clientResourceProd == null && serverBuildingResourceQueue != null)) 
			{
				Debug.LogError("equalResourceQueue::Building resource queues mismatch for building ID:" + entity.getID());
				return;
			}
			
			int firstSecLeftUnit = serverBuildingResourceQueue["tl"].AsInt;
			int nSeconLeftQueue = serverBuildingResourceQueue["n"].AsInt;
			
			equalCompleteTime(serverBuildingResourceQueue, clientResourceProd.completeTime);
			ComparationUtils.compareAndLog("resourceUnit first sec left", firstSecLeftUnit, (float)clientResourceProd.remainingSecPerUnit, Comparation.equal);
			ComparationUtils.compareAndLog("resource queue units left", nSeconLeftQueue, (int)clientResourceProd.nResourceUnits, Comparation.equal);

		}
		/// <summary>
		/// Returns early only when "rq" is absent and its array view is null. It then looks for the
		/// entry with this lab's id and stops quietly if there is none.
		/// </summary>
		void equalResearchQueue(JSONNode response, ResearchLab entity, bool buildingStartedToUpgrade)
		{
			bool exists = response["rq"] != null;
			JSONArray serverResearchQueue = response["rq"].AsArray;
			if(exists == false && serverResearchQueue == null)
				return;
			
			JSONNode serverResearchLabData = null;
			
			for(int i=0; i < serverResearchQueue.Count; i++)
			{
				if(serverResearchQueue[i]["i"].AsInt == entity.getID())
				{
					serverResearchLabData = serverResearchQueue[i];
					break;
				}
			}
			if(serverResearchLabData == null)
				return;
			
			// The TID of the element being researched must match the entry's "t".
			equalTID(serverResearchLabData, entity.getElementResearching().getTID());

			// While the lab building upgrades, research is paused, so the expected finish is the
			// paused remaining time plus the full upgrade time of the next level. For example, 300
			// s paused plus a 3600 s upgrade gives 3900, which must equal the server "ct". A
			// difference returns before the level check, without logging.
			if(buildingStartedToUpgrade)
			{
				double completeTime = serverResearchLabData["ct"].AsDouble;
				double remainingTime = entity.getTimePlannerOnPaused().completeTimeSec;
				remainingTime += entity.buildingModel.getTotalUpgradeInSec(entity.buildingModel.Level + 1);  
				if(completeTime != remainingTime)
				{
					return;
				}
			}
			else
			{
				// Otherwise the running timer for this entity comes from the global time planner.
				// Without one, nothing more is compared.
				TimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(entity.getID());
				if(timePlanner == null)
				{
					return;
				}
				equalCompleteTime(serverResearchLabData, timePlanner.completeTimeSec);
			}

			equalLevel(serverResearchLabData, entity.getElementResearching().getLevel());



		}
		/// <summary>
		/// Walks the server's list of research TIDs and levels from "ri" and compares each with the
		/// player's research info. It stops at the first difference, so at most one mismatch is
		/// logged per reply.
		/// </summary>
		void equalResearchInfo(JSONNode response)
		{
			ResearchInfo researchInfoPlayer = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
			JSONArray researchInfoPlayerLevels = response["ri"].AsArray;
			for(int i=0; i < researchInfoPlayerLevels.Count; i++)
			{
				TID researchTid = (TID)researchInfoPlayerLevels[i]["t"].AsInt;
				int level = researchInfoPlayerLevels[i]["l"].AsInt;
				if(researchInfoPlayer.getLevel(researchTid) != level)
				{
					Debug.LogError("equalResearchInfo::Tid researched "+researchTid+" mismatch with the level "+level); 
					break;
				}
			}
			
		}
		void equalSupportUnits(JSONNode response, SupportSys supportUnitsSys)
		{
		}
		void equalAttackUnits(JSONNode response, AttackSys attackUnitsSys)
		{
		}
		/// <summary>
		/// The count is checked first so that getSpellByPos is only called for positions that exist
		/// locally. Then position i must hold the same TID, so server [A, B] against local [B, A]
		/// logs an ORDER mismatch.
		/// </summary>
		void equalSpells(JSONNode response, SpellEquipped spellsEq)
		{
			JSONArray spellsServer = response["se"].AsArray;
			if(spellsEq.getSpells().Count != spellsServer.Count)
			{
				Debug.LogError("equalSpells::the NUMBER of spells equiped mismatch from server");
				return;
			}
			for(int i=0; i < spellsServer.Count; i++)
			{
				TID spellServerTID = (TID)spellsServer[i].AsInt;
				if(spellsEq.getSpellByPos(i) != spellServerTID)
				{
					Debug.LogError("equalSpells::the ORDER of spells equiped mismatch from server");
					return;
				}
			}

		}

		/// <summary>
		/// Checks the "du" node in order: id, then unit TID, then the number of entries in "is"
		/// against the local unit count. It stops at the first failed id or TID check. The cast
		/// requires the entity to be a DefenseArmy; callers only pass army camp buildings.
		/// </summary>
		void equalUnitsForDefense(JSONNode response, BattleMapGameEntity entity)
		{
			JSONNode serverDefenseArmy = response["du"];

			if(!equalID(serverDefenseArmy, entity.getID()))
				return;
			DefenseArmy localDefenseArmy = (DefenseArmy)entity;
			TID tidDefenArmyLocal = localDefenseArmy.getUnitModel().TID;

			if(!equalTID(serverDefenseArmy, tidDefenArmyLocal))
				return;

			JSONArray serverArrayArmyList = serverDefenseArmy["is"].AsArray;
			int nLocalDefenderArmy = localDefenseArmy.getUnitCount();
			int nServerDefenderArmy = serverArrayArmyList.Count;
			if(nServerDefenderArmy != nLocalDefenderArmy) //if is the same number of UnitSoldier per slot we considere valid
			{
				Debug.LogError("equalUnitsForDefense::DefenseArmy have different number of units");
			}
		}
		#endregion


		/**
		*  CMD COMMANDS : This Functions can be override here per command
	 	*/
		void BuyBuilding(JSONNode response)
		{
			// The entity was registered under a temporary client-side id when it was placed. The
			// server's id from "b.i" now replaces it locally.
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;

			//1-Since we are using clientID's we need to replace the id with the serverID in the client. There is no need to replace on server.
			int serverID = response["b"]["i"].AsInt;
			int clientID = bmEntity.getID(); //Save
			
			// The id is set on the entity before touching the manager, so any re-registration
			// below files it under the server id.
			bmEntity.setID(serverID);

			bool existEntityID = EntityManager.Instance.existEntityFromID (serverID);
			// This catches the case where the manager already holds the server id but maps it to
			// no entity.
			bool isInEntityManagerButNotSpawned = existEntityID && EntityManager.Instance.getEntityFromID(serverID) == null;

			// That stale slot is dropped and this entity is registered under its new id. Otherwise
			// the existing client-id key is renamed to the server id.
			if (isInEntityManagerButNotSpawned) // Remove, is inside entity manager even if is null.
			{
				EntityManager.Instance.removeEntity( serverID );
				EntityManager.Instance.registerEntity( bmEntity ); //Save temporally and will replace the ID
			}
			else
			{
				EntityManager.Instance.replaceEntityID (clientID, serverID);
			}
			
			// The complete time can only be compared while the building is still under
			// construction and its progress bar exists.
			if(bmEntity.getController().isCreating())
			{
				if(bmEntity.getController().getBarHelper() != null)
				{
					equalCompleteTime(response["b"] , bmEntity.getController().getBarHelper().getCompletedTimeSec());
				}
            }

			/** Check Player Game state after server response **/
			equalResources (response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());

			// Army camps also carry a defense army, so its units are checked against the reply.
			if( bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP )
			{
				equalUnitsForDefense(response, bmEntity);
			}
			
		}
		/// <summary>
		/// Each listed building is looked up by its "i" and must sit on the reported cell. The loop
		/// runs backwards, but each entry is checked on its own, so the order does not change the
		/// result.
		/// </summary>
		void MoveBuilding(JSONNode response){
			//Building
			//0th [{"i":14000108,"x":123,"y":145}] 
			JSONArray myarray = response["b"].AsArray;
            for (int i = myarray.Count-1; i >= 0; i--)
			{
				BattleMapGameEntity entity = EntityManager.Instance.getEntityFromID( myarray[i]["i"].AsInt ) as BattleMapGameEntity;
					ComparationUtils.compareAndLog("x", myarray[i]["x"].AsInt, entity.cell.x, Comparation.equal);
					ComparationUtils.compareAndLog("y", myarray[i]["y"].AsInt, entity.cell.y, Comparation.equal);
			}
			
		}
		/// <summary>
		/// An id mismatch stops all further checks, because the reply then describes a different
		/// building.
		/// </summary>
		void UpgradeBuilding(JSONNode response)
		{
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			if(equalID(response["b"], bmEntity.getID()) == false)
			{
				return;
			}
			//1-Compare that the building is on UnityBuilding process (at state that there is not time)
			if(bmEntity.getController().isUpgrading())
			{
				equalCompleteTime(response["b"], bmEntity.getController().getBarHelper().getCompletedTimeSec());
			}
			
			//2- Check that the building is on Shingleton process (at state that has time so already has been constructed)
			TimePlanner tpEntity = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(bmEntity.getID());
			// A timer in the global planner means the building is in a timed phase, so its finish
			// time is compared with the server value as well.
			if(tpEntity != null)
			{
				equalCompleteTime(response, tpEntity.completeTimeSec);
			}
			
			//3-Check Player Game state
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());



			if( bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP )
			{
				equalUnitsForDefense(response, bmEntity);
			}
		}
		void SellBuilding(JSONNode response){
			Debug.LogWarning(string.Format ("CMDCheck: cmd function not implemented for command '{0}'", cmd));				
		}
		/// <summary>
		/// Server level 0 means the cancel removed a building that was never finished. Level 0 with
		/// a local entity, or level above 0 with none, logs an error. Level 0 with no entity is
		/// consistent and ends the check. Only a surviving entity goes on to the id, TID and level
		/// checks.
		/// </summary>
		void CancelConstruction(JSONNode response)
		{
			equalResources (response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			int level = response["b"]["l"].AsInt;
			bool buildingTryingToBeDeleted = level == 0;
			
			if (buildingTryingToBeDeleted && bmEntity != null)
			{
				Debug.LogError("CancelConstruction::Building should be deleted: " + bmEntity.getID());
				return;

			}
			else if (buildingTryingToBeDeleted == false && bmEntity == null)
			{
				Debug.LogError("CancelConstruction::Building should be upgrating not deleted!: " );
				return;
			}
			else if (buildingTryingToBeDeleted && bmEntity == null)
			{
				return;
			}

			if(equalID(response["b"], bmEntity.getID()) == false)
			{
				return;
			}

			equalTID(response["b"], bmEntity.getCommonModel().getTID());
			equalLevel(response["b"], bmEntity.getCommonModel().getLevel());
			
			if( bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP )
			{
				equalUnitsForDefense(response, bmEntity);
			}
			
		}
		void BuyTrap(JSONNode response){
			// Same id swap as BuyBuilding, but the server's trap data sits under "t" instead of
			// "b".
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;

			int serverID = response["t"]["i"].AsInt;
			int clientID = bmEntity.getID(); //Save
			
			bmEntity.setID(serverID);

			bool existEntityID = EntityManager.Instance.existEntityFromID (serverID);
			bool isInEntityManagerButNotSpawned = existEntityID && EntityManager.Instance.getEntityFromID(serverID) == null;
			
			if (isInEntityManagerButNotSpawned) // Remove, is inside entity manager even if is null.
			{
				EntityManager.Instance.removeEntity( serverID );
				EntityManager.Instance.registerEntity( bmEntity ); //Save temporally and will replace the ID
			}
			else
			{
				EntityManager.Instance.replaceEntityID (clientID, serverID);
			}


		
			if(bmEntity.getController().isCreating())
			{
				equalCompleteTime(response["t"] , bmEntity.getController().getBarHelper().getCompletedTimeSec());
			}

			/** Check Player Game state after server response **/
			equalResources (response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());

		}
		/// <summary>
		/// Each trap is looked up by its server id, and the loop returns at the first id mismatch,
		/// leaving later traps unchecked.
		/// </summary>
		void MoveTrap(JSONNode response){
			JSONArray myarray = response["t"].AsArray;
			for (int i = 0; i < myarray.Count; i++)
			{
				BattleMapGameEntity bmEntity= EntityManager.Instance.getEntityFromID( response["t"][i]["i"].AsInt) as BattleMapGameEntity ;
				if(equalID(response["t"][i], bmEntity.getID()) == false)
				{
					return;
				}
				ComparationUtils.compareAndLog("x", myarray[i]["x"].AsInt, bmEntity.cell.x, Comparation.equal);
				ComparationUtils.compareAndLog("y", myarray[i]["y"].AsInt, bmEntity.cell.y, Comparation.equal);
			}
		}
		/// <summary>
		/// Mirrors UpgradeBuilding with the trap node "t": id gate, then bar time while upgrading,
		/// then the planner time if one exists.
		/// </summary>
		void UpgradeTrap(JSONNode response){
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			if(equalID(response["t"], bmEntity.getID()) == false)
			{
				return;
			}

			if(bmEntity.getController().isUpgrading())
			{
				equalCompleteTime(response["t"] , bmEntity.getController().getBarHelper().getCompletedTimeSec());
			}

			TimePlanner tpEntity = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(bmEntity.getID());
			if(tpEntity != null)
			{
				equalCompleteTime(response, tpEntity.completeTimeSec);
			}
			
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
		}
		/// <summary>
		/// Same four-case level-0 logic as CancelConstruction, read from the trap node "t"; its log
		/// messages reuse the CancelConstruction prefix.
		/// </summary>
		void CancelTrap(JSONNode response)
		{
			equalResources (response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			int level = response["t"]["l"].AsInt;
			bool buildingTryingToBeDeleted = level == 0;
			
			if (buildingTryingToBeDeleted && bmEntity != null)
			{
				Debug.LogError("CancelConstruction::Building should be deleted: " + bmEntity.getID());
				return;
				
			}
			else if (buildingTryingToBeDeleted == false && bmEntity == null)
			{
				Debug.LogError("CancelConstruction::Building should be upgrating not deleted!: " );
				return;
			}
			else if (buildingTryingToBeDeleted && bmEntity == null)
			{
				return;
			}
			
			if(equalID(response["t"], bmEntity.getID()) == false)
			{
				return;
			}
			
			equalTID(response["t"], bmEntity.getCommonModel().getTID());
			equalLevel(response["t"], bmEntity.getCommonModel().getLevel());


		}
		/// <summary>
		/// The fields are read from the reply root. After an instant finish, the progress bar must
		/// be gone and the server complete time must be 0.
		/// </summary>
		void FinishNowTrap(JSONNode response)
		{
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			if(equalID(response, bmEntity.getID()) == false)
				return;
			equalResources (response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			if(bmEntity.getController().getBarHelper() != null)
			{
				Debug.LogError("FinishNowBuilding::BarHelper should be null");
				return;
			}
			
			equalTID(response, bmEntity.getCommonModel().getTID());
			equalLevel(response, bmEntity.getCommonModel().getLevel());
			equalCompleteTime (response, 0);
		}
		/// <summary>
		/// After cancelling a clear, the obstacle's "e" id must match and no progress bar may
		/// remain.
		/// </summary>
		void CancelClearing(JSONNode response){
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			
			if(equalID(response["e"], bmEntity.getID()) == false)
				return;
			
			if(bmEntity.getController().getBarHelper() != null)
			{
				UnityEngine.Debug.LogError("CancelClearing::BarHelper should be null: " + bmEntity.getID());
				return;
			}

		}
		/// <summary>
		/// obj must be a BuildingResource. While it is being built or upgraded a collect is logged
		/// as an error. Otherwise the stored volume must equal the server's "b.v".
		/// </summary>
		void CollectResources(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BuildingResource bmEntity = (BuildingResource)this.obj;
			
			if(equalID(response, bmEntity.getID()) == false)
				return;
			
			if(bmEntity.getController().isCreating() || bmEntity.getController().isUpgrading())
			{
				UnityEngine.Debug.LogError("CollectResources::Building should not be creating or upgrating: " + bmEntity.getID());
				return;
			}
			else
			{
				equalVolume(response["b"], bmEntity.getMainStorage().get());
			}
		}
		/// <summary>
		/// Unlike CancelClearing, a started clear must still have its progress bar, and its finish
		/// time is compared with "e.ct".
		/// </summary>
		void ClearObstacle(JSONNode response){
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			
			if(equalID(response, bmEntity.getID()) == false)
				return;
			
			if(bmEntity.getController().getBarHelper() == null)
			{
				UnityEngine.Debug.LogError("CancelClearing::BarHelper should not be null: " + bmEntity.getID());
				return;
			}
			equalCompleteTime(response["e"], bmEntity.getController().getBarHelper().getCompletedTimeSec());
		}
		void TrainUnit(JSONNode response){
			// When the reply arrives after the persistent data singleton is gone, every check is
			// skipped instead of failing on a null reference.
			if(Singleton<DataPersistent>.Instance != null) { //Sometimes the response can be late ->  when start playing the async response with train unit comes late resulting in an null object ref in the equalResources
				equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
				
				BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
				
				if(equalID(response, bmEntity.getID()) == false)
					return;
				
				equalArmyQueue(response, bmEntity);
			}
		}
		void CancelUnitProduction(JSONNode response){
			// Any exception thrown while these checks run is caught and discarded, so nothing
			// escapes from this handler.
			try{
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			if(equalID(response, bmEntity.getID()) == false)
				return;
			
			equalArmyQueue(response, bmEntity);

			}
			catch
			{
			}
		}
		/// <summary>
		/// obj must be the ResearchLab. Passing false makes equalResearchQueue use the lab's
		/// running timer, not the paused-upgrade formula.
		/// </summary>
		void UpgradeUnit(JSONNode response){
			
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			ResearchLab bmEntity = (ResearchLab)this.obj;
			if(equalID(response, bmEntity.getID()) == false)
				return;
			
			equalResearchQueue(response, bmEntity, false);
			
		}

		void BuyResources(JSONNode response){
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
		}
		void UnlockBuilding(JSONNode response){
			Debug.LogWarning(string.Format ("CMDCheck: cmd function not implemented for command '{0}'", cmd));
			
		}
		void FreeWorker(JSONNode response){
			Debug.LogWarning(string.Format ("CMDCheck: cmd function not implemented for command '{0}'", cmd));
			
		}
		void BoostBuilding(JSONNode response){
			Debug.LogWarning(string.Format ("CMDCheck: cmd function not implemented for command '{0}'", cmd));			
		}
		void CollectCaravan(JSONNode response){
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
		}
		/// <summary>
		/// Mana training is checked through the resource production queue ("rq"), not the army
		/// queue.
		/// </summary>
		void TrainMana (JSONNode response){
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;

			if(equalID(response, bmEntity.getID()) == false)
				return;

			equalResourceQueue(response, bmEntity);
			

		}
		void CancelManaProduction(JSONNode response){
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			
			if(equalID(response, bmEntity.getID()) == false)
				return;
			
			equalResourceQueue(response, bmEntity);
		
		}
		void FinishNowTrainUnit(JSONNode response){
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			equalAttackUnits(response, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys());
			
		}
		void FinishNowTrainMana(JSONNode response){
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
		}
		/// <summary>
		/// Obstacles created by a spell arrive with a null obj, and only that case reaches the
		/// resource check. With an entity present the handler returns at once.
		/// </summary>
		void FinishNowClearing(JSONNode response){

			if(this.obj != null) //Spell obstacle doesnt have bmEntity
				return;
			
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());

		}
		void FinishNowBuilding(JSONNode response)
		{
			BattleMapGameEntity bmEntity = (BattleMapGameEntity)this.obj;
			if(equalID(response, bmEntity.getID()) == false)
				return;

			equalResources (response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			if(bmEntity.getController().getBarHelper() != null)
			{
				Debug.LogError("FinishNowBuilding::BarHelper should be null");
				return;
			}
			
			equalTID(response, bmEntity.getCommonModel().getTID());
			equalLevel(response, bmEntity.getCommonModel().getLevel());
			// A finished building must report a complete time of exactly 0 on the server.
			equalCompleteTime (response, 0);

		}
		void UpgradeSpell(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			ResearchLab bmEntity = (ResearchLab)this.obj;
			if(equalID(response, bmEntity.getID()) == false)
				return;
			
			equalResearchQueue(response, bmEntity, false);
		}
		/// <summary>
		/// A lab that still researches after an instant finish is logged, but the resource and
		/// research level checks still run.
		/// </summary>
		void FinishNowUpgradeUnit(JSONNode response)
		{
			ResearchLab bmEntity = (ResearchLab)this.obj;
			if(equalID(response, bmEntity.getID()) == false)
				return;

			if(bmEntity.isResearchingOn())
			{
				Debug.LogError ("FinishNowUpgradeUnit::Research lab is still reasearching");
			}

			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			equalResearchInfo(response);
		}
		void FinishNowUpgradeSpell(JSONNode response)
		{
			ResearchLab bmEntity = (ResearchLab)this.obj;
			if(equalID(response, bmEntity.getID()) == false)
				return;
			
			if(bmEntity.isResearchingOn())
			{
				Debug.LogError ("FinishNowUpgradeUnit::Research lab is still reasearching");
			}
			
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
			
			equalResearchInfo(response);
		}
		void UpgradeMultipleBuildings(JSONNode response){
			
		}
		void GetPlayerGameState(JSONNode response){
		}
		void ChangeDefenseArmyTid(JSONNode response){
		}
		void KickOutSupportUnits(JSONNode response)
		{
			equalSupportUnits(response, (SupportSys)this.obj);
		}
		void RemoveUnit(JSONNode response)
		{
			equalAttackUnits(response, (AttackSys)this.obj);
		}
		/// <summary>
		/// Equip and unequip both end by comparing the full equipped list in "se" against obj,
		/// which must be the SpellEquipped.
		/// </summary>
		void EquipSpell(JSONNode response)
		{
			equalSpells(response, (SpellEquipped)this.obj);
		}
		void UnEquipSpell(JSONNode response)
		{
			equalSpells(response, (SpellEquipped)this.obj);
		}
		
		/// <summary>
		/// The player's shield complete time is floored and compared with the server's "sct".
		/// </summary>
		void BuyShield(JSONNode response)
		{
			equalShieldTime(response, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT());			
		}
		
		void RemoveShield(JSONNode response)
		{
			equalShieldTime(response, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT());
		}
		void AddResource(JSONNode response)
		{
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager());
		}
		void CollectHonor(JSONNode response)
		{
			Player player = Singleton<DataPersistent>.Instance.getMainPlayer();

			equalResources(response["r"], player.getResourceManager());
			Honor honor = player.getHonor();
			JSONNode honorServer = response["h"];
			// When "h" is missing, neither comparison runs and result is just false, so nothing is
			// logged. Otherwise both the honor points ("p") and the collectables ("c") are
			// compared.
			bool result = (honorServer != null)? ComparationUtils.compareAndLog("points",honorServer["p"].AsInt, honor.getPoints(), Comparation.equal):false;
			result &= (honorServer != null)? ComparationUtils.compareAndLog("honor collectables",honorServer["c"].AsInt, honor.getCollectables(), Comparation.equal):false;
		}
		void FinishNowMoveBaseColdDownTime(JSONNode response)
		{
			Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
			
			equalResources(response["r"], player.getResourceManager());

		}
		void BuyBuilder(JSONNode response)
		{
			Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
			
			equalResources(response["r"], player.getResourceManager());
		}
		void SetReplaysState(JSONNode response)
		{
			// obj must be the ReplaySys. Each server entry gives a replay id string ("i") and a
			// state ("s") cast to ReplayLog.State. A replay missing locally, or in another state,
			// is logged.
			ReplaySys replaySys = (ReplaySys)this.obj;
			JSONArray replayStatesArray = response["ry"].AsArray;
			for(int i=0; i < replayStatesArray.Count; i++) {
				JSONNode replayResponse = replayStatesArray[i];
				string replayId = replayResponse["i"].Value;
				ReplayLog.State state = (ReplayLog.State)(replayResponse["s"].AsInt);
				
				ReplayLog replayLog = null;
				if(replaySys.findReplay(replayId, out replayLog)) {
					if(replayLog.getState() != state) {
						Debug.LogError("ReplayId " + replayId + " doesnt match the state: " + state);
					}
				}
				else {
					Debug.LogError("ReplayId " + replayId + " not found in the game state");
				}
			}
		}
		/// <summary>
		/// The reply's first element holds the two sub-replies. Each is turned back into JSON text
		/// and handed to the matching CMDCheck from obj, in order. obj must be a CMDCheck array
		/// with at least two items; element 0 checks the first sub-reply.
		/// </summary>
		void CompoundCommand(JSONNode response)
		{
			string response1 = response[0][0].ToString();
			string response2 = response[0][1].ToString();

			CMDCheck[] cmds = (CMDCheck[])this.obj;
			
			cmds [0].callResponseMethod (response1);
			cmds [1].callResponseMethod (response2);
		}

        /// <summary>
        /// Nothing is compared here. The claim only triggers a push of the achievement data to the
        /// server.
        /// </summary>
        void ClaimDailyAchievement(JSONNode response)
        {
            //Force save data updated in the server
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().saveDataInServer();
        }
        /// <summary>
        /// Unlike the other handlers, this one overwrites local state with the server's energy
        /// values instead of comparing them. Note the argument order Init takes: current ("v"),
        /// booster max ("c"), recharge time ("ct"), max ("s").
        /// </summary>
        void DeductEnergy(JSONNode response)
        {
            JSONNode energyNode = response["e"];

            int maxEnergy = energyNode["s"].AsInt;
            int rechargingEnergyTime = energyNode["ct"].AsInt;
            int currentEnergy = energyNode["v"].AsInt;
            int maxEnergyForBooster = energyNode["c"].AsInt;

            Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem().Init(currentEnergy, maxEnergyForBooster, rechargingEnergyTime, maxEnergy);               
            
        }
	    
    }
}
