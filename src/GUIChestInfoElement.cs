/*
 * Fills one chest info panel; init must run before updateData. init caches the child text and
 * image components by path. updateData writes a chest's name, sprite, card and dust counts, and
 * the chance of each rarity. The chances come from the main player's chest card system, are
 * weighted by the chest's per-rarity factors for the player's current league, and are then scaled
 * to percentages.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;
using System.Collections.Generic;

public class GUIChestInfoElement : MonoBehaviour
{
	TextMeshProUGUI _chestNameText;
	Image _chestImage;
	GUIChestItem _chestItem;

	TextMeshProUGUI _cardsAmountText;
	TextMeshProUGUI _dustAmountText;
	TextMeshProUGUI _commonAmountText;
	TextMeshProUGUI _rareAmountText;
	TextMeshProUGUI _epicAmountText;
	TextMeshProUGUI _legendaryAmountText;

	GameObject _epicObj;
	GameObject _legendaryObj;

	public void init()
	{
		_chestNameText = transform.Find("ChestNameText").GetComponent<TextMeshProUGUI>();
		_chestImage = transform.Find("ChestImage").GetComponent<Image>();	

		_cardsAmountText = transform.Find("PropertiesBG/Cards/CardText").GetComponent<TextMeshProUGUI>();
		_dustAmountText = transform.Find("PropertiesBG/Dust/DustText").GetComponent<TextMeshProUGUI>();
		_commonAmountText = transform.Find("PropertiesBG/Chances/Common/AmountText").GetComponent<TextMeshProUGUI>();
		_rareAmountText = transform.Find("PropertiesBG/Chances/Rare/AmountText").GetComponent<TextMeshProUGUI>();
		_epicAmountText = transform.Find("PropertiesBG/Chances/Epic/AmountText").GetComponent<TextMeshProUGUI>();
		_legendaryAmountText = transform.Find("PropertiesBG/Chances/Legendary/AmountText").GetComponent<TextMeshProUGUI>();

		_epicObj = transform.Find("PropertiesBG/Chances/Epic").gameObject;
		_legendaryObj = transform.Find("PropertiesBG/Chances/Legendary").gameObject;
	}

	public void updateData(ChestProbabilityModel chestModel)
	{
		LeaguesModel league = Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().getCurrent();

		_chestNameText.text = ChestProbabilityModel.getChestName(chestModel);
		_chestImage.sprite = ChestProbabilityModel.getChestSprite(chestModel);
		// Setting native size and then halving it shows the chest sprite at half its pixel
		// dimensions.
		_chestImage.SetNativeSize();
		_chestImage.rectTransform.sizeDelta *= 0.5f;

		_cardsAmountText.text = chestModel.Cards.ToString();
		_dustAmountText.text = chestModel.MagicDust.ToString();

		_chestNameText.text = ChestProbabilityModel.getChestName(chestModel);
		_chestImage.sprite = ChestProbabilityModel.getChestSprite(chestModel);
		_cardsAmountText.text = chestModel.Cards.ToString();
		_dustAmountText.text = chestModel.MagicDust.ToString();

		// dicCards must hold the Common, Rare, Epic and Legendary keys, or the lookups below
		// throw. Each list's count is passed as the number of possible cards of that rarity.
		Dictionary<string, List<ChestPropertiesCardsAndRemaining>> dicCards = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().calculateCardsAllPosiblesItems(league);
		ChestCardSystem chestCardSystem = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem();

		float commonProb = chestCardSystem.getProbabilityFor("Common", dicCards["Common"].Count, chestModel.ChestCommonFactor);
		float rareProb = chestCardSystem.getProbabilityFor("Rare", dicCards["Rare"].Count, chestModel.ChestRareFactor);
		float epicProb = chestCardSystem.getProbabilityFor("Epic", dicCards["Epic"].Count, chestModel.ChestEpicFactor);
		float legendaryProb = chestCardSystem.getProbabilityFor("Legendary", dicCards["Legendary"].Count, chestModel.ChestLegendaryFactor);

		// Normalizing by the sum makes the four shares add up to 100: raw 6, 3, 1 and 0 give 60,
		// 30, 10 and 0 percent.
		float total = commonProb + rareProb + epicProb + legendaryProb;

		commonProb = commonProb * 100.0f / total;
		rareProb = rareProb * 100.0f / total;
		epicProb = epicProb * 100.0f / total;
		legendaryProb = legendaryProb * 100.0f / total;

		// The "00.00" format pads to at least two integer digits, so 5.5 shows as "05.50" and 100
		// shows as "100.00".
		_commonAmountText.text = commonProb.ToString("00.00") + "%";
		_rareAmountText.text = rareProb.ToString("00.00") + "%";

		// Epic and legendary rows are hidden when their share is not positive; common and rare
		// rows always show.
		if(epicProb > 0)
		{
			_epicObj.SetActive(true);
			_epicAmountText.text = epicProb.ToString("00.00") + "%";
		}
		else
			_epicObj.SetActive(false);
		
		if(legendaryProb > 0)
		{
			_legendaryObj.SetActive(true);
			_legendaryAmountText.text = legendaryProb.ToString("00.00") + "%";
		}
		else
			_legendaryObj.SetActive(false);
	}
}
