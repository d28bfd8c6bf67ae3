/*
 * The spells the main player takes into battle: four slots (the spell tab's), TID_NONE when empty, filled from the
 * game state's "se" array. The spell house tells when it is built; until then no spell counts as
 * equipped. The server is told of each spell put in (EquipSpell) or taken out (UnEquipSpell);
 * equipSpell can skip that, and nothing is sent while a scene loads or during the tutorial.
 */
using Prot2D.Game;
using SimpleJSON;
using System.Collections.Generic;

public class SpellEquipped
{
	private const int MAX_SPELLS_EQUIPPED = 4;

	private List<TID> spells;
	private bool spellHouseBuilt;

	public SpellEquipped()
	{
		spells = new List<TID>(MAX_SPELLS_EQUIPPED);
		for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
		{
			spells.Add(TID.TID_NONE);
		}
	}

	public SpellEquipped(JSONNode node) : this()
	{
		JSONArray asArray = node != null ? node.AsArray : null;
		if (asArray == null)
		{
			return;
		}
		for (int i = 0; i < asArray.Count && i < MAX_SPELLS_EQUIPPED; i++)
		{
			spells[i] = (TID)asArray[i].AsInt;
		}
	}

	//------------------------------------------------------------------------
	public void equipSpell(TID tid, int pos, bool notifyServer = true)
	{
		TID replaced = spells[pos];
		spells[pos] = tid;
		if (notifyServer && canNotify() && replaced != tid)
		{
			if (replaced != TID.TID_NONE)
			{
				send(CMD.UnEquipSpell, replaced);
			}
			if (tid != TID.TID_NONE)
			{
				send(CMD.EquipSpell, tid);
			}
		}
	}

	public void unEquipSpell(int pos)
	{
		TID removed = spells[pos];
		spells[pos] = TID.TID_NONE;
		if (removed != TID.TID_NONE && canNotify())
		{
			send(CMD.UnEquipSpell, removed);
		}
	}

	/// <summary>
	/// Only the order changes; the server keeps which spells are equipped, not where.
	/// </summary>
	public void swapSpellPos(int pos1, int pos2)
	{
		TID value = spells[pos1];
		spells[pos1] = spells[pos2];
		spells[pos2] = value;
	}

	private bool canNotify()
	{
		return !SingletonMono<SceneManager>.Instance.isLoadingScene() && !SingletonMono<GameInfo>.Instance.playingTutorial;
	}

	private void send(CMD cmd, TID spell)
	{
		Client.sendCmd(cmd, this, spell.ToStringAsInt());
	}

	//------------------------------------------------------------------------
	public TID getSpellByPos(int pos)
	{
		if (pos < 0 || pos >= spells.Count)
		{
			return TID.TID_NONE;
		}
		return spells[pos];
	}

	/// <summary>
	/// The live slot list.
	/// </summary>
	public List<TID> getSpells()
	{
		return spells;
	}

	public bool isEquipped(TID tid)
	{
		for (int i = 0; i < spells.Count; i++)
		{
			if (spells[i] == tid)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the spell house stands and at least one slot holds a spell.
	/// </summary>
	public bool haveSpellsEquipped()
	{
		if (!spellHouseBuilt)
		{
			return false;
		}
		for (int i = 0; i < spells.Count; i++)
		{
			if (spells[i] != TID.TID_NONE)
			{
				return true;
			}
		}
		return false;
	}

	public void setSpellHouseBuilt()
	{
		spellHouseBuilt = true;
	}

	public bool isSpellHouseBuilt()
	{
		return spellHouseBuilt;
	}
}
