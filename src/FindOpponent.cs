/*
 * Finds a player to attack and loads the attack. Before asking, the attack's requisites are
 * checked (an army, no shield of one's own unless the player drops it, the attack cost); a failed
 * check goes to AttackAnyPlayerHandler, which asks the player and goes on. The request
 * (OpponentRequest: own id, the match-making range of the crown basket, clan, the opponents seen
 * lately) goes to the server as GetAttackGameState; the answer is the opponent's game state (its
 * "pi.pid" names the player; getLastOpponentGameState keeps it), and the attack scene of that
 * player is loaded. When no opponent comes back, the
 * search is widened (next crown basket) and the player is told.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class FindOpponent : OpponentRequestHandler
{
	public event Action<string> OnOpponentFound;
	public event Action OnOpponentNotFound;

	private Player p;
	private CrownBasket crownBasket;
	private OpponentList oppList;
	private PreAttackRequisites preReq;
	private bool searching;
	private string lastOpponentID;
	private JSONNode lastOpponentGameState;

	public FindOpponent(Player p)
	{
		this.p = p;
		oppList = new OpponentList(p);
		preReq = new PreAttackRequisites();
	}

	public void setCrownBasket(CrownBasket crownBasket)
	{
		this.crownBasket = crownBasket;
	}

	public OpponentList getOpponentList()
	{
		return oppList;
	}

	public bool isSearching()
	{
		return searching;
	}

	public string getLastOpponentID()
	{
		return lastOpponentID;
	}

	/// <summary>
	/// The game state of the last opponent found, as the server sent it (null when none).
	/// </summary>
	public JSONNode getLastOpponentGameState()
	{
		return lastOpponentGameState;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Checks the requisites and asks the server for an opponent.
	/// </summary>
	public void findOpponent(int attackCost = 0)
	{
		if (searching)
		{
			return;
		}
		preReq.init(attackCost);
		attack();
	}

	private void attack()
	{
		try
		{
			if (!ActionConstraints.hasArmy(p))
			{
				throw new EvtaDor.Exceptions.NoArmyException();
			}
			preReq.check();
			requestOpponent();
		}
		catch (EvtaDor.Exceptions.EvtaDorException ex)
		{
			new AttackAnyPlayerHandler(preReq, attack).handleException(ex);
		}
	}

	private void requestOpponent()
	{
		searching = true;
		int thLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
		JSONNode req = new OpponentRequest().create(oppList, crownBasket, thLevel);
		new OpponentRequestDispatcher().dispatch(req, this);
	}

	//------------------------------------------------------------------------
	public void oncomplete(Prot2D.Game.ClientAction cl)
	{
		searching = false;

		string opponentID = string.Empty;
		JSONNode answer = null;
		if (cl.success() && cl.Response != null && !string.IsNullOrEmpty(cl.Response.Result))
		{
			answer = JSON.Parse(cl.Response.Result);
			if (answer != null)
			{
				opponentID = answer["pi"]["pid"].Value;
				if (string.IsNullOrEmpty(opponentID))
				{
					opponentID = answer["pid"].Value;
				}
			}
		}

		if (string.IsNullOrEmpty(opponentID) || opponentID == p.getPlayerInfo().getPlayerID())
		{
			notFound();
			return;
		}

		lastOpponentID = opponentID;
		lastOpponentGameState = answer;
		oppList.addOppId(opponentID);

		if (OnOpponentFound != null)
		{
			OnOpponentFound(opponentID);
		}

		SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(opponentID, EScene.Attack));
	}

	private void notFound()
	{
		oppList.failToFindOpponent();
		if (crownBasket != null)
		{
			crownBasket.increment();
		}

		SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_FIND_OPPONENT_ERROR, Color.red);

		if (OnOpponentNotFound != null)
		{
			OnOpponentNotFound();
		}
	}

	public void dispose()
	{
		OnOpponentFound = null;
		OnOpponentNotFound = null;
		oppList.dispose();
	}
}
