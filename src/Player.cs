/*
 * Holds every per-player subsystem of a match and gives other code access to them. The JSON
 * constructor reads each subsystem from its own node of the game state. The main player, as
 * DataPersistent.mainPlayer decides, gets the full set of systems and color 0. The other player
 * gets only info, research, support, workers and clan data, and color 1, so its other getters
 * return null. Army camps and building levels are filled in later through the add and set methods.
 * dispose tears down whichever systems were created.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using EvtaDor;
using EvtaDor.Chests;
using EvtaDor.BanditCampaign;
using EvtaDor.Quest;

public class Player
{
	/// <summary>
	/// Assigned only by setDataP; isAttacker dereferences it, so setDataP must be called before
	/// isAttacker.
	/// </summary>
	private DataPersistent dataPersistent;
	private PlayerInfo playerInfo;
	private ClanSys clanSys;
	private AttackSys attackSys;
	private SupportSys supportSys;
	private ManaSys manaSys;
	private SpellEquipped spellEquipped;
	private HerosEquipped herosEquipped;
	private ResearchInfo reserachInfo;
	private ResourceManager resourceManager;
	private Prot2D.Replay.ReplaySys replaySys;
	private Honor honor;
	private Leagues leagues;
	private Prot2DTriggerSys triggerSys;
	private AchievementSys achievementSys;
	private ChestCardSystem _chestCardSystem;
	private FindOpponent findOpponent;
	private ChestsController singleChestController;
	private BanditsCampaign banditCampaign;
	private QuestController questController;
	private CrownBasket crownBasket;
    private PlayerEntities playerEntities;
    private int playerId;
    private Player opponent;
    private WorkersManager workersManager;
	/// <summary>
	/// 0 for the main player and 1 for the other, set by the JSON constructor; the int-only
	/// constructor leaves it at 0.
	/// </summary>
	private int colorID;
	/// <summary>
	/// Created only by the JSON constructor and filled through addArmyCamp.
	/// </summary>
	private List<DefenseArmy> armyCamps;
	private EnergySystem _energySystem;
	private Tournament _tournament;
	private Showdown _showdown;
	private DailyQuests _dailyQuests;

	/// <summary>
	/// Plain stored levels with their own setters; they start at 0 and nothing in this class
	/// derives them.
	/// </summary>
	private int barrackLevel;
	private int beastiaryLevel;
	private int spellHouseLevel;
	private int heroAltarLevel;

	/// <summary>
	/// Creates only the entity registry; all subsystem fields, including armyCamps, stay null until
	/// the setters assign them.
	/// </summary>
	public Player (int playerId)
	{
		this.playerId = playerId;
        playerEntities = new PlayerEntities();
    }

	/// <summary>
	/// Reads the game state in two tiers: shared systems for both players, then main-player-only
	/// systems inside the branch, then clan data and camps for both.
	/// </summary>
	public Player (SimpleJSON.JSONNode gameState, int playerId)
	{
		this.playerId = playerId;
        // Subsystems receive this while construction is still running, so only the fields assigned
        // above them are set at that point.
        playerInfo = new PlayerInfo(gameState["pi"], this);
		reserachInfo = new ResearchInfo (gameState ["ri"]);
		supportSys = new SupportSys (this);

        playerEntities = new PlayerEntities();
        workersManager = new WorkersManager(this);

        // Decides the tier by player id; for the other player every field in this block stays
        // null.
        if (DataPersistent.mainPlayer(playerId))
		{
			attackSys = new AttackSys (this);
			manaSys = new ManaSys (this);
			spellEquipped = new SpellEquipped (gameState ["se"]);
			herosEquipped = new HerosEquipped (gameState ["he"]);
			replaySys = new Prot2D.Replay.ReplaySys (gameState ["ry"], this);

			leagues = new Leagues (this);

			resourceManager = new ResourceManager (gameState, this);
			honor = new Honor (gameState);
			triggerSys = new Prot2DTriggerSys (this);
			crownBasket = new CrownBasket (this);
			banditCampaign = new BanditsCampaign (gameState ["bc"]);

			_tournament = new Tournament(this);
			// Tournament, Showdown and DailyQuests are each constructed first and then fill
			// themselves with Read from their own node.
			_tournament.Read(gameState["tour"]);

			_showdown = new Showdown(this);
			_showdown.Read(gameState["show"]);

			_dailyQuests = new DailyQuests(this);
			_dailyQuests.Read(gameState["qst"]);

			achievementSys = new AchievementSys (gameState, this);

			_chestCardSystem = new ChestCardSystem (gameState ["cards"], this);

			singleChestController = new ChestsController (gameState ["chests"], ChestSequenceQuality.dailyChest, this);

			// Reads the same "qst" node that DailyQuests read above.
			questController = new QuestController (gameState ["qst"], this);
			

			findOpponent = new FindOpponent (this);
			// crownBasket is created earlier in this block, so it is already set when it is handed
			// over here.
			findOpponent.setCrownBasket (crownBasket);

			colorID = 0;

			// Energy data is nested inside the same "pi" node that PlayerInfo received.
			_energySystem = new EnergySystem (this, gameState["pi"]["e"]);
		} else 
		{
			colorID = 1;
		}

		clanSys = new ClanSys (gameState ["clan"], this);
		armyCamps = new List<DefenseArmy> ();
	}

	public void setOpponent (Player p)
	{
		this.opponent = p;
	}

	public Player getOpponent ()
	{
		return opponent;
	}

	public Prot2DTriggerSys getTriggerSys ()
	{
		return triggerSys;
	}

	public SpellEquipped getSpellEquipped ()
	{
		return spellEquipped;
	}

	public HerosEquipped getHerosEquipped ()
	{
		return herosEquipped;
	}

	public ResearchInfo getResearchInfo ()
	{
		return reserachInfo;
	}

	public ChestCardSystem getChestCardSystem ()
	{
		return _chestCardSystem;
	}

	public ResourceManager getResourceManager ()
	{
		return resourceManager;
	}

	public PlayerInfo getPlayerInfo ()
	{
		return playerInfo;
	}

	public AttackSys getAttackSys ()
	{
		return attackSys;
	}

	/// <summary>
	/// Maps a movable unit TID to its system: army moves go to attackSys and support moves to
	/// supportSys. For a non-main player the army case returns null because attackSys is never
	/// created. Any other TID throws a UnityException.
	/// </summary>
	public UnitsSys getUnitSys (TID moveTID)
	{
		UnitsSys unitSys = null;
		switch (moveTID)
		{
		case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
			unitSys = getAttackSys ();
			break;
		case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
			unitSys = this.getSupportSys (); 
			break;
		default:
			throw new UnityException ("UnitSys for move TID: " + moveTID.ToString () + "not instantiated!");
		}
		return unitSys;
	}

	public SupportSys getSupportSys ()
	{
		return supportSys;
	}

	public ManaSys getManaSys ()
	{
		return manaSys;
	}

	public Prot2D.Replay.ReplaySys getReplaySys ()
	{
		return replaySys;
	}

	public FindOpponent getFindOpponent ()
	{
		return findOpponent;
	}

	public Honor getHonor ()
	{
		return honor;
	}

	public ClanSys getClanSys ()
	{
		return clanSys;
	}

	public AchievementSys getAchievementSys ()
	{
		return achievementSys;
	}

	public EnergySystem getEnergySystem ()
	{
		return _energySystem;
	}

	/// <summary>
	/// Raises the stored level by exactly one and plays the level-up effect through the locator's
	/// effect system.
	/// </summary>
	public void levelUp ()
	{
        playerInfo.setPlayerLevel(playerInfo.getPlayerLevel() + 1);
        Locator.getEffectSys().playEffect("EXP Level Up", null, false);
    }

	public void setPlayerInfo (PlayerInfo pInfo)
	{
		this.playerInfo = pInfo;
	}

	public void setAttackSys (AttackSys pInfo)
	{
		this.attackSys = pInfo;
	}

	public void setSupportSys (SupportSys pInfo)
	{
		this.supportSys = pInfo;
	}

	public void setManaSys (ManaSys pInfo)
	{
		this.manaSys = pInfo;
	}

	public void setSpellEquipped (SpellEquipped pInfo)
	{
		this.spellEquipped = pInfo;
	}

	public void setHerosEquipped (HerosEquipped pInfo)
	{
		this.herosEquipped = pInfo;
	}

	public void setResearchInfo (ResearchInfo pInfo)
	{
		this.reserachInfo = pInfo;
	}

	public void setChestCardSystem (ChestCardSystem chestCardSystem)
	{
		this._chestCardSystem = chestCardSystem;
	}

	public void setResourceManager (ResourceManager pInfo)
	{
		this.resourceManager = pInfo;
	}

	public Leagues getLeagues ()
	{
		return leagues;
	}

	public ChestsController getSingleChestController ()
	{
		return singleChestController;
	}

	public BanditsCampaign getBanditCampaign ()
	{
		return banditCampaign;
	}

	public QuestController getQuestController ()
	{
		return questController;
	}

	public CrownBasket getCrownBasket ()
	{
		return crownBasket;
	}

	/// <summary>
	/// Each system is null-checked because the non-main player and the int-only constructor leave
	/// many fields null.
	/// </summary>
	public void dispose ()
	{
		if (resourceManager != null)
		{
			resourceManager.dispose ();
		}

		if (attackSys != null)
		{
			attackSys.dispose ();
			// Cleared after disposal, so the later attackSys check finds null and does nothing.
			attackSys = null;
		}

		if (clanSys != null)
		{
			clanSys.dispose ();
		}

		if (triggerSys != null)
		{
			triggerSys.dispose ();
		}

		if (achievementSys != null)
		{
			achievementSys.dispose ();
		}

		if (playerInfo != null)
		{
			playerInfo.dispose ();
		}

		if (attackSys != null)
		{
			attackSys.dispose ();
		}

		if (supportSys != null)
		{
			supportSys.dispose ();
		}

		if (singleChestController != null)
		{
			singleChestController.dispose ();
		}

		if (questController != null)
		{
			questController.dispose ();
		}

		if (findOpponent != null)
		{
			findOpponent.dispose ();
		}

		if (replaySys != null)
		{
			replaySys.dispose ();
		}

		if (banditCampaign != null) 
		{
			banditCampaign.dispose ();
		}

		if (workersManager != null)
		{
            workersManager.dispose();
        }

		if (_energySystem != null)
		{
			_energySystem.dispose ();
		}

		if (_tournament != null)
		{
			_tournament.Dispose ();
		}

		if (_dailyQuests != null)
		{
			_dailyQuests.Dispose ();
		}
	}

	/// <summary>
	/// Asks DataPersistent on every call instead of caching, so it follows the current main-player
	/// id.
	/// </summary>
	public bool isMainPlayer ()
	{
		return DataPersistent.mainPlayer (playerId);
	}

	public int getPlayerId ()
	{
		return playerId;
	}



	public void setDataP (DataPersistent dp)
	{
		dataPersistent = dp;
	}

    public PlayerEntities getEntitties ()
    {
        return playerEntities;
    }

	public int getColorID ()
	{
		return colorID;
	}

	/// <summary>
	/// True for every player whose id differs from the current defender's id.
	/// </summary>
	public bool isAttacker ()
	{
		return !(dataPersistent.getDefender ().getPlayerId () == playerId);
	}

    public WorkersManager getWorkerManager ()
    {
        return workersManager;
    }

	/// <summary>
	/// Skips a camp that the list already contains, so registering the same camp twice keeps a
	/// single entry.
	/// </summary>
	public void addArmyCamp (DefenseArmy camp)
	{
		if (!armyCamps.Contains (camp))
		{
			armyCamps.Add (camp);
		}
	}

	/// <summary>
	/// Returns the live list, so callers' changes affect this player.
	/// </summary>
	public List<DefenseArmy> getArmyCampList ()
	{
		return armyCamps;
	}

	/// <summary>
	/// Sets the model on every camp whose id matches; with no match nothing changes.
	/// </summary>
	public void updateArmyCampItem (UnitModel item, int armyCampId)
	{
		for (int i = 0; i < armyCamps.Count; i++)
		{
			if (armyCamps[i].getID () == armyCampId)
			{
				armyCamps[i].setUnitModel (item);
			}
		}
	}

	public void setBarrackLvl (int lvl)
	{
		barrackLevel = lvl;
	}

	public int getBarrackLvl ()
	{
		return barrackLevel;
	}

	public void setBeastiaryLvl (int lvl)
	{
		beastiaryLevel = lvl;
	}

	public int getBeastiaryLvl ()
	{
		return beastiaryLevel;
	}

	public void setSpellHouseLvl (int lvl)
	{
		spellHouseLevel = lvl;
	}

	public int getSpellHouseLvl ()
	{
		return spellHouseLevel;
	}

	public void setHeroAltarLevel (int lvl)
	{
		heroAltarLevel = lvl;
	}

	public int getHeroAltarLvl ()
	{
		return heroAltarLevel;
	}

	public Tournament Tournament
	{
		get
		{
			return _tournament;
		}
	}

	public Showdown Showdown
	{
		get
		{
			return _showdown;
		}
	}

	public DailyQuests DailyQuests
	{
		get
		{
			return _dailyQuests;
		}
	}
}
