using System;
using EvtaDor.Quality;

/// <summary>
/// One row of the "card_quality_properties" table, named after an EQuality value. ElementTier is
/// the tier of the cards (UnitModel/SpellModel ElementTier) that have this quality.
/// </summary>
[Serializable]
public class CardQualityModel : BaseModel<CardQualityModel>
{
    public string Name;
    public int ElementTier;
    public float RarityFactor;
    public int MagicDustRefund;
    public int CardMaxCapTierAbove;
    public int CardMaxCapFinal;

    //------------------------------------------------------------------------
    /// <summary>
    /// Quality row of the card of a unit, hero or spell, found by its tier; null when the card is
    /// not a unit or spell or no quality has its tier.
    /// </summary>
    private static CardQualityModel getByCard(TID card)
    {
        int tier;
        UnitModel unit = UnitModel.getByTID(card, 1);
        if (unit != null)
        {
            tier = unit.ElementTier;
        }
        else
        {
            SpellModel spell = SpellModel.getByTID(card, 1);
            if (spell == null)
            {
                return null;
            }
            tier = spell.ElementTier;
        }

        CardQualityModel[] rows = getAllExcelRows();
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            if (rows[i].ElementTier == tier)
            {
                return rows[i];
            }
        }

        return null;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The word for the quality of a card ("Common", "Rare", ...), in the player's language.
    /// </summary>
    public static string getTypeCardText(TID card)
    {
        CardQualityModel quality = getByCard(card);
        string qualityName = quality != null ? quality.Name : EQuality.Common.ToString();

        return TextModel.findByNameAndReplaceLbs("TID_WORD_" + qualityName.ToUpper());
    }
}
