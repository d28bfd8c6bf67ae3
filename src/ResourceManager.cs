/*
 * Holds the player's current and maximum amount for every resource in a two-row table. After
 * changes, it notifies per-resource listeners with the new current and maximum values. The
 * game-state constructor loads current amounts from the player info JSON and converts the level
 * plus in-level experience into an accumulated total. modifyCurrentValue is the main entry point:
 * it clamps to capacity, floors at zero, spreads the result over storage buildings in the village,
 * checks experience for level-ups and plays gain effects. Maximums are set or raised separately,
 * and raising a maximum redistributes storages again.
 */
using System.Collections.Generic;
using EvtaDor.Exceptions;
using EvtaDor;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using SimpleJSON;

public class ResourceManager {
   
    private const int CUR = 0;
    private const int MAX = 1;

    /// <summary>
    /// Row CUR holds current amounts and row MAX holds capacities, one column per EResource value
    /// below SIZE.
    /// </summary>
    private ObscuredInt[,] _values;
	/// <summary>
	/// One listener list per resource, created in the constructor so no resource has a null list.
	/// </summary>
	private List<ResourceListener>[] _listeners;
    /// <summary>
    /// Assigned only by the game-state constructor; the experience branch of modifyCurrentValue
    /// reads it.
    /// </summary>
    private Player player; 


    public delegate void ResourceListener(int currentValue, int maxValue);

    public ResourceManager() {
		int num_res = (int) EResource.SIZE;
		_values = new ObscuredInt[2, num_res];

		_listeners = new List<ResourceListener>[num_res];

		for (int lIdx = 0; lIdx < num_res; lIdx++) {
			_listeners[lIdx] = new List<ResourceListener> (1);
		}

		//valores por defecto de resources
        _values[MAX, (int) EResource.GEMS] = int.MaxValue;
        // Gems and experience start uncapped, and every other maximum starts at 0 until set.
        // ENERGY is never clamped (see haveToClampMaxCapacity), so its 0 maximum limits nothing,
        // though isFull reports it full.
        _values[MAX, (int) EResource.EXPERIENCE] = int.MaxValue;
        _values[MAX, (int) EResource.ENERGY] = 0;
	}

    public ResourceManager(JSONNode gameState, Player p) : this()
    {
        player = p;
        //Declarado aquí para quien quiera calcular los máximos
        //lo haga aquí
        var playerInfoJson = gameState["pi"];

        int lGold = playerInfoJson["g"].AsInt;
        int lFood = playerInfoJson["f"].AsInt;
        int lGems = playerInfoJson["ge"].AsInt;        
        int lStones = playerInfoJson["s"].AsInt;
        int lPlayerLevel = playerInfoJson["l"].AsInt;
        int lMana = playerInfoJson["ma"].AsInt;
        int lXp = playerInfoJson["xp"].AsInt;
        
        _values[CUR, (int) EResource.GEMS] = lGems;
        _values[CUR, (int) EResource.GOLD] = lGold;
        _values[CUR, (int) EResource.FOOD] = lFood;
        _values[CUR, (int) EResource.MANA] = lMana;
        _values[CUR, (int) EResource.STONES] = lStones;

        // The stored xp counts only within the current level, so experience for all lower levels
        // is added; for example, level 3 with 40 xp becomes the total through level 2 plus 40.
        int accumulatedXP = PowerLevelExperienceModel.getAcumXP(lPlayerLevel - 1) + lXp; //Obtenemos la exp acumulada que tenía antes de subir de nivel

        // setCurrentValue notifies listeners but does not run the level-up check in
        // modifyCurrentValue.
        setCurrentValue(EResource.EXPERIENCE, accumulatedXP);
        Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsStartLoading += onBuildingsStartLoading;
        Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded += onBuildingsWereLoaded;
    }

    private void onBuildingsStartLoading()
    {
    }

    private void onBuildingsWereLoaded()
    {
    }
    
    public bool isFull(EResource resource) {
        int r = (int) resource;
        // A resource counts as full once current reaches maximum, so a 0 maximum is full at any
        // non-negative amount.
        return (int)_values[CUR, r] >= (int)_values[MAX, r];
    }

    public int getCurrentValue(EResource resource) {
        int r = (int) resource;
        int lResult = (int)_values[CUR, r];
        return lResult;
    }

    public void setCurrentValue(EResource res, int value) {
        int r = (int) res;

	    // Values above capacity are cut to the maximum, but negative values are stored as given,
	    // unlike modifyCurrentValue, which floors at 0.
	    if (haveToClampMaxCapacity (res)) {
	        value = value > (int) _values[MAX, r] ? (int) _values[MAX, r] : value;
	    }

        _values[CUR, r] = value;
        updateListenerFor((EResource)r);
    }
   
