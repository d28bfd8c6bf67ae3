/*
 * Holds per-league card-shop settings and turns the league's row, found by its name, into the
 * three chest offers, each paired with its cost-type string in slot order one to three.
 */
using System.Collections.Generic;

[System.Serializable]
public class CardsShopModel : BaseModel<CardsShopModel>
{
    public string Name;
    public string ChestOfferOne;
    public string CostTypeOne;
    public string ChestOfferTwo;
    public string CostTypeTwo;
    public string ChestOfferThree;
    public string CostTypeThree;
    public int MagicDustToBeSold;
    public int CardsOfferExpireHours;
    public int CardsSaleSlots;

    public float CommonProb;
    public float RareProb;
    public float EpicProb;
    public float LegendaryProb;

    public int GuaranteeCommon;
    public int GuaranteeRare;
    public int GuaranteeEpic;
    public int ShopMaxAvailableCardsCommon;
    public int ShopMaxAvailableCardsRare;
    public int ShopMaxAvailableCardsEpic;
    public int ShopMaxAvailableCardsLegendary;

    /// <summary>
    /// String labels for the two cost types, whose values equal their constant names.
    /// </summary>
    public const string MagicDustCost = "MagicDustCost";
    public const string GemCost = "GemCost";

    /// <summary>
    /// The list always has three entries: the key is the chest offer and the value is its cost
    /// type.
    /// </summary>
    public static List<KeyValuePair<string, string>> getChestByLeague(string league)
    {
        CardsShopModel cardShopModel = BaseModel<CardsShopModel>.FindByName(league);
        return new List<KeyValuePair<string, string>>(3)
        {
            new KeyValuePair<string, string>(cardShopModel.ChestOfferOne, cardShopModel.CostTypeOne),
            new KeyValuePair<string, string>(cardShopModel.ChestOfferTwo, cardShopModel.CostTypeTwo),
            new KeyValuePair<string, string>(cardShopModel.ChestOfferThree, cardShopModel.CostTypeThree),
        };
    }
}
