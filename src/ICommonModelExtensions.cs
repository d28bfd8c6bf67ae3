/*
 * What the chest card rolls (ChestCardSystem) ask of a unit or spell model besides ICommonModel itself: the kind of
 * card it is and its rarity. The rarity is the Name (an EQuality name) of the card_quality_properties row whose
 * ElementTier is the model's; a model without a matching row, or one that is no card, is Common.
 */
using System;
using EvtaDor.Quality;

public static class ICommonModelExtensions
{
	public static TRType getType(this ICommonModel model)
	{
		UnitModel unit = model as UnitModel;
		if (unit != null)
		{
			return unit.UnitType == "Attack" ? TRType.TROOP : TRType.CARD;
		}
		if (model is SpellModel)
		{
			return TRType.SPELL;
		}
		return TRType.NONE;
	}

	// "Common", "Rare", "Epic" or "Legendary"
	public static string getRarity(this ICommonModel model)
	{
		int tier;
		UnitModel unit = model as UnitModel;
		SpellModel spell = model as SpellModel;
		if (unit != null)
		{
			tier = unit.ElementTier;
		}
		else if (spell != null)
		{
			tier = spell.ElementTier;
		}
		else
		{
			return EQuality.Common.ToString();
		}

		CardQualityModel[] rows = CardQualityModel.getAllExcelRows();
		for (int i = 0; rows != null && i < rows.Length; i++)
		{
			if (rows[i].ElementTier != tier)
			{
				continue;
			}
			EQuality quality;
			if (Enum.TryParse(rows[i].Name, out quality) && quality != EQuality.Size)
			{
				return quality.ToString();
			}
		}
		return EQuality.Common.ToString();
	}
}
