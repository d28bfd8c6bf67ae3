/// <summary>
/// Describes a reward cart row: flags for which resources it holds, a lifetime split into days,
/// hours and minutes, and a static picker that maps reward amounts to a cart row.
/// </summary>
[System.Serializable]
public class CartModel : BaseModel<CartModel>
{
    public string Name;
    public TID TID;
    public string ExportName;
    public string ExportNameBase;
    public int LifeTimeD;
    public int LifeTimeH;
    public int LifeTimeM;
    public bool ContainsGold;
    public bool ContainsFood;
    public bool ContainsGem;
    public bool ContainsStones;
    public string LootItem;
    public bool ContainsSupportArmy;

    public bool hasGoldReward()
    {
        return ContainsGold;
    }

    public bool hasFoodReward()
    {
        return ContainsFood;
    }

    public bool hasGemsReward()
    {
        return ContainsGem;
    }

    public bool hasStonesReward()
    {
        return ContainsStones;
    }

    /// <summary>
    /// Sums days, hours and minutes after each is converted by its TimeUtils helper, so any of the
    /// three parts may be zero.
    /// </summary>
    public double getLifeTimeSec()
    {
        double lifetime = TimeUtils.day2Sec(LifeTimeD)
                 + TimeUtils.hour2Sec(LifeTimeH)
                 + TimeUtils.min2Sec(LifeTimeM);
        return lifetime;
    }

    /// <summary>
    /// Every branch with a positive reward returns the same TID_RESOURCE_KART row, so branch order
    /// only matters for the empty case. When all four rewards are 0 or less, a warning is logged
    /// and null is returned, which callers must handle.
    /// </summary>
    public static CartModel getCartModel(int goldReward, int foodReward, int gemsReward, int stonesReward)
    {
        CartModel cart = null;
        // done this way so we use already exported resources. If we get new resources make sure we update this accordingly
        if (goldReward > 0 && foodReward > 0 && gemsReward > 0)
        {
            cart = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
        }
        else if (goldReward > 0 && foodReward > 0)
        {
            cart = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
        }
        else if (goldReward > 0)
        {
            cart = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
        }
        else if (foodReward > 0)
        {
            cart = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
        }
        else if (stonesReward > 0 || gemsReward > 0)
        {
            cart = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Cart Model not specified. Maybe has empty resource?");
        }
        return cart;
    }

    /// <summary>
    /// Only the four resource flags count; LootItem and ContainsSupportArmy never make this true.
    /// </summary>
    public bool containsResource()
    {
        return (ContainsGold
                 || ContainsFood
                 || ContainsGem
                 || ContainsStones);
    }
}
