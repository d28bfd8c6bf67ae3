/*
 * Drives the purchase panel for a single card in the chest shop, where cards are bought with magic
 * dust. updateData fills the card's name, type, progress bar and image, then calls checkButtons.
 * checkButtons computes the prices, the largest allowed batch, and the block and shortfall flags
 * that the two click handlers read. When dust is short, a confirmation dialog offers to buy the
 * missing dust with gems; on accept it spends them, credits the dust, notifies the server,
 * recomputes the buttons and re-runs the click that opened it. The card purchases themselves are
 * delegated to the owning GUIChestShop.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIChestShopBuyingCards : MonoBehaviour
{

    GUIChestShop _guiChestShop;

    TextMeshProUGUI _magicDustAmountText;
    TextMeshProUGUI _availableAmountText;
    TextMeshProUGUI _cardTypeText;
    TextMeshProUGUI _cardNameText;
    TextMeshProUGUI _cardQualityText;
    TextMeshProUGUI _cardBarText;
    Image _cardBar;
    Image _unitImage;
    Image _heroImage;
    Image _bgImage;
    UIButton _buy1Button;
    TextMeshProUGUI _buy1Price;
    TextMeshProUGUI _buy1Text;
    UIButton _buyXButton;
    TextMeshProUGUI _buyXPrice;
    TextMeshProUGUI _buyXText;

    /// <summary>
    /// Flags set by checkButtons. Block means the player already holds at least the allowed card
    /// count; NotResource means the magic dust held is below the price.
    /// </summary>
    bool _buy1Block;
    bool _buyXBlock;
    bool _buy1NotResource;
    bool _buyXNotResource;

    ICommonModel _cardItem;
    int _gems;
    /// <summary>
    /// Dust held minus price. A negative value is the shortfall, which is passed negated to the
    /// dust dialog.
    /// </summary>
    int _missingMagicDustForBuy1;
    int _missingMagicDustForBuyX;
    /// <summary>
    /// Batch size for the buy-X button: the smaller of the room left under the card limit and the
    /// cards on offer.
    /// </summary>
    int _maxCanBuy;
    int _availableAmountCard;
    /// <summary>
    /// Click handler that opened the dust dialog, replayed once the dust has been bought.
    /// </summary>
    GUIConfirmationDialog.AcceptButton _answerConfimationDialogMethod;
    int _magicDustNeeded;
    /// <summary>
    /// While true, both buy handlers ignore clicks.
    /// </summary>
    bool _hiding;

    public void init(GUIChestShop guiChestShop)
    {
        _guiChestShop = guiChestShop;
        _magicDustAmountText = gameObject.transform.Find("MagicDust/CardBarText").GetComponent<TextMeshProUGUI>();
        _availableAmountText = gameObject.transform.Find("CardsAvailableAmount").GetComponent<TextMeshProUGUI>();
        _cardTypeText = gameObject.transform.Find("CardData/CardTypeHeader").GetComponent<TextMeshProUGUI>();
        _cardNameText = gameObject.transform.Find("CardData/CardName").GetComponent<TextMeshProUGUI>();
        _cardQualityText = gameObject.transform.Find("CardData/CardQuality").GetComponent<TextMeshProUGUI>();
        _cardBarText = gameObject.transform.Find("CardData/Bar/CardBarText").GetComponent<TextMeshProUGUI>();
        _cardBar = gameObject.transform.Find("CardData/Bar/Bar").GetComponent<Image>();
        _unitImage = gameObject.transform.Find("CardUnit/UnitImage").GetComponent<Image>();
        _heroImage = gameObject.transform.Find("CardUnit/HeroImage").GetComponent<Image>();
        _bgImage = gameObject.transform.Find("CardUnit/BG").GetComponent<Image>();
        _buy1Button = gameObject.transform.Find("Buy1Button").GetComponent<UIButton>();
        _buy1Price = gameObject.transform.Find("Buy1Button/AmountText").GetComponent<TextMeshProUGUI>();
        _buy1Text = gameObject.transform.Find("Buy1Button/Text").GetComponent<TextMeshProUGUI>();
        _buyXButton = gameObject.transform.Find("BuyXButton").GetComponent<UIButton>();
        _buyXPrice = gameObject.transform.Find("BuyXButton/AmountText").GetComponent<TextMeshProUGUI>();
        _buyXText = gameObject.transform.Find("BuyXButton/Text").GetComponent<TextMeshProUGUI>();
        // The panel starts hidden until open is called.
        gameObject.SetActive(false);
    }

    public void open()
    {
        gameObject.SetActive(true);
        _hiding = false;
    }

    public void hideDelayed()
    {
        _hiding = true;
        hide();
    }

    public void hide()
    {
        gameObject.SetActive(false);
        _hiding = false;
    }

    public void updateData(int availableAmountCard, ICommonModel cardItem)
    {
        _hiding = false;
        var chestCardSystem = DataPersistent.Instance.getMainPlayer().getChestCardSystem();
        _cardItem = cardItem;
        _availableAmountCard = availableAmountCard;
        updateMagicDustAmount();

        _availableAmountText.text = "x" + _availableAmountCard;
        _cardTypeText.text = CardQualityModel.getTypeCardText(cardItem.getTID());
        _cardNameText.text = TextModel.findByNameAndReplaceLbs(cardItem.getNameTID());
        int currentCardsAmount = chestCardSystem.getCurrentCards(cardItem);
        float requireCardsAmount = 0;
        ResearchInfo playerResearchInfo = DataPersistent.Instance.getMainPlayer().getResearchInfo();
        // The level comes from research info. An item under research counts one level higher, so
        // the bar targets the level after that one.
        int itemLevel = (int)playerResearchInfo.getLevel(cardItem.getTID());
        if (playerResearchInfo.getResearchingTID() == cardItem.getTID())
        {
            itemLevel++;
        }
        // Example: level 2 and currently researching gives itemLevel 3, so the requirement is read
        // from level 4. At level 0 the base model's requirement is used.
        if (itemLevel <= 0)
            requireCardsAmount = cardItem.getCardsReq();
        else
            requireCardsAmount =  cardItem.getCMLevel(itemLevel+1).getCardsReq();
        _cardBarText.text = currentCardsAmount + "/" + requireCardsAmount;

        // requireCardsAmount is a float, so this is not integer division. With 6 of 10 cards the
        // bar fills 0.6 and stays orange; at 10 or more it turns green.
        _cardBar.fillAmount = currentCardsAmount / requireCardsAmount;
        if (_cardBar.fillAmount >= 1) {
            _cardBar.color =  ColorExtensions.green;
        } else {
            _cardBar.color = ColorExtensions.CardBarOrange;
        }

        // Heroes and units use separate image slots, and only the matching one is shown.
        if (cardItem.getTID().isHero())
        {
            _unitImage.gameObject.SetActive(false);
            _heroImage.gameObject.SetActive(true);
            _heroImage.sprite = cardItem.getUISprite();
        } else
        {
            _heroImage.gameObject.SetActive(false);
            _unitImage.gameObject.SetActive(true);
            _unitImage.sprite = cardItem.getUISprite();
        }

        checkButtons();
    }

    private void updateMagicDustAmount()
    {
        int dustAmount = DataPersistent.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(TID.TID_MAGIC_DUST);
        _magicDustAmountText.text = dustAmount.ToString();
    }

    private void checkButtons()
    {
        int currentMagicDust = DataPersistent.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(TID.TID_MAGIC_DUST);
        int currentCardAmounts = DataPersistent.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(_cardItem);
        int priceNeeded = _guiChestShop.getMagicDustCost(_cardItem);
        int limitAllowCards = DataPersistent.Instance.getMainPlayer().getChestCardSystem().getMaxAllowCards(_cardItem);

        // Example: 30 dust and a price of 50 leave -20, so the price turns red and the buy-1 click
        // will offer to buy 20 dust.
        _missingMagicDustForBuy1 = currentMagicDust - priceNeeded;
        if (_missingMagicDustForBuy1 < 0)
        {
            _buy1Price.color = ColorExtensions.lightRed;
            _buy1NotResource = true;
        }
        else
        {
            _buy1Price.color = UnityEngine.Color.white;
            _buy1NotResource = false;
        }
        _buy1Price.text = priceNeeded.ToString();


        var missing = new KeyValuePair<string, string>("<count>", "1");
        _buy1Text.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BUY_AMOUNT, missing);

        // Block only greys the button. The click handler still runs and shows the limit message.
        _buy1Block = (currentCardAmounts >= limitAllowCards);
        if (_buy1Block)
        {
            _buy1Button.image.color = UnityEngine.Color.gray;
        }
        else
        {
            _buy1Button.image.color = UnityEngine.Color.white;
        }

        // Example: a limit of 10 with 7 held and 5 on offer gives 3. At 50 dust each the button
        // shows 150, and holding 100 dust leaves a shortfall of 50. A result of zero or less hides
        // the button.
        _maxCanBuy = Mathf.Min((limitAllowCards - currentCardAmounts), _availableAmountCard);
        if (_maxCanBuy <= 0)
        {
            _buyXButton.gameObject.SetActive(false);
        }
        else
        {
            _buyXButton.gameObject.SetActive(true);
            _missingMagicDustForBuyX = currentMagicDust - priceNeeded * _maxCanBuy;
            if (_missingMagicDustForBuyX < 0)
            {
                _buyXPrice.color = ColorExtensions.lightRed;
                _buyXNotResource = true;
            }
            else
            {
                _buyXPrice.color = UnityEngine.Color.white;
                _buyXNotResource = false;
            }
            _buyXPrice.text = (priceNeeded * _maxCanBuy).ToString();
            missing = new KeyValuePair<string, string>("<count>", _maxCanBuy.ToString());
            _buyXText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BUY_AMOUNT, missing);

            _buyXBlock = (currentCardAmounts >= limitAllowCards);
            if (_buyXBlock)
            {
                _buyXButton.image.color = UnityEngine.Color.gray;
            }
            else
            {
                _buyXButton.image.color = UnityEngine.Color.white;
            }
        }
    }

    public void clickInCancel()
    {
        hide();
    }

    public void clickInBuyOneCards()
    {
        // The checks run in order: hiding, card limit, then dust. Only when all three pass is the
        // purchase handed to the shop.
        if (_hiding)
            return;
        if (_buy1Block)
        {
            BothGUIManager.Instance.showMessage(TID.TID_TEXT_CARD_SHOP_CANNOT_BUY_MORE_CARD, UnityEngine.Color.red);
            return;
        }

        if (_buy1NotResource)
        {
            // Passes this handler itself so it can be replayed once the missing dust is bought.
            openConfirmationDialogToBuyDust(clickInBuyOneCards, -_missingMagicDustForBuy1);
            return;
        }


        _guiChestShop.buyOneCard(_cardItem);
    }

    public void clickInBuyXCards()
    {
        if (_hiding)
            return;
        if (_buyXBlock)
        {
            BothGUIManager.Instance.showMessage(TID.TID_TEXT_CARD_SHOP_CANNOT_BUY_MORE_CARD, UnityEngine.Color.red);
            return;
        }
        if (_buyXNotResource)
        {
            openConfirmationDialogToBuyDust(clickInBuyXCards, -_missingMagicDustForBuyX);
            return;
        }
        // Buys the batch size computed by the last checkButtons call.
        _guiChestShop.buyXCard(_cardItem, _maxCanBuy);
    }

    private void openConfirmationDialogToBuyDust(GUIConfirmationDialog.AcceptButton answerMethod, int magicDustNeeded)
    {
        // The gem cost is computed once and kept in _gems, which the dialog reads through getGems
        // for its button amount.
        _gems = DataPersistent.Instance.getMainPlayer().getResourceManager().gemsForMagicDust(magicDustNeeded);
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.oneButton = true;
        info.headerText = TID.TID_BUY_MISSING_MAGIC_DUST_HEADER;
        info.mainText = TID.TID_BUY_MISSING_MAGIC_DUST;
        _answerConfimationDialogMethod = answerMethod;
        _magicDustNeeded = magicDustNeeded;

        // Accepting runs buyMagicDustAndBuyCards, which uses the handler and dust amount stored
        // above.
        info.acceptMethod = buyMagicDustAndBuyCards;
        info.buttonAmountMethod = getGems;
        BothGUIManager.Instance.showConfirmationDialog(info);
    }

    private void buyMagicDustAndBuyCards()
    {
        // If the gems are spent, the dust is credited locally and the same amount is sent to the
        // server. checkButtons then recomputes the flags before the stored click handler runs
        // again, so that click sees the new balance. If spending fails, all dialogs are hidden.
        if (GUIManager.Instance.spendGems(_gems, null))
        {
            DataPersistent.Instance.getMainPlayer().getChestCardSystem().modifyCardsAmount(TID.TID_MAGIC_DUST, _magicDustNeeded);
            sendCommand();
            checkButtons();
            _answerConfimationDialogMethod();
        }
        else
        {
            GUIManager.Instance.hideAllDialogs(false);
        }
    }

    private void sendCommand()
    {
        // The command carries the dust amount as its single string argument.
        int amount = _magicDustNeeded;
        Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.BuyMagicDust, new string[] {amount.ToString()});
    }

    private int getGems()
    {
        return _gems;
    }

}
