using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace Prot2D.Replay
{
	public class MediaRecorder: Media
	{
		private Queue<BattleCMD>	 cmdQueue;
		private ReplayLog			 replayLog;
		private double 				 startTS;
		private double 				 endTS;
		private int 				 prevSpawnCount;
		private BattleMap 			 battlemap;
		private BattleController 	 battleCtrl;

		public MediaRecorder():base((byte) TFPS.FPS60_3)
		{
			if( MediaReplay.USE_DT_REPLAY_ON ){//just for performance analisys(don't delete)
				new ReplayMemoryStream();
				cmdQueue	= new Queue<BattleCMD>(10);
			}else{//tactic
				cmdQueue	= new Queue<BattleCMD>(10);		
			}

			replayLog  = null;

			battlemap = SingletonMono<BattleMap>.Instance;
			battleCtrl = battlemap.getAttackManager().getBattleController();
			battleCtrl.OnEndBattle 		+= onEndBattle;
			battleCtrl.OnStartBattle	+= onStartBattle;
			
			play();
		}

		private void onStartBattle() {
			startTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
			Locator.getEffectSys().setSpeed(1);//Lo usa solo para el recording delay
		}

		protected override void step(){
			base.step();
			battlemap.fixedUpdate(dt);
		}

		protected override void onSpeedChanged(int speed) {
			Locator.getEffectSys().setSpeed((byte) speed);
		}

		public void enqueueCMD(BattleCMD cmd){
			cmdQueue.Enqueue(cmd);
		}

		private void onEndBattle () {
			completeReplay();
		}

		public void createReplayLog(JSONNode replayN, Player p) {
			replayLog = new ReplayLog(replayN, p);
		}

		private void completeReplay() {
			BattleInfo 	binfo = battleCtrl.getBattleInfo();
			int gold 			= binfo.getReward(EResource.GOLD, BattleInfo.ETypeReward.cur);
			int food 			= binfo.getReward(EResource.FOOD, BattleInfo.ETypeReward.cur);
			int stones 			= binfo.getReward(EResource.STONES, BattleInfo.ETypeReward.cur);
			
			replayLog.saveBattleCmdsSeq(cmdQueue);
			
			if( startTS == 0 ){
				startTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
			}
			
			endTS = startTS + binfo.getBattleElapsedSec();
			
			//Primero guardo el reward
			replayLog.saveReward(gold, food, stones);
			//Storage de estrellas, porcentaje de score
			replayLog.savePercentageDestroyed(binfo.getCurPercentageDestroyed());
			replayLog.saveStars(binfo.getCurStars());
			
			//Endtime es starttime mas la duracion de la puja
			replayLog.getReplayData()["bi"]["ts"]["st"] = ((int)startTS).ToString();
			replayLog.getReplayData()["bi"]["ts"]["ct"] = ((int)startTS + Mathf.CeilToInt(binfo.getBattleElapsedSec())).ToString();	//whole seconds that cover the battle
		}
		
		public override void dispose(){
			base.dispose();//inmediatelly
			if(SingletonMono<BattleMap>.Instance.getAttackManager() != null){
                SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle    -= onEndBattle;
				SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle  -= onStartBattle;
			}
		}

		public JSONNode getLongReplay() {
			return replayLog.getReplayData();
		}

		public JSONNode getShortReplay() {
			 JSONNode longNode = replayLog.getReplayData();
			 JSONNode shrtNode = new JSONClass();

			 shrtNode["i"] = longNode["i"].Value;

			 //Para identificar que el replay es corto y por tanto no se puede reproducir
			 shrtNode["s"] = (2).ToString();
			 shrtNode["ex"] = longNode["ex"].Value;
			 shrtNode["ai"]["pi"] = longNode["ai"]["pi"];
			 shrtNode["dgs"]["pi"] = longNode["dgs"]["pi"];
			 if( longNode["ai"]["clan"] != null){
				 shrtNode["ai"]["clan"] = longNode["ai"]["clan"];
			 }
			 if( longNode["dgs"]["clan"] != null){
				 shrtNode["dgs"]["clan"] = longNode["dgs"]["clan"];
			 }
			 //La unica pista de porque mantener estos 4 campos en el replay corto se debe a lo siguiente: Player report
			 shrtNode["bi"] = JSONNode.Parse(longNode["bi"].ToString());

			 return shrtNode;
		}

	}
}
