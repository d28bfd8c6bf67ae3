/*
 * Animates the opening of a chest one card type at a time. updateData shows the panel, moves the
 * chest item into the click area and flattens the chest's chosen cards into a queue with a card
 * count and a dust share for each entry. Timers then chain: the chest moves, a notification with
 * the remaining count fades in, and clickInOpen runs for the first card. Each allowed click flies
 * the next card out of the chest, while two coroutines fill its level bar and count up dust,
 * sending dust sprites to the counter. Clicks stay blocked by _canOpenChest until the card data
 * has faded in. Once the queue is empty, a click closes the dialog.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Cocos2D;

public class GUIChestOpening : MonoBehaviour {
	/*CHEST*/
    [Header("Times")]
	public float _delayStartMoveChest;
	public float _timeMovingChest;
	public float _timeToShowNotificationAfterMoving;
	public float _timeOpenFirstChestAfterMoving;
	public float _movingBarDelay;
	public float _movingBarTime;
    /// <summary>
    /// setChest overwrites this inspector value with the number of queued entries. It then counts
    /// down as the remaining entries are shown.
    /// </summary>
    public int _typeCarsToOpen = 5;
    
    /*DUST STUFF*/
    [Header("Dust Times")]
    public float _dustDelay;
    public float _dustTime;
    public float _dustTimeMove;
    public Image _dustImageReference;
    public float _dustIconTimeScale;
    public float _dustIconSiceScale;
    public Image _dustIcon;
    
    /*CHEST OPENS ANIMS*/
    [Header("Chest Open Anims")]
    public float _timeMovingCard;
    public float _timeFadeInCard;
    public float _timeFadeCardData;
    public float _timeEnableTouchAfterData;
	
    private GUIChestDialog _dialog;
    private GUIChestOpeningItem _cardUnit;
    private CanvasGroup _cardUnitCanvas;
    private Image _cardImage;
    private TextMeshProUGUI _cardAmountText;
    private CanvasGroup _canvasGroupData;
    private TextMeshProUGUI _cardNameText;
    private TextMeshProUGUI _cardQualityText;
    private TextMeshProUGUI _cardHeaderText;
    private Image _barAmountImage;
    private TextMeshProUGUI _barAmountText;
    private TextMeshProUGUI _dustText;
    private Transform _clickArea;
    private Vector3 _chestCardFinalPos;
    private Transform _chestFinalPos;
    private RectTransform _notificationTransform;
    private TextMeshProUGUI _notificationAmountText;
    
    /// <summary>
    /// One queue entry: the unit or hero model, the cards received for it, and how many of those
    /// cards were turned into dust.
    /// </summary>
    private class GUIChestOpeningItemsOpening {
    	public ICommonModel commonModel;
    	public int openingNumbersOfCards;
    	public int dustOpening;
    	
    	public GUIChestOpeningItemsOpening(ICommonModel model, int cards, int dustToCard) {
    		commonModel = model;
    		openingNumbersOfCards = cards;
    		dustOpening = dustToCard;
    	}
    }
    
    private GUIChestItem _item;
	private bool _canOpenChest;
	private ChestProperties _chestProperties;
	/// <summary>
	/// Dust the player had before this chest, derived in setChest. It is the fixed left side of the
	/// "base + gained" dust text.
	/// </summary>
	private int _dustBeforeChest;
	/// <summary>
	/// Dust shown as gained so far during this opening. It grows by the chest's flat dust and then
	/// by each card's dust share.
	/// </summary>
	private int _dustAcum;
	private Vector3 _dustOrigin;
	private Vector3 _dustDestiny;
	/// <summary>
	/// Flying dust clones in launch order. finishDustMovement removes the first one, which matches
	/// the finished sprite because every move lasts _dustTimeMove.
	/// </summary>
	private List<Transform> _dustTrash;
	private List<GUIChestOpeningItemsOpening> _unitsToOpen;
	
	
	
    /***********************************************************************/
    /* INIT/UPDATE
    /***********************************************************************/
    public void init(GUIChestDialog dialog) {
        _dialog = dialog;
        
        _cardUnitCanvas = transform.Find("CardUnit").GetComponent<CanvasGroup>();
        _cardUnit = transform.Find("CardUnit").GetComponent<GUIChestOpeningItem>();
        _cardUnit.init();
        _cardImage = transform.Find("CardUnit/UnitImage").GetComponent<Image>();
        _cardAmountText = transform.Find("CardUnit/CardAmountText").GetComponent<TextMeshProUGUI>();
        
        _canvasGroupData = transform.Find("CardData").GetComponent<CanvasGroup>();
        _cardNameText = transform.Find("CardData/CardNameText").GetComponent<TextMeshProUGUI>();
        _cardQualityText = transform.Find("CardData/CardQualityText").GetComponent<TextMeshProUGUI>();
        _cardHeaderText = transform.Find("CardData/CardHeaderText").GetComponent<TextMeshProUGUI>();
        
        _barAmountImage = transform.Find("CardData/Bar/BarFill").GetComponent<Image>();
        _barAmountText = transform.Find("CardData/Bar/BarAmountText").GetComponent<TextMeshProUGUI>();
        _dustDestiny = transform.Find("Dust").position;
        _dustOrigin = _barAmountImage.transform.position;
        _dustText = transform.Find("Dust/DustText").GetComponent<TextMeshProUGUI>();
        _dustAcum = 0;
        
        _clickArea = transform.Find("ClickArea").transform;
        
        _chestFinalPos = transform.Find("ChestFinalPos");
        
        _notificationTransform = transform.Find("Notification").GetComponent<RectTransform>();
        _notificationAmountText = transform.Find("Notification/AmountText").GetComponent<TextMeshProUGUI>();
        
        gameObject.SetActive(false);
        // The card's layout position is captured once here. Every card flight ends at this point.
        _chestCardFinalPos = _cardUnitCanvas.transform.position;
    }
    
    public void updateData(GUIChestItem item) {
        gameObject.SetActive(true);
        _dustAcum = 0;
        
        _item = item;
        
        this.setChest();
        
        _cardImage.sprite = _cardImage.sprite;
        _cardAmountText.text = _cardAmountText.text;
        
        _canvasGroupData.alpha = 0f;
        _cardUnitCanvas.alpha = 0f;
        
        // After _delayStartMoveChest the chest starts moving, and from there each step schedules
        // the next.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStartMoveChest, new InvokeTimeFinish(this.startMoveChest), _delayStartMoveChest);
    }
    
    private void setChest() {
    	_item.transform.SetParent(_clickArea);
    	// The notification is parented to the chest item so it travels with it. With pivot (1,1)
    	// and a zero anchored position, its top-right corner sits on the item's anchor point.
    	_notificationTransform.SetParent(_item.transform);
    	_notificationTransform.pivot = Vector2.one;
    	_notificationTransform.gameObject.SetActive(false);
    	_notificationTransform.anchoredPosition = Vector2.zero;
    	
    	// The chest is read from the chest system rather than from _item, so the chest must
    	// already be opened there, as GUIChestDialog.showChestOpening does first.
    	_chestProperties = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().getLastChestOpened();
        _typeCarsToOpen = 0;
        // Current dust minus the chest's flat dust, and the loop below also subtracts each group's
        // totalDust. Example: 500 current, 50 flat, groups of 30 and 20 give 400 before, and the
        // text starts as "400 + 50".
        _dustBeforeChest = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(TID.TID_MAGIC_DUST) - _chestProperties.model.MagicDust;
        _dustAcum += _chestProperties.model.MagicDust;
        
        _unitsToOpen = new List<GUIChestOpeningItemsOpening>();
        
        // Four slots are read, so cardsChoosen needs at least four entries. A slot that is null or
        // has no units is skipped. numberCards and cardsToDust are indexed in step with units.
        for(int j = 0; j < 4; j++) {
        	if(_chestProperties.cardsChoosen[j] == null || _chestProperties.cardsChoosen[j].units == null) {
        		continue;
        	}
	        int amount = _chestProperties.cardsChoosen[j].units.Count;
	        for(int i = 0; i < amount; i++) {
	        	_unitsToOpen.Add(new GUIChestOpeningItemsOpening(_chestProperties.cardsChoosen[j].units[i], _chestProperties.cardsChoosen[j].numberCards[i], _chestProperties.cardsChoosen[j].cardsToDust[i]));
	        }
	        
	        _dustBeforeChest -= _chestProperties.cardsChoosen[j].totalDust;
	        _typeCarsToOpen += _chestProperties.cardsChoosen[j].units.Count;
        }
        
        _dustText.text = _dustBeforeChest + " + " + _dustAcum;
        _notificationAmountText.text = _typeCarsToOpen.ToString();
    }
    
    private void startMoveChest() {
    	CCMoveTo moveTo = new CCMoveTo(_timeMovingChest, _chestFinalPos.position);
    	CCActionManager.Instance.AddAction(moveTo, _item.transform);
    	// The timer matches the move's duration, so finishMoveChest runs as the chest arrives.
    	SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeMovingChest, new InvokeTimeFinish(this.finishMoveChest), _timeMovingChest);
    }
    
    private void finishMoveChest() {
    	CCActionFadeInCanvasGroup fadeAction = new CCActionFadeInCanvasGroup(_timeToShowNotificationAfterMoving, 0f, 1f);
    	_notificationTransform.gameObject.SetActive(true);
    	
    	CCActionManager.Instance.AddAction(fadeAction, _notificationTransform.GetComponent<CanvasGroup>());
    	// The first card opens by itself. _canOpenChest is set true in the same call, so that
    	// scheduled clickInOpen gets past its guard.
    	SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeOpenFirstChestAfterMoving, new InvokeTimeFinish(this.clickInOpen), _timeOpenFirstChestAfterMoving);
    	
    	_canOpenChest = true;
    }
    
    
    
    /*OPEN CHEST STUFF*/
    public void clickInOpen() {
    	// Clicks are ignored while a card animation is running. enableClick reopens them after the
    	// data fade.
    	if(!_canOpenChest) {
    		return;
    	}
    	
    	// With no entries left, the next allowed click closes the dialog instead of showing a
    	// card.
    	if(_typeCarsToOpen <= 0) {
    		finishOpenChest();
    		return;
    	}
    	
    	_canOpenChest = false;
    	
    	
    	updateCardData();
    	startChestOpenAnim();
    }
    
    private void updateCardData() {
    	resetCardData();
    	
    	// Count minus the remaining entries walks the queue from the front. With 3 entries, a
    	// remaining count of 3, 2, 1 reads indices 0, 1, 2.
    	ICommonModel model = _unitsToOpen[_unitsToOpen.Count - _typeCarsToOpen].commonModel;
    	int cardsGet = _unitsToOpen[_unitsToOpen.Count - _typeCarsToOpen].openingNumbersOfCards;
    	int dustGet = _unitsToOpen[_unitsToOpen.Count - _typeCarsToOpen].dustOpening;
    	
        _cardUnit.updateData(model, cardsGet, dustGet);
        
        _cardNameText.text = TextModel.findByNameAndReplaceLbs(model.getNameTID());
        _cardHeaderText.text = CardQualityModel.getTypeCardText(model.getTID());
        
        StartCoroutine(startBarAnimCo(cardsGet, dustGet, model));
        StartCoroutine(startIncreaseDustCo(dustGet, model));
        
        // The decrement comes after the reads above, so the index used above pointed at the
        // current entry. The notification shows what is still left.
        _notificationAmountText.text = (--_typeCarsToOpen).ToString();
    }
    
    /*BAR ANIM*/
    private IEnumerator startBarAnimCo(int cardsGet, int dustGet, ICommonModel model) {
    	// The bar holds still until the card flight ends, because its delay is set to the card
    	// move time.
    	_movingBarDelay = _timeMovingCard;
    	
    	int cardsAfterOpen = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(model.getTID());
    	// The chest system's count already includes this chest, and dusted cards never added to
    	// it, so the count before equals after minus (cardsGet - dustGet). Example: 12 after, 5
    	// got and 1 dusted give 8 before, and the bar rises by 4.
    	int cardsBeforeOpen = cardsAfterOpen - cardsGet + dustGet;
    	int maxAllowCards = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().getMaxAllowCards(model);
    	int cardsToLevelUp = 0;
    	// At or past the last level, the target is the maximum allowed cards. Otherwise the
    	// research level is used, plus one if this model is currently being researched. Level 0 or
    	// below uses the model's own requirement; any other level uses the requirement of level +
    	// 1.
    	if(model.getLevel() >= model.getLastLevel().getLevel()) {
    		cardsToLevelUp = maxAllowCards;
    	} else {
    		int level = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(model.getTID());
    		if(Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getResearchingTID() == model.getTID()) {
    			level++;
    		}
    		
    		if(level <= 0){
                cardsToLevelUp = model.getCardsReq();
            }else{
                cardsToLevelUp = model.getCMLevel(level + 1).getCardsReq();
            }
    	}
    	
    	
    	_barAmountText.text = cardsBeforeOpen + "/" + cardsToLevelUp;
		// The float cast avoids integer division. A fill of 1 or more turns the bar green,
		// otherwise it is orange.
		_barAmountImage.fillAmount = cardsBeforeOpen / (float)cardsToLevelUp;
		
		if(_barAmountImage.fillAmount >= 1f) {
    		_barAmountImage.color = ColorExtensions.green;
    	} else {
    		_barAmountImage.color = ColorExtensions.CardBarOrange;
    	}
    	
    	
    	float timeStamp = 0f;
    	
    	while(timeStamp <= _movingBarDelay) {
    		timeStamp += Time.deltaTime;
    		yield return null;
    	}
    	
    	timeStamp = 0f;
    	while(timeStamp <= _movingBarTime) {
    		// Only the non-dust cards are interpolated linearly over _movingBarTime, and the text
    		// shows the floored value.
    		float cardsToAdd = Mathf.Clamp01(timeStamp / _movingBarTime) * (cardsGet - dustGet);
    		_barAmountText.text = Mathf.FloorToInt(cardsBeforeOpen + cardsToAdd) + "/" + cardsToLevelUp;
    		_barAmountImage.fillAmount = (cardsBeforeOpen + cardsToAdd) / cardsToLevelUp;
    		
    		if(_barAmountImage.fillAmount >= 1f) {
    			_barAmountImage.color = ColorExtensions.green;
	    	} else {
	    		_barAmountImage.color = ColorExtensions.CardBarOrange;
	    	}
    		
    		timeStamp += Time.deltaTime;
    		yield return null;
    	}
    	
    	// Final exact values are set because the loop can stop one frame before the fraction
    	// reaches 1.
    	_barAmountText.text = (cardsBeforeOpen + cardsGet - dustGet) + "/" + cardsToLevelUp;
		_barAmountImage.fillAmount = (cardsBeforeOpen + cardsGet - dustGet) / (float)cardsToLevelUp;
		
		if(_barAmountImage.fillAmount >= 1f) {
    		_barAmountImage.color = ColorExtensions.green;
    	} else {
    		_barAmountImage.color = ColorExtensions.CardBarOrange;
    	}
    }
    
    
    /*DUST ANIM*/
    private IEnumerator startIncreaseDustCo(int dustGet, ICommonModel model) {
    	float timeStamp = 0f;
    	
    	while(timeStamp <= _dustDelay) {
    		timeStamp += Time.deltaTime;
    		yield return null;
    	}
    	 
    	timeStamp = 0f;
    	float dustToAdd = 0f;
    	int lastDustSent = 0;
    	while(timeStamp <= _dustTime) {
    		// Each frame sends at most one dust sprite, and only when the floored amount passes
    		// the last whole value sent. Small amounts therefore get about one sprite per unit,
    		// while large ones get one per frame.
    		dustToAdd = Mathf.Clamp01(timeStamp / _dustTime) * dustGet;
    		_dustText.text = _dustBeforeChest + " + " + Mathf.FloorToInt(_dustAcum + dustToAdd);
    		
    		timeStamp += Time.deltaTime;
    		
    		if(Mathf.FloorToInt(dustToAdd) > lastDustSent) {
    			moveDust();
    			lastDustSent = Mathf.FloorToInt(dustToAdd);
    		}
    		
    		yield return null;
    	}
    	
    	// The last computed fraction can fall short of 1, so one more sprite covers the rest. Zero
    	// dust sends none.
    	if(Mathf.FloorToInt(dustToAdd) < dustGet) {
    		moveDust();
    		lastDustSent = Mathf.FloorToInt(dustToAdd);
    	}
    	
    	// Committing to the accumulator lets the next card's count continue from this total.
    	_dustAcum += dustGet;
    	_dustText.text = _dustBeforeChest + " + " + _dustAcum;
    }
    
    private void moveDust() {
    	Image dustClone = Instantiate<Image>(_dustImageReference);
    	dustClone.gameObject.SetActive(true);
    	dustClone.transform.SetParent(transform);
    	dustClone.transform.localScale = Vector3.one;
    	// Every clone starts at the bar fill's position captured in init and flies to the dust
    	// counter.
    	dustClone.transform.position = _dustOrigin;
    	
    	if(_dustTrash == null) {
    		_dustTrash = new List<Transform>();
    	}
    	
    	CCCallFunc func = new CCCallFunc(this.finishDustMovement);
    	CCFiniteTimeAction moveDust = new CCMoveTo(_dustTimeMove, _dustDestiny);
    	// The clone moves first and then calls finishDustMovement, which destroys the oldest clone
    	// and pulses the dust icon.
    	CCSequence sequence = new CCSequence(moveDust, func);
    	
    	_dustTrash.Add(dustClone.transform);
    	CCActionManager.Instance.AddAction(sequence, dustClone.transform);
    }
    
    private void finishDustMovement() {
    	Destroy(_dustTrash[0].gameObject);
    	_dustTrash.RemoveAt(0);
    	
    	// The icon scales up to _dustIconSiceScale and back to 1, taking _dustIconTimeScale for
    	// each half.
    	CCScaleTo scaleUp = new CCScaleTo(_dustIconTimeScale, _dustIconSiceScale);
    	CCScaleTo scaleDown = new CCScaleTo(_dustIconTimeScale, 1f);
    	CCSequence sequence = new CCSequence(scaleUp, scaleDown);
    	CCActionManager.Instance.AddAction(sequence, _dustIcon.transform);
    }
    
    /*CHEST OPEN ANIM*/
    private void resetCardData() {
    	// Both groups are hidden before each card, so the previous card's data does not show
    	// during the next flight.
    	_canvasGroupData.alpha = 0f;
    	_cardUnitCanvas.alpha = 0f;
    }
    
    private void startChestOpenAnim() {
    	RectTransform rect = _item.GetComponent<RectTransform>();
    	// The card starts half the item's scaled height down and half its scaled width right of
    	// the item's position. Example: a size of 200x100 at scale 0.01 gives 1 unit right and 0.5
    	// down.
    	Vector3 pos = _item.transform.position - Vector3.up * rect.sizeDelta.y * rect.lossyScale.y * 0.5f + Vector3.right * rect.sizeDelta.x * rect.lossyScale.x * 0.5f;
    	_cardUnitCanvas.transform.position = pos;
    	
    	CCMoveTo moveToCenter = new CCMoveTo(_timeMovingCard, _chestCardFinalPos);
    	CCActionManager.Instance.AddAction(moveToCenter, _cardUnitCanvas.transform);
    	
    	CCActionFadeInCanvasGroup fadeInAction = new CCActionFadeInCanvasGroup(_timeFadeInCard, 0f, 1f);
    	CCActionManager.Instance.AddAction(fadeInAction, _cardUnitCanvas);
    	
    	// While it moves over _timeMovingCard, the card also grows from half size to full and
    	// fades in over _timeFadeInCard.
    	_cardUnitCanvas.transform.localScale = Vector3.one * 0.5f;
    	CCScaleTo scaleTo = new CCScaleTo(_timeFadeInCard, 1f);
    	CCActionManager.Instance.AddAction(scaleTo, _cardUnitCanvas.transform);
    	
    	SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeMovingCard, new InvokeTimeFinish(this.finishChestOpenAnim), _timeMovingCard);
    }
    
    private void finishChestOpenAnim() {
		CCActionFadeInCanvasGroup fadeInAction = new CCActionFadeInCanvasGroup(_timeFadeCardData, 0f, 1f);
    	CCActionManager.Instance.AddAction(fadeInAction, _canvasGroupData);
    	
		// Touch returns _timeEnableTouchAfterData after the data fade starts, which is counted
		// from the end of the card flight.
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeEnableTouchAfterData, new InvokeTimeFinish(this.enableClick), _timeEnableTouchAfterData);
    	Locator.getEffectSys().playEffect("Chest New Item", null);
    }
	
	private void enableClick() {
		_canOpenChest = true;
	}
    
    public void finishOpenChest() {
    	// The notification is moved back under the panel before closing, so it is not destroyed
    	// with the chest item in OnDisable.
    	_notificationTransform.transform.SetParent(transform);
    	_dialog.getDialog().clickInBack();
    }
    
    public void OnDisable() {
    	// _item is null until the first updateData, so the deactivation during init destroys
    	// nothing.
    	if(_item != null) {
				Destroy(_item.gameObject);
		}
    }
    /***********************************************************************/
}
