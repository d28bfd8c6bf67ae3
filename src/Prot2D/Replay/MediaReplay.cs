using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Prot2D.Replay
{		
	/*
	 *  All this mechanis is necesasry to allow the replay of a battle to skip some of them 
	 *  if for example, the replay expired, we don't wast time and bca up
	 */
	public class MediaReplay: Media
	{
		//****Debug
		public const int SEC_BEFORE_FIRST_SPAWN 	= 5;

		public static bool  	DEBUG_REPLAY_ON 	= false;
		public static bool	 	USE_DT_REPLAY_ON 	= false;
		public static StringBuilder sb				= new StringBuilder();	
		private ReplayMemoryStream		memStream;
		private List<BattleCMD> 		battleCMDs;
		private ReplayLog				replayLog;
		private int						cmdIndx;
		private IDictionary<TID, int>	atkItemToIndx;
		private BattleMap				battleMap;

		private int cmdIdx=0;

		public MediaReplay(ReplayLog replay) : base((byte) TFPS.FPS60_3) {
			battleCMDs = replay.loadBattleCMDSeq();;
			replayLog = replay;
			battleMap = SingletonMono<BattleMap>.Instance;
			//Todo tiene que ir sincronizado con el reloj global del juego
			SingletonMono<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle 		+= onEndBattle;
			SingletonMono<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnStartBattle 	+= onStartBattle;
		}

		private void initAtkItemsToIndx() {
			atkItemToIndx = new Dictionary<TID, int>();
			IList<AttackItem> itemz = battleMap.getAttackManager().getAttackItems().getItems();
			for (int i = 0; i < itemz.Count; i++) {
				atkItemToIndx.Add(itemz[i].getTID(), i);
			}
		}
			 
		protected override void step() {
			base.step();

			//All this mechanis is necesasry to allow the replay of a battle to skip some of them 
			//if for example, the replay expired, we don't wast time and bca up
			if( battleMap.getAttackManager().getBattleController().isBattleStarted() ){
				int curFrameIdx = battleMap.getAttackManager().getBattleController().getBattleFrame()-1;
				while (cmdIdx < battleCMDs.Count && curFrameIdx >= battleCMDs[cmdIdx].battleFrame)
				{
					BattleCMD cmd = battleCMDs[cmdIdx];
					if( cmd.cmdId == 1){
						if(!battleMap.getAttackManager().getAttackItems().spawnOne((TID)cmd.tid, cmd.lvl, cmd.cell, cmd.armyCampLevel) ){
							Debug.LogError("Couldnt find attack item to spawn on the replay");
						}
					}else if( cmd.cmdId == 2){
						if(!battleMap.getAttackManager().getAttackItems().abilityOne((TID)cmd.tid, cmd.lvl, cmd.cell, cmd.armyCampLevel) ){
							Debug.LogError("Couldnt find attack item to spawn on the replay");
						}
					}
					cmdIdx++;
				}
			}
			battleMap.fixedUpdate(dt);
		}
		
		private void onEndBattle () {
			SingletonMono<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle   -= onEndBattle;
			//Para q no de problemas el siempre recording delay
			Locator.getEffectSys().setSpeed(1);
			stop();
		}

		protected override void onSpeedChanged(int speed) {
			Locator.getEffectSys().setSpeed((byte) speed);
		}

		private void onStartBattle() {
			//No borrar mas lo de abajo, pq el BattleMapScene se encarga de destruir el AttackController
			SingletonMono<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnStartBattle   -= onStartBattle;
		}

		public void playAgain() {
			if( SingletonMono<GlobalTimePlanner>.Instance.isComplete(replayLog.getExpireTime())){
				SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_REPLAY_EXPIRED, Color.red);
			}else{
				Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(replayLog.getReplayID());
			}
		}

		public ReplayLog getReplayLog() {
			return replayLog;
		}
	}
}