    /// <summary>
    /// Returns the ammount of exp/resource that was lost because it exceeds the production capacity
    /// </summary>
    public int modifyCurrentValue(EResource res, int value, BattleMapGameEntity gameObject = null) {
        int r = (int) res;
        int overProduced = 0;

	    _values[CUR, r] += value;

        // Excess over the maximum is returned as lost production: with a 1000 cap and 950 held,
        // adding 100 stores 1000 and returns 50.
        if (haveToClampMaxCapacity(res) && (int)_values[CUR, r] > (int)_values[MAX, r]) {
            overProduced = (int)_values[CUR, r] - (int)_values[MAX, r];
            _values[CUR, r] = _values[MAX, r];
        }

        //modificación para que en caso de error modificar la suma de cada momento sino realizar un clamp
        if ((int)_values[CUR, r] < 0)
        {
           // A spend larger than the current amount floors at 0, and the shortfall is not reported
           // in the return value.
           _values[CUR, r] = 0;
        }
        
        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            // Storages in the village receive the amount after clamping and flooring.
            distributeResourcesAmountStorages(res);
        }

		//Si se ha modificado la experiencia comprobamos que subamos de nivel
		if (res == EResource.EXPERIENCE) {
            // The level is derived from the accumulated total and compared with the stored player
            // level; levelUp is called once per modification, even if the total crosses several
            // levels.
            int lPlayerLevel = player.getPlayerInfo().getPlayerLevel();
            //Conseguimos la información actual para ver si subimos
            PowerLevelExperienceModel.getLevelAndRemainingXP(_values[CUR, r], out var lLevelPlayer, out var _);

            if (lPlayerLevel < lLevelPlayer)
            {
	            player.levelUp();
            }
            // The gain effect plays only in the village outside scene loading, and not when
            // experience comes from a wall or stone wall; with a source entity, it is placed at
            // that entity's blocking center.
            if (!SingletonMono<SceneManager>.Instance.isLoadingScene() && SingletonMono<SceneManager>.Instance.isVillage() && (gameObject == null || (gameObject.getCommonModel().getTID() != TID.TID_BUILDING_WALL && gameObject.getCommonModel().getTID() != TID.TID_BUILDING_STONE_WALL)))
            {
            	if(gameObject != null)
                {
                    Locator.getEffectSys().playEffect("EXP Gain Effect", new EffectArgs() { { EffKey.POS_X, gameObject.getBlockingCenter().x }, { EffKey.POS_Y, gameObject.getBlockingCenter().y } });
                }
                else
                {
                    Locator.getEffectSys().playEffect("EXP Gain", null);
                }
            
            }
		}

        updateListenerFor((EResource)r);

