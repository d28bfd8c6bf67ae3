/*
 * A map node that records a bandit's stars and the gold and food already stolen from it. Remaining
 * loot is the NPC model's totals minus the amounts stolen. The lock state comes from the saved
 * stars and from the campaign-wide star count. The file also declares a plain Entity type that
 * holds an integer id.
 */
using UnityEngine;
using System;
using SimpleJSON;

namespace EvtaDor.BanditCampaign {

public class BanditNode : MapNode
{
	private int stars;
	private int goldStolen;
	private int foodStolen;
	private NpcsModel model;
	private BanditsCampaign banditCampaing;

	public BanditNode(BanditsCampaign banditCampaing, MapNodeModel mapModel, NpcsModel model) : base(mapModel)
	{
		if (model == null)
			throw new System.ArgumentNullException("NpcsModel");
		
		this.model = model;
		this.banditCampaing = banditCampaing;
	}

	public void load(JSONNode node)
	{
		stars = node["s"].AsInt;
		goldStolen = node["g"].AsInt;
		foodStolen = node["f"].AsInt;

		// Any node after index 0 with no saved stars starts locked, and checkStarsRequired may
		// lock further nodes.
		bLock = (stars == 0 && index > 0);
	}

	public void checkStarsRequired() 
	{
		if (!bLock) 
		{
			bLock = !meetsStarsRequired();
		}
	}

	public bool meetsStarsRequired()
	{
		// Compares the whole campaign's star total, not this node's own stars, against the
		// threshold.
		return banditCampaing.getStars() >= nodeModel().StarsRequired;
	}

	public BanditsCampaign BanditsCampaign
	{
		get
		{
			return banditCampaing;
		}
	}

	public JSONNode asJSON()
	{
		var node = new JSONClass();
		// Index and stars are looked up in a prebuilt string table, so both must fall within its
		// length.
		node["i"] = Utils.stringsFrom0ToXXX[index];
		node["s"] = Utils.stringsFrom0ToXXX[stars];
		node["g"] = goldStolen.ToString();
		node["f"] = foodStolen.ToString();
		
		return node;
	}

	public void addGoldStolen(int gSolen)
	{
		goldStolen += gSolen;
	}
	
	public void addFoodStolen(int fStolen)
	{
		foodStolen += fStolen;
	}
	
	public void setStars(int s)
	{
		stars = s;
	}
	
	public int getRemainingGold()
	{		
		return model.Gold - goldStolen;
	}
	
	public int getRemainingFood()
	{		
		return model.Food - foodStolen;
	}

	public int getStars()
	{
		return stars;
	}

	public NpcsModel getModel()
	{
		return model;
	}
}
}

public class Entity
{
	protected int id;

	public Entity(int id)
	{
		setID(id);
	}
	
	public void setID(int val)
	{id =val;}
	
	public virtual bool handleMessage(Telegram telegram){return false;}
	
	public int getID()
	{
		return id;
	}
	
	protected bool isMyID(int idOther)
	{
		return id == idOther;	
	}
}
