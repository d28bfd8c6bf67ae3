/*
 * Wraps one replay's JSON node and reads or writes its fields through short keys: "i" holds the
 * id, "ex" the expire time and "s" the state. Under "ai" and "dgs" are the attacker and defender
 * records, each with player info in "pi". Under "bi" are the battle info, rewards, stars,
 * percentage, timestamps and the command sequence "sq". MediaRecorder fills the "bi" fields
 * through the save methods and then writes timestamps straight into the node from getReplayData.
 * MediaReplay reads the commands back with loadBattleCMDSeq. The main player passed in decides
 * whether the log counts as an attack or a defence replay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace Prot2D.Replay {

	public class ReplayLog : IShortReplayLog{
		/// <summary>
		/// Stored in "s" as the int written as a string; MediaRecorder's short replay writes 2,
		/// which is Alert here.
		/// </summary>
		public enum State {
			NotSeen = 0,
			Seen = 1,
			Alert = 2
		}
		/// <summary>
		/// Live node: every setter mutates it in place, and getReplayData returns this same
		/// reference.
		/// </summary>
		private JSONNode	   	replayData;
		/// <summary>
		/// Cache filled on the first getAttackItems call.
		/// </summary>
		private AttackItems  	atkItems;
		/// <summary>
		/// Set to true by ReplaySys.short2LongReplay when a downloaded full replay replaces the
		/// short entry.
		/// </summary>
		private bool			isLongLog;
		private Player 			p;

		public ReplayLog(JSONNode replayData, Player p) {
			this.p 			= p;
			this.replayData = replayData;
			this.atkItems   = null;			
			this.isLongLog	= false;
		}
		
		//-------------------------------- SHORT ONE
		public string getReplayID() {
			return replayData["i"].Value;
		}

		public double getExpireTime() {
			return replayData["ex"].AsDouble;
		}

		public bool isExpired() {
			return SingletonMono<GlobalTimePlanner>.Instance.isComplete(replayData["ex"].AsDouble );
		}

		public State getState() {
			// A plain int cast, so a number outside the enum gives an unnamed State value rather
			// than an error.
			return (State) replayData["s"].AsInt;
		}

		public void setState(State s) {
			replayData["s"] = ((int) s).ToString();
		}

		public string getDefenderID() {
			return replayData["dgs"]["pi"]["pid"].Value;
		}

		public string getDefenderName() {
			return replayData["dgs"]["pi"]["pn"].Value;
		}

		public string getDefenderClanName() {
			return replayData["dgs"]["pi"]["cn"].Value;
		}

		public int getDefenderXP() {
			return replayData["dgs"]["pi"]["xp"].AsInt;
		}

		public int getDefenderLevel() {
			return replayData["dgs"]["pi"]["l"].AsInt;
		}

		public int getDefenderHonor() {
			return replayData["dgs"]["pi"]["h"].AsInt;
		}

		public int getDefenderCell() {
			return replayData["dgs"]["pi"]["m"].AsInt;
		}

		public Point getDefenderMapCell() {
			return new Point(replayData["dgs"]["pi"]["m"]["x"].AsInt, replayData["dgs"]["pi"]["m"]["y"].AsInt);
		}

		public int getDefenderType() {
			return replayData["dgs"]["pi"]["t"].AsInt;
		}

		public string getAttackerID() {
			return replayData["ai"]["pi"]["pid"].Value;
		}

		public string getAttackerName() {
			return replayData["ai"]["pi"]["pn"].Value;
		}

		public int getAttackerLevel() {
			return replayData["ai"]["pi"]["l"].AsInt;
		}

		public int getAttackerType() {
			return replayData["ai"]["pi"]["t"].AsInt;
		}

		public int getAttackerXP() {
			return replayData["ai"]["pi"]["xp"].AsInt; 
		}

		public int getAttackerMana() {
			return replayData["ai"]["pi"]["ma"].AsInt;
		}

		public int getAttackerHonor() {
			return replayData["ai"]["pi"]["h"].AsInt;
		}

		public Point getAttackerMapCell() {
			return new Point(replayData["ai"]["pi"]["m"]["x"].AsInt, replayData["ai"]["pi"]["m"]["y"].AsInt);
		}

		public short getDefenderCrowns() {
			return replayData["dgs"]["pi"]["cr"].AsShort;
		}
		
		public TID getDefenderLeague() {
			return (TID) replayData["dgs"]["pi"]["league"].AsInt;
		}
		
		public int getDefenderLeagueLevel() {
			return replayData["dgs"]["pi"]["leaguelevel"].AsInt;
		}
		
		public short getAttackerCrowns() {
			return replayData["ai"]["pi"]["cr"].AsShort;
		}
		
		public int getAtkTownHallLevel() {
			return replayData["ai"]["pi"]["tl"].AsInt;
		}

		public int getDefTownHallLevel() {
			return replayData["dgs"]["pi"]["tl"].AsInt;
		}
		
		public TID getAttackerLeague() {
			return (TID) replayData["ai"]["pi"]["league"].AsInt;
		}
		
		public int getAttackerLeagueLevel() {
			return replayData["ai"]["pi"]["leaguelevel"].AsInt;
		}
		public int getAttackerPoints() {
			return replayData["ai"]["pi"]["mp"].AsInt;
		}
		public int getDefenderPoints() {
			return replayData["dgs"]["pi"]["dp"].AsInt;
		}

		/**
		  * attack replay: the Main Player was the attacker
		  * defence replay: the Main Player was the defender
		  */
		public bool isAttackReplay() {
			// An attack replay is one whose attacker id matches the main player's id.
			return getAttackerID().Equals(p.getPlayerInfo().getPlayerID());
		}
		
		/**
		  * Show a VICTORY or DEFEAT on the battle replay
		  * */
		public bool isVictory() {
			// Stars above zero mean the attacker won; for a defence replay the result is inverted,
			// so a defence replay with 0 stars reports true.
			bool victory = getStars() > 0;
			if( isAttackReplay()){
				return victory;
			}
			return !victory;
		}
		
		public double getBattleCompleteTime() {
			// MediaRecorder writes "ct" as start plus the elapsed seconds rounded up, e.g. start
			// 1000 and 90.2 s give 1091.
			return replayData["bi"]["ts"]["ct"].AsDouble;
		}

		public double getBattleStartTime() {
			return replayData["bi"]["ts"]["st"].AsDouble;
		}
		
		public double getBattleTimeAgo() {
			return SingletonMono<GlobalTimePlanner>.Instance.nowSec() - getBattleCompleteTime();
		}

		public int getGold() {
			return replayData["bi"]["r"]["g"].AsInt;
		}

		public int getFood() {
			return replayData["bi"]["r"]["f"].AsInt;
		}
		
		public int getStones() {
			return replayData["bi"]["r"]["s"].AsInt;
		}

		public float getBattlePercentage() {
			return replayData["bi"]["d"].AsFloat;
		}
		
		public int getStars() {
			int stars = 0;
			// When "s" is absent the stars are derived from the stored destroyed percentage
			// instead.
			if( replayData["bi"]["s"] != null ){//Podria no estar este campo si es diferente a 1
				stars =  replayData["bi"]["s"].AsInt;
			}else{
				stars = BattleUtils.pertentageDestroyedToStars(getBattlePercentage());
			}

			return stars;
		}

		public ClanInfo getAtkClanInfo() {
			return ClanSys.getGameStateClanInfo(replayData["ai"]["clan"]);
		}

		public ClanInfo getDefClanInfo() {
			return ClanSys.getGameStateClanInfo(replayData["dgs"]["clan"]);
		}

		public void getCrownsAfterBattle(out int newAtkCrowns, out int newDefCrowns){
			int 	stars 		= getStars();
			int 	atkThLevel	= getAtkTownHallLevel();
			int 	defThLevel 	= getDefTownHallLevel();
			int 	atkCrowns	= BaseModel<TownHallLevelModel>.FindByName(atkThLevel+"", 1).BattleCrowns;
			// A defender town hall level of -1 skips the model lookup and uses 0 battle crowns.
			int 	defCrowns	= defThLevel == -1 ? 0 : BaseModel<TownHallLevelModel>.FindByName(defThLevel+"", 1).BattleCrowns;
			BattleUtils.CrownsResult cr	= BattleUtils.calculateCrowns(getAttackerCrowns(), atkCrowns, getDefenderCrowns(), defCrowns, ((TID)getDefenderType()).isPVP());

			// The result arrays are indexed by star count, so stars must be a valid index into
			// them.
			newAtkCrowns	= cr.atkCronwsAfterBattle[stars];
			newDefCrowns	= cr.defCronwsAfterBattle[stars];
		}

		public void getCrownsBattleDiff (out int atkCrownsDiff, out int defCrownsDiff) {
			int newAtkCrowns = 0;
			int newDefCrowns = 0;
			int oldDefCrowns = getDefenderCrowns();
			int oldAtkCrowns = getAttackerCrowns();
			getCrownsAfterBattle(out newAtkCrowns, out newDefCrowns);
			atkCrownsDiff = newAtkCrowns - oldAtkCrowns;
			defCrownsDiff = newDefCrowns - oldDefCrowns;
		}

		public AttackItems getAttackItems() {
			// Built once; later calls return the same instance without rereading the command
			// sequence.
			if( atkItems == null ){
				atkItems	= new AttackItems();
				atkItems.add(atkItemsFromCMDSeq());
			}
			return atkItems;
		}

		private List<AttackItem> atkItemsFromCMDSeq(){
			List<BattleCMD> cmdSeq = loadBattleCMDSeq();
			// Capacity is the command count, an upper bound, because ability commands (cmdId 2)
			// are skipped.
			List<AttackItem> atkItemz = new List<AttackItem>(cmdSeq.Count);
			for(int i=0; i<cmdSeq.Count; i++) {
				BattleCMD cmd 	= cmdSeq[i];
				if( cmd.cmdId == 2){
					continue;
				}
				AttackItem item;
				// Units get a UnitItem sized by the army camp model at the recorded camp level;
				// any other TID becomes a SpellItem.
				if( ((TID) cmd.tid).isUnit() ) {
					BuildingModel armyCampbm= BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_ARMY_CAMP, cmd.armyCampLevel);
					item 					= new UnitItem(armyCampbm.Level, armyCampbm.HousingSpace);
					item.setItem(BaseModel<UnitModel>.getByTID((TID)cmd.tid, cmd.lvl), false);
				}else{
					item 					= new SpellItem(i);
					item.setItem(BaseModel<SpellModel>.getByTID((TID)cmd.tid, cmd.lvl), false);
				}
				// The id is the command's position in the full sequence, skipped abilities
				// included, so a sequence of spawn, ability, spawn gives ids 0 and 2.
				item.setArmyCampId(i);
				atkItemz.Add(item);
			}
			return atkItemz;
		}

		public int getHousingDeployed() {
			int housingDeployed 				= 0;
			return housingDeployed;
		}

		
		/// <summary>
		/// Drains the queue, so it is empty afterwards, and replaces any previous "sq" array.
		/// </summary>
		public void saveBattleCmdsSeq(Queue<BattleCMD> battleCmds) {
			JSONNode seq 	= new JSONArray() ;
			while( battleCmds.Count > 0 ){
				BattleCMD cmd = battleCmds.Dequeue();
				string		cmdId		= cmd.cmdId.ToString();
				string		tid			= cmd.tid.ToString();
				string		lvl			= cmd.lvl.ToString();
				string		cellX		= cmd.cell.x.ToString();
				string		cellY		= cmd.cell.y.ToString();
				string		campLvl		= cmd.armyCampLevel.ToString();
				string		frame		= cmd.battleFrame.ToString();

				// Each command is flattened to seven strings in this fixed order, and
				// loadBattleCMDSeq reads them back by the same positions. For example, a spawn of
				// tid 5 at level 2 at cell (3,4), camp 1, frame 120, becomes
				// "1","5","2","3","4","1","120".
				seq.Add(cmdId);
				seq.Add(tid);
				seq.Add(lvl);
				seq.Add(cellX);
				seq.Add(cellY);
				seq.Add(campLvl);
				seq.Add(frame);
			}

			replayData["bi"]["sq"] 			= seq;			
		}

		public List<BattleCMD> loadBattleCMDSeq() {
			JSONArray 		  	q 				= replayData["bi"]["sq"].AsArray;
			List<BattleCMD>	 	seq 			= new List<BattleCMD>( q.Count / 6 );
			int 				i				= 0;
			int					count			= q.Count;
			// Each pass consumes seven consecutive entries, relying on the array length being a
			// multiple of seven.
			while(i < count) {
				BattleCMD			cmd				= new BattleCMD();
				cmd.cmdId							= q[i++].AsInt;
				cmd.tid								= q[i++].AsInt;
				cmd.lvl								= q[i++].AsInt;
				int 				cellX			= q[i++].AsInt;
				int					cellY			= q[i++].AsInt;
				cmd.cell							= new Point(cellX, cellY);
				cmd.armyCampLevel					= q[i++].AsInt;
				cmd.battleFrame						= q[i++].AsInt;
				seq.Add(cmd);
			}
			return seq;
		}
		
		public void saveReward(int gold, int food, int stones) {
			replayData["bi"]["r"]["g"] 			= gold.ToString();
			replayData["bi"]["r"]["f"] 			= food.ToString();
			replayData["bi"]["r"]["s"] 			= stones.ToString();
		}
		
		public void savePercentageDestroyed(float percentage) {
			// Truncates to two decimals rather than rounding: 45.678 becomes 4567 after
			// truncation, then 45.67, stored as "45.67".
			double roundPercentage 				= System.Math.Truncate(percentage * 100)/100.0f;
			string strPercent					= roundPercentage.ToString("0.00");
			replayData["bi"]["d"] 				= strPercent;
		}
		
		public void saveStars(int stars) {
			replayData["bi"]["s"] 				= stars.ToString();
		}

		public JSONNode getReplayData() {
			return replayData;
		}

		public void setLongLog(bool loong){
			this.isLongLog = loong;
		}

		public bool isLongReplay(){
			return isLongLog;
		}
		public byte getBountyLevel() {
			return replayData["bi"]["bl"].AsByte;
		}

		//This is the node type of the original defender
		public TID getDefenderNodeTID() {
			return (TID) replayData["dgs"]["pi"]["t"].AsInt;
		}

		//This is the node type of the original attacker
		public TID getAttackerNodeTID() {
			return (TID) replayData["ai"]["t"].AsInt;
		}

    }
}
