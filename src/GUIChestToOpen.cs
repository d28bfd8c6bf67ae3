/*
 * Shows the details of a single chest item and the buttons to open or buy it. updateData moves the
 * item onto the chest anchor and writes the chest name, image, card and dust amounts and the
 * normalised rarity chances. It then either allows input at once or fades the panel in after a
 * delay. It hides every button and re-enables the set that fits the chest's source: cancel, open
 * and gem bonus for quest chests; cancel and a gem or magic dust price button for bought chests;
 * the centre open button otherwise. The click handlers share the _canClickButton flag and the
 * cached _chestCost, and each successful path ends in the dialog's showChestOpening.
 */
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIChestToOpen : MonoBehaviour
{
    GUIChestDialog _dialog;
    GUIChestItem _item;
    CanvasGroup _canvasGroup;


	public Transform _chestPos;

    [Header("Times")]
    public float _delayToShowElements;
    public float _timeFadeInElements;
    public float _timeFadeOutWhenOpenChest;

    
    TextMeshProUGUI _chestNameText;

    Image _chestImage;

    TextMeshProUGUI _cardsAmountText;
    TextMeshProUGUI _dustAmountText;
    TextMeshProUGUI _commonAmountText;
    TextMeshProUGUI _rareAmountText;
    TextMeshProUGUI _epicAmountText;
    TextMeshProUGUI _legendaryAmountText;

    GameObject _gemBonus;
    TextMeshProUGUI _gemBonusText;

    GameObject _epicObj;
    GameObject _legendaryObj;
 
    GameObject _openCenterButton;
    GameObject _openButton;
    GameObject _openButtonPayingGems;
    TextMeshProUGUI _openButtonPayingGemsCostText;
    GameObject _openButtonPayingMagicDust;
    TextMeshProUGUI _openButtonPayingMagicDustCostText;
    GameObject _cancelButton;

    /// <summary>
    /// Price of the current bought chest, in gems or magic dust depending on the buy type; it is
    /// set by updateBuyChestGems or updateBuyChestMagicDust and read by the buy and top-up
    /// handlers.
    /// </summary>
    int _chestCost;
    /// <summary>
    /// Input gate. It stays false until the elements are visible and is cleared on the first
    /// accepted click, so one press cannot open or pay twice.
    /// </summary>
    bool _canClickButton;

    bool _chestOpened;

    public void init(GUIChestDialog dialog)
    {
        _dialog = dialog;

        // The faded canvas group is the "CanvasGroup" child, while SetActive acts on this whole
        // object.
        _canvasGroup = transform.Find("CanvasGroup").GetComponent<CanvasGroup>();

        _chestNameText = transform.Find("CanvasGroup/ChestNameText").GetComponent<TextMeshProUGUI>();

        _chestImage = transform.Find("CanvasGroup/ChestImage").GetComponent<Image>();

        _cardsAmountText = transform.Find("CanvasGroup/PropertiesBG/Cards/CardText").GetComponent<TextMeshProUGUI>();
        _dustAmountText = transform.Find("CanvasGroup/PropertiesBG/Dust/DustText").GetComponent<TextMeshProUGUI>();
        _commonAmountText = transform.Find("CanvasGroup/PropertiesBG/Chances/Common/AmountText").GetComponent<TextMeshProUGUI>();
        _rareAmountText = transform.Find("CanvasGroup/PropertiesBG/Chances/Rare/AmountText").GetComponent<TextMeshProUGUI>();
        _epicAmountText = transform.Find("CanvasGroup/PropertiesBG/Chances/Epic/AmountText").GetComponent<TextMeshProUGUI>();
        _legendaryAmountText = transform.Find("CanvasGroup/PropertiesBG/Chances/Legendary/AmountText").GetComponent<TextMeshProUGUI>();
        
        _epicObj = transform.Find("CanvasGroup/PropertiesBG/Chances/Epic").gameObject;
        _legendaryObj = transform.Find("CanvasGroup/PropertiesBG/Chances/Legendary").gameObject;
        
        _openCenterButton = transform.Find("CanvasGroup/OpenCenterButton").gameObject;
        _openButton = transform.Find("CanvasGroup/OpenButton").gameObject;
        _openButtonPayingGems = transform.Find("CanvasGroup/OpenButtonPayingGems").gameObject;
        _openButtonPayingGemsCostText = transform.Find("CanvasGroup/OpenButtonPayingGems/Text").GetComponent<TextMeshProUGUI>();
        _openButtonPayingMagicDust = transform.Find("CanvasGroup/OpenButtonPayingMagicDust").gameObject;
        _openButtonPayingMagicDustCostText = transform.Find("CanvasGroup/OpenButtonPayingMagicDust/Text").GetComponent<TextMeshProUGUI>();
        _cancelButton = transform.Find("CanvasGroup/CancelButton").gameObject;
        _gemBonus = transform.Find("CanvasGroup/GemsBonus").gameObject;
        _gemBonusText = transform.Find("CanvasGroup/GemsBonus/GemAmount").GetComponent<TextMeshProUGUI>();

        // The panel stays hidden until updateData shows it.
        this.gameObject.SetActive(false);
    }

    public void updateData(GUIChestItem item, bool allVisible = false)
    {
        _item = item;
        // allVisible = true shows everything at once and allows clicks; otherwise the panel starts
        // fully transparent and waits for the fade-in timer.
        _canvasGroup.alpha = allVisible ? 1 : 0;

        gameObject.SetActive(true);

        // The item is moved under this panel and snapped to _chestPos, so it leaves its previous
        // parent.
        item.transform.SetParent(transform);
        item.transform.localScale = Vector3.one;
        if (item.transform.position != _chestPos.position)
        {
            item.transform.position = _chestPos.position;
        }
        
        ChestProbabilityModel chestModel = item.getChest().model;

        _chestNameText.text = ChestProbabilityModel.getChestName(item.getChest().model);

        _chestImage.sprite = ChestProbabilityModel.getChestSprite(chestModel);

        {
            _cardsAmountText.text = chestModel.Cards.ToString();
            _dustAmountText.text = chestModel.MagicDust.ToString();
        }

        // Counts of cards per rarity available in the current league; the four lookups below need
        // all four rarity keys to be present.
        var cardsByRarity = DataPersistent.Instance.getMainPlayer().getChestCardSystem().calculateCardsAllPosiblesItems(DataPersistent.Instance.getMainPlayer().getLeagues().getCurrent());

        ChestCardSystem cardSystem = DataPersistent.Instance.getMainPlayer().getChestCardSystem();
        float commonFactor  = cardSystem.getProbabilityFor("Common", cardsByRarity["Common"].Count, chestModel.ChestCommonFactor);
        float rareFactor    = cardSystem.getProbabilityFor("Rare", cardsByRarity["Rare"].Count, chestModel.ChestRareFactor);
        float epicFactor    = cardSystem.getProbabilityFor("Epic", cardsByRarity["Epic"].Count, chestModel.ChestEpicFactor);
        float legendaryFactor = cardSystem.getProbabilityFor("Legendary", cardsByRarity["Legendary"].Count, chestModel.ChestLegendaryFactor);

        // The factors are scaled to percentages of their sum. For example, 6, 3, 1 and 0 give a
        // total of 10, which becomes 60, 30, 10 and 0, shown as "60.00%", "30.00%" and "10.00%".
        float total = commonFactor + rareFactor + epicFactor + legendaryFactor;
        commonFactor *= 100.0f / total;
        rareFactor *= 100.0f / total;
        epicFactor *= 100.0f / total;
        legendaryFactor *= 100.0f / total;

        {
            _commonAmountText.text = commonFactor.ToString("00.00") + "%"; ;
        }

        {
            _rareAmountText.text = rareFactor.ToString("00.00") + "%"; ;
        }

        // Common and rare are always shown, but the epic and legendary rows are hidden when their
        // share is not above zero.
        if (epicFactor > 0)
        {
            _epicObj.SetActive(true);
            _epicAmountText.text = epicFactor.ToString("00.00") + "%"; 
        }
        else
        {
            _epicObj.SetActive(false);
        }

        if (legendaryFactor > 0) 
        {
            _legendaryObj.SetActive(true);
            _legendaryAmountText.text = legendaryFactor.ToString("00.00") + "%";
        }
        else
        {
            _legendaryObj.SetActive(false);
        }

        _canClickButton = allVisible;

        if (!allVisible)
        {
            // After _delayToShowElements, startFadeIn fades the canvas group in and schedules
            // finishFadeElements for the same length of time, and that method is what allows
            // clicks.
            GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayToShowElements, startFadeIn, _delayToShowElements);
        }

        // Every branch below only turns buttons on, so this reset must come first; otherwise
        // buttons from the previously shown chest would stay visible.
        disableAll();

        // Quest is checked first, and each branch compares getBy, so exactly one of the three sets
        // of buttons is enabled.
        if (isQuestChest(item))
        {
            updateChestQuestData(item);
        }
        else if (isBuyChest(item))
        {
            updateBuyChest(item);
        }
        else
        {
            updateNormalChest(item);
        }

    }

    private void updateNormalChest(GUIChestItem item)
    {
        if (!_openCenterButton.activeSelf)
        {
            _openCenterButton.SetActive(true);
        }
    }
    private void disableAll()
    { 
        if (_openButtonPayingGems.activeSelf)
        {
            _openButtonPayingGems.SetActive(false);
        }

        if (_openButtonPayingMagicDust.activeSelf)
        {
            _openButtonPayingMagicDust.SetActive(false);
        }

        if (_openCenterButton.activeSelf)
        {
            _openCenterButton.SetActive(false);
        }

        if (_openButton.activeSelf)
        {
            _openButton.SetActive(false);
        }

        if (_cancelButton.activeSelf)
        {
            _cancelButton.SetActive(false);
        }

        if (_gemBonus.activeSelf)
        {
            _gemBonus.SetActive(false);
        }
    }

    private void updateBuyChest(GUIChestItem item)
    {
        if (!_cancelButton.activeSelf)
        {
            _cancelButton.SetActive(true);
        }

        // Inside the buy branch, any source other than BoughtGems is BoughtMagicDust, because
        // isBuyChest only accepts those two.
        if (item.getChest().getBy == EChestGetBy.BoughtGems)
        {
            updateBuyChestGems(item);
        }
        else
        {
            updateBuyChestMagicDust(item);
        }
    }
    
    private void updateBuyChestGems(GUIChestItem item)
    {
        if (!_openButtonPayingGems.activeSelf)
        {
            _openButtonPayingGems.SetActive(true);
        }

        int chestCost = item.getChest().model.GemCost;
        _openButtonPayingGemsCostText.text = chestCost.ToString();

        _chestCost = chestCost;
    }

    private void updateBuyChestMagicDust(GUIChestItem item)
    {
        if (!_openButtonPayingMagicDust.activeSelf)
        {
            _openButtonPayingMagicDust.SetActive(true);
        }
        
        int chestCost = item.getChest().model.MagicDustCost;
        _openButtonPayingMagicDustCostText.text = chestCost.ToString();

        _chestCost = chestCost;
    }

    private void updateChestQuestData(GUIChestItem item)
    {
        if (!_cancelButton.activeSelf)
        {
            _cancelButton.SetActive(true);
        }

        if (!_openButton.activeSelf)
        {
            _openButton.SetActive(true);
        }




        if (!_gemBonus.activeSelf)
        {
            _gemBonus.SetActive(true);
        }

        LeaguesModel modelLeague = DataPersistent.Instance.getMainPlayer().getLeagues().getCurrent();

        // The gem bonus label always shows 0.
        int gemBonus = 0;
        _gemBonusText.text = gemBonus.ToString();
    }

    private bool isQuestChest(GUIChestItem item)
    {
        return item.getChest().getBy == EChestGetBy.Quest;
    }
    
    private bool isBuyChest(GUIChestItem item)
    {
        return item.getChest().getBy == EChestGetBy.BoughtGems || item.getChest().getBy == EChestGetBy.BoughtMagicDust;
    }

    private void startFadeIn()
    {
        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeFadeInElements, finishFadeElements, _timeFadeInElements);
        CCActionFadeInCanvasGroup action = new CCActionFadeInCanvasGroup(_timeFadeInElements);
        CCActionManager.Instance.AddAction(action, _canvasGroup);
    }

    private void finishFadeElements()
    {
        _canClickButton = true;
    }

    public void onClickInOpen()
    {
        if (!_canClickButton)
        {
            return;
        }
        _canClickButton = false;

        openChest();
    }

    public void onClickInCancel()
    {
        _dialog.cancelOpenChest();
    }

    public void onClickInOpenPayingGems()
    {
        if (!_canClickButton)
        {
            return;
        }
        // spendGems reports whether the gems were spent; on failure the flag stays true, so the
        // player can try again.
        if (GUIManager.Instance.spendGems(_chestCost))
        {
            _canClickButton = false;
            buyChestWithGems();
        }
    }
    
    public void onClickInOpenPayingMagicDust()
    {
        if (!_canClickButton)
        {
            return;
        }
        // Checks the local magic dust balance. If it covers the cost, the chest is bought straight
        // away.
        if (DataPersistent.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(TID.TID_MAGIC_DUST) >= _chestCost)
        {
            _canClickButton = false;
            buyChestWithMagicDust();
        }
        else
        {
            // If the balance is short, a one-button confirmation offers to cover the gap with
            // gems. The button's amount comes from getGemsForMagicDustCost, and accepting runs
            // acceptBuyMagicDust.
            GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
            info.oneButton = true;
            info.headerText = TID.TID_BUY_MISSING_MAGIC_DUST_HEADER;
            info.mainText = TID.TID_BUY_MISSING_MAGIC_DUST;
            info.acceptMethod = acceptBuyMagicDust;
            info.buttonAmountMethod = getGemsForMagicDustCost;

            BothGUIManager.Instance.showConfirmationDialog(info);
        }
    }

    public int getGemsForMagicDustCost()
    {
        // For example, a cost of 50 with a balance of 30 leaves 20 missing, which GlobalsModel
        // converts into a gem price.
        int missingMagicDust = _chestCost - DataPersistent.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(TID.TID_MAGIC_DUST);
        return GlobalsModel.getGemsForMagicDust(missingMagicDust);
    }

    void acceptBuyMagicDust()
    {
        int gemsCost = getGemsForMagicDustCost();
        if (GUIManager.Instance.spendGems(gemsCost))
        {
            //Buy chest
            int missingMagicDust = _chestCost  - DataPersistent.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(TID.TID_MAGIC_DUST);
            // Tops the balance up by exactly the missing amount and reports the purchase to the
            // server. buyChestWithMagicDust then deducts the full cost, so with the example
            // numbers 30 + 20 - 50 leaves 0.
            DataPersistent.Instance.getMainPlayer().getChestCardSystem().modifyCardsAmount(TID.TID_MAGIC_DUST, missingMagicDust);
            Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.BuyMagicDust, missingMagicDust.ToString());
            buyChestWithMagicDust();
        }
        else
        {
            // If the gem spend fails, all dialogs are closed and no chest is bought.
            GUIManager.Instance.hideAllDialogs();
        }
    }

    private void buyChestWithGems()
    {
        sendCommandBuyChestWithGems();

        // true tells showChestOpening that the chest was paid for.
        openChest(true);
    }

    private void buyChestWithMagicDust()
    {
        // The local balance is lowered before the command is sent; the server receives the same
        // cost along with the chest type.
        DataPersistent.Instance.getMainPlayer().getChestCardSystem().modifyCardsAmount(TID.TID_MAGIC_DUST, -_chestCost);
        sendCommandBuyChestWithMagicDust();

        openChest(true);
    }

    private void sendCommandBuyChestWithGems()
    {
        int chestCost = _chestCost;
        string chestType = _item.getChest().model.ChestType;
        // The command carries the cost as a string and the chest type taken from the item's model.
        Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.BuyChest, new string[]{ chestCost.ToString() , chestType });
    }

    private void sendCommandBuyChestWithMagicDust()
    {
        int chestCost = _chestCost;
        string chestType = _item.getChest().model.ChestType;
        Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.BuyChestMagicDust, new string[] { chestCost.ToString(), chestType });
    }

    private void openChest(bool isBuyChest = false)
    {
        // Hands the current item to the dialog, which plays the opening; isBuyChest says whether
        // it was a purchase.
        _dialog.showChestOpening(_item, isBuyChest);
    }

    public GameObject getItem()
    {
        return _item.gameObject;
    }

    void finishOpenChest()
    {

    }

    public void hide()
    {
        // Fades the child canvas group out, then deactivates this whole object.
        CCActionFadeOutCanvasGroup nextaction = new CCActionFadeOutCanvasGroup(_timeFadeOutWhenOpenChest);
        CCFiniteTimeAction invoke = new CCCallFunc(disable);
        CCSequence sequence = new CCSequence(nextaction, invoke);
        CCActionManager.Instance.AddAction(sequence, _canvasGroup);
    }

    private void disable()
    {
        this.gameObject.SetActive(false);
    }
}
