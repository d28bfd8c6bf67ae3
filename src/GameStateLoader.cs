/*
 * Sets up a battle map from a server game-state JSON node according to the current scene mode, and
 * in attack mode also builds the replay record for the battle. GameStateLoader owns one
 * BattleMapLoader shared by the main-player and enemy-player loaders. It chooses which of them
 * reads the state and installs the matching replay media on DataPersistent: default, recorder or
 * replay. BattleRecorder copies the attacker's profile and the defender state into a replay JSON
 * and passes it to the main player's media recorder.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON; 

public class GameStateLoader
{
    BattleMapLoader maploader;
	MainPlayerLoader mainPlayerLoader;
    EnemyPlayerLoader enemyPlayerLoader;
	BattleRecorder battleRecorder;
    DataPersistent dp;

	/// <summary>
	/// Both player loaders receive the same map loader instance, which getMapLoader also returns.
	/// </summary>
	public GameStateLoader(DataPersistent dataPersistent)
    {
        maploader = new BattleMapLoader();
		mainPlayerLoader = new MainPlayerLoader (maploader);
        enemyPlayerLoader = new EnemyPlayerLoader(maploader);
		battleRecorder = new BattleRecorder ();
        dp = dataPersistent;
    }

    /// <summary>
    /// At most one branch runs, checked in the order village, scout, attack, replay; if no flag is
    /// set, only the battle-map player update at the top happens.
    /// </summary>
    public void load(JSONNode gameState)
    {
        var scene = SingletonMono<SceneManager>.Instance;
        var isVillage = scene.isVillage();
        var isAttack = scene.isAttack();
        var isScout = scene.isScout();
        var isReplay = scene.isReplay();

        dp.updatePlayerOfTheBattleMap(isVillage);

        if (isVillage)
        {
            dp.setMedia(new Prot2D.Replay.DefaultMedia());
    		loadMetaGameState (gameState["meta"]);
            mainPlayerLoader.load(gameState);
        }
        else if (isScout)
        {
            dp.setMedia(new Prot2D.Replay.DefaultMedia());
            enemyPlayerLoader.load(gameState);
        }
		// 攻击
        else if(isAttack)
        {
            enemyPlayerLoader.load(gameState);
            dp.setMedia(new Prot2D.Replay.MediaRecorder());
            // The state passed here is the enemy state itself; prepareReplayLog trims only a copy
            // of it.
            battleRecorder.prepareReplayLog(gameState);
        }
		// 重播
        else if(isReplay)
        {
            var attacker = dp.getMainPlayer();
            var replayLog = new Prot2D.Replay.ReplayLog(gameState, attacker);
            attacker.getReplaySys().aboutToPlayReplay(replayLog);
            dp.setMedia(new Prot2D.Replay.MediaReplay(replayLog));
            // A replay node carries the defender's state under dgs, the key prepareReplayLog
            // writes, so only that sub-node is loaded as the enemy base.
            gameState = gameState["dgs"];
            enemyPlayerLoader.load(gameState);
        }     
    }

	private void loadMetaGameState(JSONNode metaGameState) {
		// Seeds the shared random generator with 0 on every village load; the server start time
		// from key s is applied only when this is not the first battle map loaded.
		Utils.initDeterministicRandom (0);
		if (!SingletonMono<SceneManager>.Instance.isLoadingTheFirstBattleMap ()) {
			double startTimeSec = metaGameState ["s"].AsDouble;
			SingletonMono<GlobalTimePlanner>.Instance.startWithServerTimeSec(startTimeSec);
		}
	}
		
    public BattleMapLoader getMapLoader()
    {
        return maploader;
    }
}

/* 纪录战斗 */
public class BattleRecorder {
	public BattleRecorder() {
	}



