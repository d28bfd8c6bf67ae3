using System;
using System.Collections.Generic;
using EvtaDor.Quality;


[Serializable]
public class ChestProperties
{
    public ChestSequenceQuality chestQuality;
    public EChestGetBy getBy;
    public EQuality chestQuestQuality;
    public string chestSize;
    public int fixDust;
    public int tier = 1;
    public ChestPropertiesItemsQualities[] itemsQualities;
    public TID[] removingCards;
    public ChestPropertiesItemsChoosen[] cardsChoosen;
    public Dictionary<string, List<ChestPropertiesCardsAndRemaining>> unitsCardsAndRemaining;
    public ChestProbabilityModel model;
    public List<ChestPropertiesInfoDebug> DEBUG_REMAINING_CARDS;
    public string DEBUG_LEAGUE;

    public ChestProperties()
    {
        this.itemsQualities = new ChestPropertiesItemsQualities[4];
        this.getBy = EChestGetBy.Normal;
        this.chestQuestQuality = EQuality.Size;
    }
}

[Serializable]
public class ChestPropertiesItemsChoosen // query faster
{
    public List<ICommonModel> units;
    public List<int> numberCards;
    public List<float> percentage;
    public float totalPercentage;
    public List<int> cardsToDust;
    public int totalDust;

    public ChestPropertiesItemsChoosen()
    {
        this.units = new List<ICommonModel>();
        this.percentage = new List<float>();
        this.numberCards = new List<int>();
        this.cardsToDust = new List<int>();
    }

    public void addUnitAndCardAmount(ICommonModel model, int cardAmount)
    {
        this.addUnitAndPercentage(model, 0);
        this.numberCards[this.numberCards.Count - 1] = cardAmount;
    }

    public void addUnitAndPercentage(ICommonModel model, float newPercentage)
    {
        this.units.Add(model);
        this.percentage.Add(newPercentage);
        this.numberCards.Add(0);
        this.cardsToDust.Add(0);
        this.totalPercentage += newPercentage;
    }
}

[Serializable]
public class ChestPropertiesItemsQualities
{
    public EQuality quality;
    public int numberTypeCards;
    public int numberCards;

    public ChestPropertiesItemsQualities(EQuality qualityCards, int numberTypeCardsTotal, int numberCardsTotal)
    {
        this.numberTypeCards = numberTypeCardsTotal;
        this.quality = qualityCards;
        this.numberCards = numberCardsTotal;
    }
}

[Serializable]
public class ChestPropertiesCardsAndRemaining
{
    public ICommonModel commonModel;
    public float probability;
    public int remainingCards;
    public int totalCards;
    public bool usedInLastBattles;

    /// <summary>
    /// Makes the entry of a card from the row of the card at its tier limit (the highest level the player may collect
    /// cards for); any other level row of the card gives null, so that each card has one entry. totalCards is what
    /// all the levels up to that tier take. Which qualities a chest of the league gives is in chest_probability, so
    /// the league is not read here.
    /// </summary>
    public static void Init(ref ChestPropertiesCardsAndRemaining cardAndRemaining, int tierLimit, ICommonModel commonModel, LeaguesModel leagueModel)
    {
        if (commonModel == null || commonModel.getLevel() != tierLimit)
        {
            cardAndRemaining = null;
            return;
        }

        cardAndRemaining = new ChestPropertiesCardsAndRemaining();
        cardAndRemaining.commonModel = commonModel;
        for (int level = 1; level <= tierLimit; level++)
        {
            cardAndRemaining.totalCards += commonModel.getCMLevel(level).getCardsReq();
        }
    }
}

[Serializable]
public class ChestPropertiesInfoDebug
{
    public TID typeTID;
    public ICommonModel type;
    public int number;

    public ChestPropertiesInfoDebug(TID typeTIDUnit, ICommonModel typeUnit, int numberUnit)
    {
        this.typeTID = typeTIDUnit;
        this.type = typeUnit;
        this.number = numberUnit;
    }
}
