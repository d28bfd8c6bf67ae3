/*
 * Fetches the game state of the battle map that SceneManager is about to load and, once it is time,
 * builds the map from it through the GameStateLoader.
 *
 * The command follows the scene: a village, a scout or an attack asks GetPlayerGameState for that
 * player's game state, a replay asks GetReplay for the replay. The main player's village is asked for
 * by the player's own id ("" on the first load = the id of the credentials); a player with no game
 * state of his own (village or scout) starts from the main-player base ("main_player"), and so does the
 * player's own village once the tutorial is played; while the new player plays the tutorial, the own
 * village starts from the tutorial's village ("starting_tutorial"). The id "0" of a
 * scout or attack is the bandit camp chosen in the campaign (its npcs row's Name); the opponent that
 * FindOpponent found is attacked on the game state that came with it.
 *
 * Only the last request counts: a new request or cancel drops the answer of the one before.
 */
using System;
using EvtaDor.BanditCampaign;
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;

public class BattleMapRefresh
{
    public const string MAIN_PLAYER_BASE = "main_player";
    public const string STARTING_TUTORIAL_BASE = "starting_tutorial";
    public const string BANDIT_CAMP_ID = "0";

    public event Action<ClientAction> OnReqArrived;

    private int lastReqId;
    private int curReqId;
    private ClientAction curAction;
    private ClientAction arrivedAction;

    //---------------------------------------------------------------------------------------------

    // Sends the request of the scene's game state; returns its id
    public int request(GameScene scene)
    {
        dropCurrent();

        int reqId = ++lastReqId;
        curReqId = reqId;
        send(reqId, scene, getMapID(scene));
        return reqId;
    }

    public void cancel(int reqId)
    {
        if (reqId == curReqId)
        {
            dropCurrent();
        }
    }

    // Builds the battle map from the answer that arrived
    public void loadBattleMapSync()
    {
        ClientAction action = arrivedAction;
        arrivedAction = null;
        curReqId = 0;

        if (action == null)
        {
            Debug.LogError("BattleMapRefresh: no game state arrived to load");
            return;
        }

        JSONNode gameState = JSONNode.Parse(action.Response.Result);
        Singleton<DataPersistent>.Instance.getGameStateLoader().load(gameState);
    }

    public void dispose()
    {
        dropCurrent();
        OnReqArrived = null;
    }

    //---------------------------------------------------------------------------------------------

    private void send(int reqId, GameScene scene, string mapID)
    {
        CMD cmd = scene.isReplay() ? CMD.GetReplay : CMD.GetPlayerGameState;
        curAction = Client.sendCmd(cmd, new Action<ClientAction>((ClientAction action) => handleOnReqArrived(reqId, scene, mapID, action)), mapID);
    }

    private void handleOnReqArrived(int reqId, GameScene scene, string mapID, ClientAction action)
    {
        if (reqId != curReqId)
        {
            return;
        }

        if ((scene.isVillage() || scene.isScout()) && action.notFound() && mapID != MAIN_PLAYER_BASE && mapID != STARTING_TUTORIAL_BASE)
        {
            string baseID = scene.isVillage() && SingletonMono<GameInfo>.Instance.playingTutorial ? STARTING_TUTORIAL_BASE : MAIN_PLAYER_BASE;
            Debug.Log("BattleMapRefresh: no game state for player " + mapID + ", starting from the base " + baseID);
            send(reqId, scene, baseID);
            return;
        }

        if (scene.isAttack() && action.notFound())
        {
            useOpponentFound(mapID, action);
        }

        curAction = null;
        arrivedAction = action;

        if (OnReqArrived != null)
        {
            OnReqArrived(action);
        }
    }

    // The opponent that FindOpponent found came with its game state (GetAttackGameState): that is the attacked map.
    private void useOpponentFound(string mapID, ClientAction action)
    {
        FindOpponent findOpponent = Singleton<DataPersistent>.Instance.getMainPlayer().getFindOpponent();
        if (findOpponent == null || findOpponent.getLastOpponentGameState() == null || findOpponent.getLastOpponentID() != mapID)
        {
            return;
        }
        action.setResponseWWW(new Response()
        {
            Result = findOpponent.getLastOpponentGameState().ToString(),
            Metadata = new HttpMetadata() { StatusCode = System.Net.HttpStatusCode.OK, ContentType = "application/json" },
            Succeeded = true
        });
    }

    private string getMapID(GameScene scene)
    {
        BattleMapScene battleMapScene = scene as BattleMapScene;
        string id = battleMapScene != null ? battleMapScene.playerID : string.Empty;

        if (scene.isVillage())
        {
            if (string.IsNullOrEmpty(id))
            {
                id = Client.GameClient.getID();
            }
            if (string.IsNullOrEmpty(id))
            {
                id = MAIN_PLAYER_BASE;
            }
        }
        else if ((scene.isScout() || scene.isAttack()) && id == BANDIT_CAMP_ID)
        {
            BanditsCampaign campaign = Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign();
            id = campaign.getMapModel().Name;
        }

        return id;
    }

    private void dropCurrent()
    {
        if (curAction != null)
        {
            curAction.cancel();
            curAction = null;
        }
        arrivedAction = null;
        curReqId = 0;
    }
}