        //devolvemos el valor que se ha perdido
        return overProduced;
   }

    public int modifyCurrentValueThrowException(EResource res, int value)
    {
        // value is the signed change, so its negation is the cost. With 200 held, a value of -300
        // asks for 300 and throws before anything changes, while a positive value passes whenever
        // the current amount is not negative.
        if (!Singleton<Requirements>.Instance.haveEnoughResource(res, -value))
        {
            throw new NotEnoughtResourceException(res, -value);
        }
       return modifyCurrentValue(res, value, null);
    }

    public int getMaxValue(EResource resource) {
        return _values[MAX, (int)resource];
    }

    public void setMaxValue(EResource res, int value) {     
        // Neither this nor modifyMaxValue cuts the current amount down to a lowered maximum; only
        // modifyMaxValue redistributes storages in the village.
        _values[MAX, (int)res] = value;
        updateListenerFor(res);
    }
 
    public void modifyMaxValue(EResource res, int value) {
        _values[MAX, (int) res] += value;

        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            distributeResourcesAmountStorages(res);
        }

        updateListenerFor(res);
    }

    public static int gemsForResource(EResource resource, int amount) {
        // Only STONES sets the flag passed to the gem price lookup.
        return GlobalsModel.getGemsForResource(amount, resource == EResource.STONES);
    }

    public int gemsForMagicDust(int amount) {
        return GlobalsModel.getGemsForMagicDust(amount);
    }

    public int gemsForTime(float time) {
		return GlobalsModel.getGemsForTime (time);
    }

    public void addListener(EResource resource, ResourceListener listener) {
        int r = (int) resource;

        // Delegate equality matches the same method on the same target, so a listener is
        // registered at most once per resource.
        if (!_listeners[r].Contains(listener)) {
            _listeners[r].Add(listener);
        }
    }

    public void updateListenerFor(EResource resource) {
        int r = (int) resource;

        // Iterating backwards lets a listener remove itself during its callback without any
        // listener not yet called being skipped.
        for (int lIdx = _listeners[r].Count - 1; lIdx >= 0; lIdx--) {
            _listeners[r][lIdx](_values[CUR, r], _values[MAX, r]);
        }
    }

    public void updateAllListeners() {
        // Walks every enum value from GEMS up to, but not including, SIZE.
        for (var res = EResource.GEMS; res < EResource.SIZE; res++) {
            updateListenerFor(res);          
        }
    }

    public void removeListener(EResource resource, ResourceListener listener) {
        int r = (int) resource;

        for (int t = _listeners[r].Count - 1; t >= 0; t--) {

            // Matches by target and method, and removes only the last matching entry before
            // returning.
            if ( (_listeners[r][t].Target == listener.Target) &&
                (_listeners[r][t].Method == listener.Method))
            {
                _listeners[r].RemoveAt(t);
                return;
            }
        }
    }

    public static string EresourceToString(EResource res)
    {
        switch (res)
        {
            case EResource.GEMS:
                return "Gems";
            case EResource.GOLD:
                return "Gold";
            case EResource.FOOD:
                return "Food";
            case EResource.STONES:
                return "Stones"; 
            // Only four resources have a name; any other value yields an empty string.
            default:
                return string.Empty;
        }
    }
   
    public static TID EResourceToTID(EResource res)
    {
        switch (res)
        {
            case EResource.GEMS:
                return TID.TID_GEMS;
            case EResource.GOLD:
                return TID.TID_GOLD;
            case EResource.FOOD:
                return TID.TID_FOOD;
            case EResource.MANA:
                return TID.TID_MANA;
            case EResource.STONES:
                return TID.TID_STONES;
            default:
                return TID.TID_NONE;
        }
    }

    public static EResource TIDToEResource(TID res)
    {
        switch (res)
        {
            case TID.TID_GEMS:
                return EResource.GEMS;
            case TID.TID_GOLD:
                return EResource.GOLD;
            case TID.TID_FOOD:
                return EResource.FOOD;
            case TID.TID_MANA:
                return EResource.MANA;
            case TID.TID_STONES:
                return EResource.STONES;
            default:
                // SIZE stands for "not a resource" and lies past the last per-resource array
                // index.
                return EResource.SIZE;
        }
    }
    
    public void distributeResourcesAmountStorages(EResource resource)
    {
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(resource, _values[CUR, (int)resource]);
    }

    private void resetListeners()
    {
        for (int lIdx = 0; lIdx < _listeners.Length; lIdx++)
        {
            _listeners[lIdx].Clear();
        }
    }

    public void resetMaxResourcesOnly()
    {
        // Only the capacity row is rebuilt, with gems, energy and experience uncapped; current
        // amounts are kept, and listeners are not notified.
        int RES_COUNT = (int)EResource.SIZE;
        for (int lIdx = 0; lIdx < RES_COUNT; lIdx++)
        {
            _values[MAX, lIdx] = 0;
        }
        _values[MAX, (int)EResource.GEMS] = int.MaxValue;
        _values[MAX, (int)EResource.ENERGY] = int.MaxValue;
        _values[MAX, (int)EResource.EXPERIENCE] = int.MaxValue;
    }

    public static int[] resourceRewardsAsArr(IDictionary<TID, int> resRewardDic) {
        int[] list = new int[4];
        //Fill array slots with the reward amounts: [gold, food, gems, stones]
        foreach (TID tid in resRewardDic.Keys) {
            switch (tid) {
                case TID.TID_GOLD:
                    list[0] = resRewardDic[tid];
                    break;
                case TID.TID_FOOD:
                    list[1] = resRewardDic[tid];
                    break;
                case TID.TID_GEMS:
                    list[2] = resRewardDic[tid];
                    break;
                case TID.TID_STONES:
                    list[3] = resRewardDic[tid];
                    break;
            }
        }

        return list;
    }
    
    public void dispose()
    {
        int RES_COUNT = (int)EResource.SIZE;
        for (int lIdx = 0; lIdx < RES_COUNT; lIdx++)
        {
            // Zeroes both rows and then drops every listener, so later changes notify nobody until
            // listeners are added again.
            _values[MAX, lIdx] =
            _values[CUR, lIdx] = 0;
        }
        resetListeners();
    }
    
    public bool haveToClampMaxCapacity(EResource res)
    {
        // Every resource except ENERGY is clamped to its maximum in setCurrentValue and
        // modifyCurrentValue.
        return res != EResource.ENERGY;
    }
}
