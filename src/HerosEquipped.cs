/*
 * Keeps five hero slots, with TID_NONE as empty, loaded from a JSON array or starting empty. After
 * each change it sends the whole list to the server as SetHero. equipHero can skip that send, or
 * suppress it during scene loading or the tutorial, while swapHeroPos and unEquipSpell always
 * send.
 */
using Prot2D.Game;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class HerosEquipped
{
	private const int MAX_SPELLS_EQUIPPED = 5;

	private List<TID> heros;

	public HerosEquipped()
	{
		this.heros = new List<TID>(MAX_SPELLS_EQUIPPED);
		for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
		{
			this.heros.Add(TID.TID_NONE);
		}
	}

	/// <summary>
	/// Entry i goes to slot i; an array longer than five throws on the list index.
	/// </summary>
	public HerosEquipped(JSONNode node) : this()
	{
		JSONArray asArray = node.AsArray;
		for (int i = 0; i < asArray.Count; i++)
		{
			this.equipHero((TID)asArray[i].AsInt, i, true);
		}
	}

	/// <summary>
	/// pos must be 0–4.
	/// </summary>
	public void equipHero(TID tid, int pos, bool notifyServer = true)
	{
		this.heros[pos] = tid;
		if (notifyServer)
		{
			if (!SingletonMono<SceneManager>.Instance.isLoadingScene() && !SingletonMono<GameInfo>.Instance.playingTutorial)
			{
				this.prepareAndSendCmd();
			}
		}
	}

	public void swapHeroPos(int pos1, int pos2)
	{
		TID value = this.heros[pos1];
		this.heros[pos1] = this.heros[pos2];
		this.heros[pos2] = value;
		this.prepareAndSendCmd();
	}

	public void unEquipSpell(int pos)
	{
		this.heros[pos] = TID.TID_NONE;
		this.prepareAndSendCmd();
	}

	private void prepareAndSendCmd()
	{
		// All five slots in order, each as its integer string, with empty slots sent as TID_NONE's
		// value.
		string[] heroIds = new string[this.heros.Count];
		for (int i = 0; i < this.heros.Count; i++)
		{
			heroIds[i] = this.heros[i].ToStringAsInt();
		}
		Prot2D.Game.Client.sendCmd(CMD.SetHero, this, heroIds);
	}

	public TID getHeroByPos(int pos)
	{
		return this.heros[pos];
	}

	public List<TID> getHeroes()
	{
		// Returns the live list, so edits made through it are not sent to the server.
		return this.heros;
	}

	public bool isAnyHeroEquipped()
	{
		for (int i = 0; i < this.heros.Count; i++)
		{
			if (this.heros[i] != TID.TID_NONE)
			{
				return true;
			}
		}
		return false;
	}

	public bool isEquipped(TID tid)
	{
		for (int i = 0; i < this.heros.Count; i++)
		{
			if (this.heros[i] == tid)
			{
				return true;
			}
		}
		return false;
	}
}
