/*
 * Fills one card-offer tile in the chest shop and forwards taps on it to the shop. init keeps the
 * card model, its dust price and the shop, and finds the tile's child widgets. updateData is then
 * called with the count on offer to draw the card's progress bar, image, and quantity and price or
 * a sold-out label. getAmount and getModel let the shop read back what the tile shows, and click
 * stops a sold-out tile with a message.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIChestShopCardOffer : MonoBehaviour
{

    Image _cardQualityImage;
    Image _cardUnitImage;
    Image _cardHeroImage;
    TextMeshProUGUI _cardAmount;
    TextMeshProUGUI _currentCardsAmount;
    Image _currentCardsBar;
    TextMeshProUGUI _cardMagicCostPriceText;
    TextMeshProUGUI _soldOutText;

    ICommonModel _model;
    int _amount;
    bool _soldOut;
    int _magicDustCost;
    GUIChestShop _chestShop;

    public void init(GUIChestShop chestShop, ICommonModel cardModel, int magicDustCost)
    {
        _model = cardModel;
        _magicDustCost = magicDustCost;
        _chestShop = chestShop;
        _cardQualityImage = gameObject.transform.Find("BG").GetComponent<Image>();
        _cardUnitImage = gameObject.transform.Find("BG/UnitImage").GetComponent<Image>();
        _cardHeroImage = gameObject.transform.Find("BG/HeroImage").GetComponent<Image>();
        _cardAmount = gameObject.transform.Find("BG/Amount").GetComponent<TextMeshProUGUI>();
        _currentCardsAmount = gameObject.transform.Find("BG/Cards/Text").GetComponent<TextMeshProUGUI>();
        _currentCardsBar = gameObject.transform.Find("BG/Cards/Bar").GetComponent<Image>();
        _cardMagicCostPriceText = gameObject.transform.Find("BG/Cost/Text").GetComponent<TextMeshProUGUI>();
        _soldOutText = gameObject.transform.Find("BG/SoldOutText").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(int amount)
    {
        _amount = amount;
        // A count of zero or less marks the tile as sold out.
        _soldOut = _amount <= 0;
        _cardQualityImage.color = Color.white;

        ResearchInfo researchInfo = DataPersistent.Instance.getMainPlayer().getResearchInfo();
        int playerCurrentLevelForItemAvailable = (int)researchInfo.getLevel(_model.getTID());
        // The level is clamped to at least 1 and read before the research bump below. The image
        // and card count therefore come from the current level, while the requirement may use a
        // later one.
        ICommonModel currentLevelItem = _model.getCMLevel(Mathf.Max(1, playerCurrentLevelForItemAvailable));
        if (researchInfo.getResearchingTID() == _model.getTID())
        {
            playerCurrentLevelForItemAvailable++;
        }
        int currentCards = DataPersistent.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(currentLevelItem.getTID());
        int requireCards = currentLevelItem.getCardsReq();
        // At the last level, the current level's own requirement is kept. Below it, level 1 items
        // keep the base requirement until the player has the item, then use the next level's;
        // higher levels always use the next level's. Example: level 3 under research becomes 4, so
        // the bar reads level 5's requirement.
        if (currentLevelItem.getLevel() < currentLevelItem.getLastLevel().getLevel())
        {
            if (currentLevelItem.getLevel() <= 1)
            {
                if (playerCurrentLevelForItemAvailable > 0)
                {
                    requireCards = currentLevelItem.getCMLevel(playerCurrentLevelForItemAvailable + 1).getCardsReq();
                }
            } else
            {
                requireCards = currentLevelItem.getCMLevel(playerCurrentLevelForItemAvailable + 1).getCardsReq();
            }
        }
        _currentCardsAmount.text = currentCards + "/" + requireCards;
        // The cast to float avoids integer division; for example, 4 of 8 cards fills 0.5.
        _currentCardsBar.fillAmount = (currentCards / (float)requireCards);
        if (_currentCardsBar.fillAmount >= 1)
        {
            _currentCardsBar.color = ColorExtensions.green;
        }
        else
        {
            _currentCardsBar.color = ColorExtensions.CardBarOrange;
        }

        if (currentLevelItem.getTID().isHero())
        {
            _cardHeroImage.gameObject.SetActive(true);
            _cardHeroImage.sprite = currentLevelItem.getUISprite();
            _cardUnitImage.gameObject.SetActive(false);
        } else
        {
            _cardUnitImage.gameObject.SetActive(true);
            _cardUnitImage.sprite = currentLevelItem.getUISprite();
            _cardHeroImage.gameObject.SetActive(false);
        }

        if (!_soldOut)
        {
            // The activeSelf checks skip SetActive calls when a widget is already in the wanted
            // state.
            if (!_cardAmount.gameObject.activeSelf)
            {
                _cardAmount.gameObject.SetActive(true);
            }
            if (!_cardMagicCostPriceText.gameObject.activeSelf)
            {
                _cardMagicCostPriceText.gameObject.SetActive(true);
            }
            if (_soldOutText.gameObject.activeSelf)
            {
                _soldOutText.gameObject.SetActive(false);
            }
            _cardAmount.text = "x" + amount.ToString();
            _cardMagicCostPriceText.text = _magicDustCost.ToString();
        }
        else
        {
            if (_cardAmount.gameObject.activeSelf)
            {
                _cardAmount.gameObject.SetActive(false);
            }
            if (_cardMagicCostPriceText.gameObject.activeSelf)
            {
                _cardMagicCostPriceText.gameObject.SetActive(false);
            }
            if (!_soldOutText.gameObject.activeSelf)
            {
                _soldOutText.gameObject.SetActive(true);
            }
        }
    }

    public int getAmount()
    {
        return _amount;
    }

    public ICommonModel getModel()
    {
        return _model;
    }

    public void click()
    {
        if (_soldOut)
        {
            BothGUIManager.Instance.showMessage(TID.TID_BUY_CARD_SOLD_OUT, UnityEngine.Color.red);
            return;
        }
        // The shop receives the tile itself and reads its model and amount through the getters.
        _chestShop.clickInShopItem(this);
    }
}
