using System;
using System.Collections.Generic;

/// <summary>
/// One row of the "billing_packages" table: a package sold in the store (BillingPackageID is its
/// store product id, USD its price in whole dollars). Rows with an ExpiryTimeSec are the special
/// offers that ShopOffers shows when the attack energy is empty; their Name is a TID member name.
/// MarkedDownPrice names the row (Name or BillingPackageID) whose price is shown struck through.
/// </summary>
[Serializable]
public class BillingShopModel : BaseModel<BillingShopModel>
{
    public string Name;
    public string BillingPackageID;
    public int USD;
    public int Diamonds;
    public int AttackEnergy;
    public int AttackEnergyCapacity;
    public int BonusPercentage;
    public string MarkedDownPrice;
    public string OfferBigIconExportName;
    // offers
    public int Priority;
    public int ExpiryTimeSec;
    public int DelayToStartOfferSec;
    public int OfferPopUpIntervalTimeSec;
    public int ShowOfferIfEnergyCapacityLessOrEqual;
    public bool ShowOnlyAtAttackEnergyZero;
    public bool ShowOnlyAtZeroRecentDefenses;

    //------------------------------------------------------------------------
    /// <summary>
    /// The row with the given Name or, when alsoByPackageID is set and no Name matches, the row
    /// sold as that store product. Null when none.
    /// </summary>
    public static BillingShopModel FindByName(string value, bool alsoByPackageID)
    {
        BillingShopModel model = FindByName(value, 1);
        if (model != null || !alsoByPackageID)
        {
            return model;
        }

        BillingShopModel[] rows = getAllExcelRows();
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            if (rows[i].BillingPackageID == value)
            {
                return rows[i];
            }
        }

        return null;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The offers at the highest price below the given one (one price step down). Empty when no
    /// offer is cheaper.
    /// </summary>
    public static List<BillingShopModel> getOffersWithOnePriceBelow(int price)
    {
        int best = -1;
        BillingShopModel[] rows = getAllExcelRows();
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            if (rows[i].isOffer() && rows[i].USD < price && rows[i].USD > best)
            {
                best = rows[i].USD;
            }
        }

        return getOffersAtPrice(best);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The offers at the lowest price above the given one (one price step up). Empty when no
    /// offer is dearer.
    /// </summary>
    public static List<BillingShopModel> getOffersWithOnePriceAbove(int price)
    {
        int best = int.MaxValue;
        BillingShopModel[] rows = getAllExcelRows();
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            if (rows[i].isOffer() && rows[i].USD > price && rows[i].USD < best)
            {
                best = rows[i].USD;
            }
        }

        return getOffersAtPrice(best);
    }

    //------------------------------------------------------------------------
    private static List<BillingShopModel> getOffersAtPrice(int price)
    {
        List<BillingShopModel> offers = new List<BillingShopModel>();
        BillingShopModel[] rows = getAllExcelRows();
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            if (rows[i].isOffer() && rows[i].USD == price)
            {
                offers.Add(rows[i]);
            }
        }

        return offers;
    }

    //------------------------------------------------------------------------
    private bool isOffer()
    {
        return ExpiryTimeSec > 0;
    }
}
