/*
 * Drives one action button in a selected building's menu: init caches the Button and price labels
 * and sends clicks to GUIManager.clickInBuildingButton, and updateData stores the entity and picks
 * a refresh routine by _type. Price routines set the cost, the resource icon and red text when the
 * player can't pay. They also record themselves in _lastUpdateData and subscribe once to that
 * resource, so any change to it re-runs the same routine. Finish-now, support-cooldown and collect
 * buttons poll with InvokeRepeating instead. hideButton cancels the polls and removes the
 * listeners before the button is reused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class GUIBuildingButton : MonoBehaviour
{
    /// <summary>
    /// Stores the price routine last run, so onChangeInResource can replay it for _bmEntity.
    /// </summary>
    private delegate void LastUpdateData(BattleMapGameEntity entity);
    /// <summary>
    /// Source of the finish-now gem cost, read again on every one-second poll.
    /// </summary>
    private delegate int UpdateAmount();

    public GUIBuildingButtonsManager.TYPE_BUTTON _type;

    private BattleMapGameEntity _bmEntity;
    private Button _button;
    private UpdateAmount _methodToUpdateAmount;
    private TextMeshProUGUI _text;
    private TextMeshProUGUI _text2;

    /// <summary>
    /// Guards against a second resource subscription; only removeResourceListener resets it.
    /// </summary>
    private bool _alreadyAddListener;
    private LastUpdateData _lastUpdateData;
    /// <summary>
    /// Resource the current listener was added for, so hideButton and OnDestroy remove the right
    /// one.
    /// </summary>
    private EResource _lastRes;
    private int _invokeId;

    public void init(){
        _button = GetComponent<Button>();
        // A new click listener is added on each call, so init is meant to run once per button.
        GetComponent<Button>().onClick.AddListener( ()  =>{
            GUIManager.Instance.clickInBuildingButton(this);
        } );

        _text = transform.Find("ButtonPriceBG").Find("ButtonPriceText").GetComponent<TextMeshProUGUI>();

        // The second price label is optional and stays null when the child is missing.
        Transform secondPrice = transform.Find("ButtonPriceBG").Find("ButtonPriceText2");
        if(secondPrice != null){
            _text2 = secondPrice.GetComponent<TextMeshProUGUI>();
        }

    }

    public void hideButton(){
        CancelInvoke();
        DataPersistent.Instance.getMainPlayer().getSupportSys().OnUnitChange -= updataDataSupportButtonListener;
        // Also clears _alreadyAddListener, so the next updateData can subscribe to a different
        // resource.
        removeResourceListener(_lastRes);
        // Restores the tint that updateButtonForCollect may have set to grey.
        GetComponent<Image>().color = Color.white;
    }

    public void updateData(BattleMapGameEntity entity){
        _bmEntity = entity;
        updateDataByButtons(entity);
    }

    public BattleMapGameEntity getBMEntity(){
        return _bmEntity;
    }

    public GUIBuildingButtonsManager.TYPE_BUTTON getTypeButton(){
        return _type;
    }

    private void updateDataByButtons(BattleMapGameEntity entity){
        switch (_type){
            case GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE:
                updateDataUpgradeButton(entity);
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.REMOVE:
                updateDataRemoveButton(entity);
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW:
                updateDataFinishNowButton(entity);
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_FOOD:
            case GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_GOLD:
            case GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_STONE:
            case GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_GEM:
                updateDataCollectButton(entity);
                transform.Find("ButtonPriceBG").gameObject.SetActive(false);
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.SUPPORT:
                updateDataSupportButton();
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.REPAIR_TOWN_HALL:
                updateRepairTownHallButton(entity);
                break;
            default:
                transform.Find("ButtonPriceBG").gameObject.SetActive(false);
                break;
        }
    }

    private void updateRepairTownHallButton(BattleMapGameEntity entity)
    {
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);

        // The entity must be a TownHall; the price resource comes from the first level and the
        // amount from RepairCost.
        TownHall th = entity as TownHall;

        BuildingModel model = th.getCommonModel() as BuildingModel;

        Image symbol = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);
        
        EResource type = model.getBMFirstLevel().getResourceCost();
        int amount = model.RepairCost;

        symbol.sprite = getResourceSprite(type);

        if(!Requirements.Instance.haveEnoughResource(type, amount)){
            _text.color = Color.red;
        }else{
            _text.color = Color.white;
        }

        _text.text = amount.ToString();

        _lastUpdateData = updateRepairTownHallButton;
        addResourceListener(type);
    }

    private void updateDataSupportButton(){
        ClanSys clanSys = DataPersistent.Instance.getMainPlayer().getClanSys();
        if(clanSys.hasClan()){
            transform.Find("ButtonPriceBG").gameObject.SetActive(true);
            SupportSys supportSys = DataPersistent.Instance.getMainPlayer().getSupportSys();
            // This method re-runs on every OnUnitChange, so it removes the handler before adding
            // it to keep a single subscription.
            supportSys.OnUnitChange -= updataDataSupportButtonListener;
            supportSys.OnUnitChange += updataDataSupportButtonListener;
            CancelInvoke("updataDataSupportButtonRepeating");
            // While support housing has room, a 0.5 s poll shows the request cooldown; when it is
            // full, the label shows the uppercase "full" word instead.
            if(supportSys.getHousingSpaceAllUnits() < supportSys.getMaxHousingSpace()){
                InvokeRepeating("updataDataSupportButtonRepeating", 0, 0.5f);
            }else{
                string text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_FULL).ToUpper();
                _text.text = text;
                _text.color = Color.white;
            }
        }else{
            transform.Find("ButtonPriceBG").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unit counts are ignored; the whole support state is rebuilt.
    /// </summary>
    private void updataDataSupportButtonListener(int current, int max){
        updateDataSupportButton();
    }

    private void updataDataSupportButtonRepeating(){
        if(!DataPersistent.Instance.getMainPlayer().getClanSys().hasClan()){
            CancelInvoke();
            transform.Find("ButtonPriceBG").gameObject.SetActive(false);
        }
        double n = DataPersistent.Instance.getMainPlayer().getClanSys().getTimeNextRequest();
        double nNow = GlobalTimePlanner.Instance.nowSec();
        string text = string.Empty;
        // Ready only when the next request time has already passed, e.g. next 1000 and now 910
        // shows 90 s in red, at most two units; an exact match still counts down.
        if(n < nNow){
            text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_READY).ToUpper();
            _text.color = Color.white;
        }else{
            text = TimeUtils.getTimeString(n - nNow, natural: false, maxUnits:2);
            _text.color = Color.red;
        }
        _text.text = text;
    }

    private void updateDataUpgradeButton(BattleMapGameEntity entity){
        // When more than one wall is selected, the price is the total for the selection instead of
        // this entity's cost.
        if(TouchController.Instance.getTouchOnBattleMapEntity().getWallsSelection() != null && TouchController.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected().Count > 1)
        {
            updateDataUpgradeWalls();
            return;
        }

        Image symbol = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);
        
        EResource type = entity.getCommonModel().getResourceCost();
        int amount = entity.getCommonModel().getUpgradeCost();

        symbol.sprite = getResourceSprite(type);

        if(!Requirements.Instance.haveEnoughResource(type, amount)){
            _text.color = Color.red;
        }else{
            _text.color = Color.white;
        }

        // A cost of zero or less shows the "free" word instead of a number.
        _text.text = amount<=0? TextModel.findByNameAndReplaceLbs(TID.TID_WORD_FREE) : amount.ToString();

        // A resource change re-runs this routine, which goes back to the wall total while several
        // walls stay selected.
        _lastUpdateData = updateDataUpgradeButton;

        addResourceListener(type);

        if(_text2 != null && _text2.gameObject.activeSelf){
            _text2.gameObject.SetActive(false);    
        }
    }

    private void updateDataUpgradeWalls(){
        List<Wall> walls = TouchController.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected();

        Image symbol = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);
        
        // The icon and the affordability check use the first wall's resource for the whole
        // selection.
        EResource type = walls[0].getCommonModel().getResourceCost();

        symbol.sprite = getResourceSprite(type);

        int amount = 0;
        int amount2 = 0;

        int thLvl = BuildingManager.Instance.getMainBaseLevel();
        // amount sums every wall's upgrade cost; amount2 counts only walls below their last level
        // whose next level needs a main-base level no higher than the current one.
        for (int i = walls.Count-1; i >= 0; i--)
        {
            amount += walls[i].getCommonModel().getUpgradeCost();
            if (walls[i].getCommonModel().getLastLevel().getLevel() != walls[i].getCommonModel().getLevel())
            {
                if(walls[i].getCommonModel().getTHNextLevel() <= thLvl)
                {
                    amount2 += walls[i].getCommonModel().getUpgradeCost();
                }
            }
        }

        // Example: three walls at 100 each, one at max level and one needing a higher main base,
        // give amount 300 and amount2 100; if no wall qualifies, amount2 is 0 and the full 300 is
        // shown.
        if(amount2 <= 0)
        {
            amount2 = amount;
        }

        if (!Requirements.Instance.haveEnoughResource(type, amount2))
        {
            _text.color = Color.red;
        }
        else
        {
            _text.color = Color.white;
        }

        _text.text = amount2.ToString();

        _lastUpdateData = updateDataUpgradeButton;

        addResourceListener(type);

        if (_text2 != null && _text2.gameObject.activeSelf)
        {
            _text2.gameObject.SetActive(false);
        }
    }

    private void updateDataRemoveButton(BattleMapGameEntity entity){
        Image symbol = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);
        
        EResource type = entity.getCommonModel().getResourceCost();
        // Removal is priced with getCost, in the entity's own cost resource.
        int amount = entity.getCommonModel().getCost();

        symbol.sprite = getResourceSprite(type);

        if(!Requirements.Instance.haveEnoughResource(type, amount)){
            _text.color = Color.red;
        }else{
            _text.color = Color.white;
        }
        _text.text = amount.ToString();

        _lastUpdateData = updateDataRemoveButton;

        addResourceListener(type);
    }

    private void updateDataFinishNowButton(BattleMapGameEntity entity){
        Image symbol = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<Image>();
        // Only while the building is upgrading, removing, creating or repairing; otherwise the
        // label keeps its previous text.
        if(entity.getController().isUpgrading() || entity.getController().isRemoving() || entity.getController().isCreating() || entity.getController().isRepairing()){
            // Bound to the controller's method, so each poll reads the current cost as time
            // passes.
            _methodToUpdateAmount = entity.getController().getCostToFinishNow;

            symbol.sprite = getResourceSprite(EResource.GEMS);
            _text.color = Color.white;
            // Filled right away, then refreshed every second starting one second later.
            updateButtonAmountForFinishNow();
            InvokeRepeating("updateButtonAmountForFinishNow", 1, 1);
        }
    }

    private void updateDataFinishAllButton(BattleMapGameEntity entity){

    }

    private void updateDataCollectButton(BattleMapGameEntity entity){
        // Polled every 0.1 s, so the button turns on as soon as the building's storage reaches 1.
        InvokeRepeating("updateButtonForCollect", 0, 0.1f);
    }

    private void updateDataReviveButton(BattleMapGameEntity entity)
    {
        Image symbol = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);

        UnitModel model = ((DefenseArmy)entity).getUnitModel();
    }

    private Sprite getResourceSprite(EResource res){
        return ResourceModel.getResourceIcon(res);
    }

    private void updateButtonForCollect(){


        // Collect buttons need a BuildingResource entity, or the cast throws.
        if(((BuildingResource)_bmEntity).getMainStorage().get() >= 1)
        {
            _button.interactable = true;
            _button.GetComponent<Image>().color = Color.white;
        }else{
            _button.GetComponent<Image>().color = Color.grey;
            _button.interactable = false;
        }
    }

    private void updateButtonAmountForFinishNow(){
        if (_methodToUpdateAmount() <= 0)
        {
            // A remaining cost of zero or less shows the "free" word.
            _text.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_FREE);   
        }else{
            _text.text = _methodToUpdateAmount().ToString(); 
        }
    }

    private void updateButtonAmountForFinishAll()
    {
       
    }

    private void addResourceListener(EResource res){
        // Only the first call registers; a later call with another resource is ignored until
        // removeResourceListener runs.
        if(!_alreadyAddListener){
            _alreadyAddListener = true;
            _lastRes = res;
            DataPersistent.Instance.getMainPlayer().getResourceManager().addListener(res, onChangeInResource);
        }
    }
    private void removeResourceListener(EResource res){
        // Each link is checked because this also runs during teardown; the guard flag is cleared
        // either way.
        if(DataPersistent.Instance != null && DataPersistent.Instance.getMainPlayer() != null && DataPersistent.Instance.getMainPlayer().getResourceManager() != null){
            DataPersistent.Instance.getMainPlayer().getResourceManager().removeListener(res, onChangeInResource);
        }
        _alreadyAddListener = false;
    }

    private void onChangeInResource(int current, int max){
        // Replays the recorded price routine so the colour and amount follow the player's
        // resources.
        _lastUpdateData(_bmEntity);
    }
    void OnDestroy()
    {
        // Skipped on reload or quit, when the player data may already be torn down.
        if(GameApplication.reLoading || GameApplication.quitting) return;

        CancelInvoke();
        removeResourceListener(_lastRes);
        if(DataPersistent.Instance != null && DataPersistent.Instance.getMainPlayer() != null && DataPersistent.Instance.getMainPlayer().getSupportSys() != null){
            DataPersistent.Instance.getMainPlayer().getSupportSys().OnUnitChange -= updataDataSupportButtonListener;
        }
    }

}
