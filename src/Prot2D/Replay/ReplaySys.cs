/*
 * Keeps the main player's list of replay logs and drives playing one. downloadAndPlayReplay loads
 * a BattleMapScene in replay mode and subscribes once to its loaded event, which then starts the
 * current media. Before that, aboutToPlayReplay caches the long replay, swaps it into the list in
 * place of the short entry while keeping its state, installs a MediaReplay and raises
 * OnAboutToPlayAReplay. The remaining methods filter logs by attack or defence side and by State,
 * push state changes to the server, and compute crowns and recency.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using Prot2D.Game;

namespace Prot2D.Replay {
	/**Del Main Player*/
	public class ReplaySys {
		public delegate void AboutToPlayAReplay(ReplayLog replayLog);
		public delegate void ReplaysWereLoaded();

		public event AboutToPlayAReplay 	OnAboutToPlayAReplay;
		public event ReplaysWereLoaded		OnReplaysWereLoaded;

		/// <summary>
		/// Kept in load order; every lookup by id is a linear scan that returns the first match.
		/// </summary>
		private IList<ReplayLog>	replays;
		//En este campo siempre guardo el ultimo replay q me bajo, asi si repito el replay de nuevo la vez siguiente
		//no me pide internet q lo descargue de nuevo queda empotrado por si acaso(para cuando vuelva a mirar el mapa global)
		//cuando me de este replay.
		private ReplayLog			replayCached;
		/// <summary>
		/// Set to true by downloadAndReplay and changed afterwards only through setReplayOn.
		/// </summary>
		private	bool				replayOn;
		private Player				p;

		public ReplaySys(Player p) {
			this.p			= p;
			replayCached 	= null;
			replays 		= new List<ReplayLog>();
		}

		public ReplaySys(JSONNode node, Player p): this(p) {

			JSONArray replaysN = node.AsArray;

			for (int i = 0; i < replaysN.Count; i++) {
				JSONNode 	rn = replaysN[i];
				// Every log built here shares the same player, which decides its attack or defence
				// side.
				ReplayLog 	replayLog = new ReplayLog(rn, p);
				addReplayLog(replayLog);
			}

			if( OnReplaysWereLoaded != null ){
				OnReplaysWereLoaded();
			}
		}

		public IList<ReplayLog> getReplays() {
			return replays;
		}

		public bool downloadAndPlayReplay(string replayID) {
			ReplayLog replayLog = null;
			bool foundit        = this.findReplay(replayID, out replayLog);
			// The assignment inside the condition falls back to the cached replay when the id is
			// not in the list. The expiry check runs only when one of the two is known. An expired
			// one returns false without loading, and an unknown id loads anyway.
			if ( foundit || ((replayLog = replayCached) != null && replayCached.getReplayID() == replayID)) {
				if (!SingletonMono<GlobalTimePlanner>.Instance.isComplete(replayLog.getExpireTime())) {
					downloadAndReplay(replayID);
				} else {
					//This shouldn't happen, because it was expired, good luck
					Debug.Log("Never should enter here, check previously if the replay has expired first!");
					return false;
				}
			} else {
				downloadAndReplay(replayID);
			}
			return true;
		}

		private void downloadAndReplay(string replayID) {
			this.replayOn = true;
			// onBattleMapSceneWasLoaded removes this handler itself, so each call starts playback
			// only once.
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
			GameScene gameScene = new BattleMapScene(replayID.ToString(), EScene.Replay);
			SingletonMono<SceneManager>.Instance.loadScene(gameScene);
		}

		public void aboutToPlayReplay(ReplayLog longReplay) {
			// Order matters: the replay is cached and swapped into the list, and the media is
			// installed before listeners of the event run.
			this.replayCached = longReplay;
			short2LongReplay(longReplay);
			Singleton<DataPersistent>.Instance.setMedia(new MediaReplay(longReplay));
			if (OnAboutToPlayAReplay != null) {
				OnAboutToPlayAReplay(longReplay);
			}
		}

		public void addReplayLog(ReplayLog replayLog) {
			replays.Add(replayLog);
		}

		/** First of all check if the shortLog is saved, because it may be a longlog*/
		public List<IShortReplayLog> getAttackReplaysLog() {
			return getReplaysLog(true);
		}

		public List<IShortReplayLog> getDefenderReplaysLog() {
			return getReplaysLog(false);
		}

		public void setAllReplaysState(ReplayLog.State fromState, ReplayLog.State toState) {
			// Collects the ids whose state changed so a single server command covers them all.
			IList<string> replayIDs = new List<string>(replays.Count);
			for (int i = 0; i < replays.Count; i++) {
				if( replays[i].getState() == fromState) {
					replays[i].setState(toState);
					replayIDs.Add(replays[i].getReplayID());
				}
			}

			// No command is sent when no replay was in fromState.
			if( replayIDs.Count > 0){
				string[] cmdArgs = new string[replayIDs.Count+1];
				// The arguments are the new state first, then the ids; e.g. Seen with two ids
				// gives ["1", id1, id2].
				cmdArgs[0] = ((int) toState).ToString();
				for (int i = 0; i < replayIDs.Count; i++) {
					cmdArgs[i+1] = replayIDs[i];
				}

				Client.sendCmd(CMD.SetReplaysState, this, cmdArgs);
			}
		}

		public int getCrownsLostInDefenderBattles() {
			int crownsLost   = 0;
			int atkCrownDiff = 0;
			IList<IShortReplayLog> logs = getDefenderReplaysLog();
			for (int i = 0; i < logs.Count; i++) {
				// Only defence logs still in Alert state count.
				if( logs[i].getState() == ReplayLog.State.Alert){
					int defCrownDiff = 0;
					logs[i].getCrownsBattleDiff(out atkCrownDiff, out defCrownDiff);
					crownsLost -= defCrownDiff;
				}
			}
			// The two negations cancel, so the result is the sum of the defender diffs; e.g. diffs
			// of -10 and -5 return -15.
			return -crownsLost;
		}

		public int getReplaysStateCount(ReplayLog.State state) {
			int count = 0;
			for (int i = 0; i < replays.Count; i++) {
				if( replays[i].getState() == state) {
					count++;
				}
			}
			return count;
		}

		public int getReplaysStateCount(ReplayLog.State state, bool attackReplay) {
			int count 		= 0;
			for (int i = 0; i < replays.Count; i++) {
				if( replays[i].getState() == state) {
					if( (replays[i].isAttackReplay() && attackReplay) || (!replays[i].isAttackReplay() && !attackReplay) ){
						count++;
					}
				}
			}
			return count;
		}

		private List<IShortReplayLog> getReplaysLog(bool attackReplay){
			List<IShortReplayLog> replays = new List<IShortReplayLog>();
			for (int i = 0; i < this.replays.Count; i++) {
				// && binds tighter than ||, so this keeps logs whose side matches the flag.
				if( this.replays[i].isAttackReplay() && attackReplay || !this.replays[i].isAttackReplay() && !attackReplay) {
					replays.Add(this.replays[i]);
				}
			}

			return replays;
		}

		public bool findReplay(string replayID, out ReplayLog refReplayLog) {
			int indx    = getIndxReplay(replayID);
			if( indx != -1){
				refReplayLog = replays[indx];
			}else{
				refReplayLog = null;
			}
			return indx != -1;
		}

		public bool isReplayExpired(string replayID) {
			ReplayLog log = null;
			if( findReplay(replayID, out log)) {
				return log.isExpired();
			}

			// An unknown id is logged and reported as not expired.
			Debug.LogError("Should always find the replay");
			return false;
		}

		/**
		 * Return the index of the replay or -1 if not found
		 * */
		private int getIndxReplay(string replayID) {
			for (int i = 0; i < replays.Count; i++) {
				if( replays[i].getReplayID().Equals(replayID)){
					return i;
				}
			}

			return -1;
		}

		private void short2LongReplay(ReplayLog longReplay) {
			string  replayID 	= longReplay.getReplayID();
			int 	indx	 	= getIndxReplay(replayID);
			// Only an id already in the list is replaced; otherwise the list stays unchanged,
			// though aboutToPlayReplay has still cached the replay.
			if( indx != -1){
				//Si no fuera porque vuelvo a mirar un replay de los que bate el MainPlayer entonces habria q setear el estado
				longReplay.setLongLog(true);
				ReplayLog.State state = replays[indx].getState();
				replays[indx] 	= longReplay;
				// The old entry's state is written into the new node's "s", so seen or alert
				// status survives the swap.
				replays[indx].setState(state);
			}
		}

		public MediaReplay getMediaReplay() {
			// An explicit cast, so it throws if the current media is a MediaRecorder or another
			// type.
			return (MediaReplay) Singleton<DataPersistent>.Instance.getMedia();
		}

		public MediaRecorder getMediaRecorder() {
			return (MediaRecorder) Singleton<DataPersistent>.Instance.getMedia();
		}

		public bool isReplayOn() {
			return replayOn;
		}

		public void setReplayOn(bool on) {
			replayOn = on;
		}

		private void onBattleMapSceneWasLoaded(GameScene gameScene) {
			// Unsubscribes first so a later battle map load does not restart playback.
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;;
			Singleton<DataPersistent>.Instance.getMedia().play();
		}

		public ReplayLog getReplayCached() {
			return replayCached;
		}
		
		/// <summary>
		/// Picks the largest "st"; ties keep the earlier entry, and an empty list or all-zero start
		/// times return null.
		/// </summary>
		public ReplayLog getMostRecentlyReplay() {
			double 		startTime = 0;
			ReplayLog 	replay    = null;
			for (int i = 0; i < replays.Count; i++) {
				double curSTime = replays[i].getBattleStartTime();
				if( curSTime > startTime){
					startTime = curSTime;
					replay    = replays[i];
				}
			}
			return replay;
		}

		/** Elements used in the last battles */
		public List<ICommonModel> getElementsUsedInLastBattles(int lastBattlesCount){
			int  					replaysLeft  	= replays.Count;
			//Aprox capacity
			List<ICommonModel>  	elemz			= new List<ICommonModel>(10);
			while (replaysLeft-- > 0) {
				ReplayLog			replay			= replays[replaysLeft];
				if( !replay.isAttackReplay() ){
					continue;
				}
				if( lastBattlesCount-- <= 0 ){
					break;
				}
				AttackItems 		atkItems		= replay.getAttackItems();
				List<AttackItem>	items 			= atkItems.getItems();
			}
			return elemz;
		}

		public void dispose() {
			// Only OnReplaysWereLoaded is cleared; OnAboutToPlayAReplay subscribers remain.
			OnReplaysWereLoaded = null;
		}

		public Player getMainPlayer() {
			return p;
		}
    }
}