	/// <summary>
	/// Builds a replay JSON: i is a fresh ID, ex an expiry time in seconds, ai the attacker's
	/// profile and resources plus an optional clan, dgs a trimmed copy of the defender state, and
	/// bi placeholder battle info.
	/// </summary>
	public void prepareReplayLog(JSONNode playerState) {
		var attacker = Singleton<DataPersistent>.Instance.getMainPlayer ();
		var sys = Singleton<DataPersistent>.Instance.getMainPlayer ().getReplaySys ();

		/*************************************************/
		var replayJSON = new JSONClass ();
		replayJSON ["i"] = AdminID.getNextValidID ().ToString ();
		// Expiry is the current time plus the configured number of days in seconds, e.g. 2 days
		// gives now + 172800.
		replayJSON ["ex"] = (SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt () + BaseModel<GlobalsModel>.FindByName ("REPLAY_EXPIRES_DAYS", 1).NumberValue * 86400).ToString ();
		var aiJSON = replayJSON ["ai"] = new JSONClass ();
		var piJSONNode = aiJSON ["pi"] = attacker.getPlayerInfo ().asJSON ();

		piJSONNode ["ma"] = attacker.getResourceManager ().getCurrentValue (EResource.MANA).ToString ();
		piJSONNode ["g"] = attacker.getResourceManager ().getCurrentValue (EResource.GOLD).ToString ();
		piJSONNode ["f"] = attacker.getResourceManager ().getCurrentValue (EResource.FOOD).ToString ();
		piJSONNode ["s"] = attacker.getResourceManager ().getCurrentValue (EResource.STONES).ToString ();
		piJSONNode ["ge"] = attacker.getResourceManager ().getCurrentValue (EResource.GEMS).ToString ();
		piJSONNode ["ma"] = attacker.getResourceManager ().getCurrentValue (EResource.MANA).ToString ();
		piJSONNode ["xp"] = attacker.getResourceManager ().getCurrentValue (EResource.EXPERIENCE).ToString ();
		piJSONNode ["tl"] = Singleton<BuildingManager>.Instance.getMainBaseLevel().ToString();
		if (attacker.getClanSys ().hasClan ()) {
			aiJSON ["clan"] = attacker.getClanSys ().asJson ();
		}

		// Serialising and reparsing yields a separate copy, so the Remove calls below leave the
		// caller's game state untouched.
		var attackerPlayerState = JSONNode.Parse(playerState.ToString (), false).AsObject;
		attackerPlayerState.Remove ("pq");
		attackerPlayerState.Remove ("rq");
		attackerPlayerState.Remove ("au"); // 自动升级
		attackerPlayerState.Remove ("qst"); // 任务
		attackerPlayerState.Remove ("se"); // 服务器时间
		attackerPlayerState.Remove ("ii");
		attackerPlayerState.Remove ("ry");
		attackerPlayerState.Remove ("pves");
		attackerPlayerState.Remove ("c");
		replayJSON ["dgs"] = attackerPlayerState;

		/*************************************************/
		var battleInfo = JSONNode.Parse ("{}", false).AsObject;
		replayJSON ["bi"] = battleInfo;
		// In SimpleJSON, assigning through a missing key such as ts creates that nested object, so
		// ts and r become objects holding these placeholder values.
		battleInfo ["ts"] ["st"] = "-1";
		battleInfo ["ts"] ["ct"] = "-1";
		battleInfo ["r"] ["g"] = "0";
		battleInfo ["r"] ["f"] = "0";
		battleInfo ["d"] = "0";
		battleInfo ["s"] = "0";

		// 根据副本
		// 记录玩家城堡等级
		Building townHall = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildingByTID(TID.TID_BUILDING_TOWN_HALL);
		int cityLevel = -1;
		if (townHall == null) {
			cityLevel = -1;
		} else {
			cityLevel = townHall.buildingModel.Level;
		}
		// attackerPlayerState is the object already stored under dgs, so this town-hall level, or
		// -1 when there is no town hall, still reaches the replay.
		attackerPlayerState["pi"]["tl"] = cityLevel.ToString();
		int bountyLevel = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleMode().getBountyLevel();
		// Positive levels are taken from the Utils string table; zero or negative levels are
		// written as their own number.
		if (bountyLevel > 0) {
			battleInfo["bl"] =  Utils.stringsFrom0ToXXX[bountyLevel];
		} else {
			battleInfo["bl"] =  bountyLevel.ToString();
		}
		battleInfo ["ai"] = new JSONArray ();
		battleInfo ["sq"] = new JSONArray ();
		/*输出*/
		sys.getMediaRecorder().createReplayLog(replayJSON, attacker);
	}
}
