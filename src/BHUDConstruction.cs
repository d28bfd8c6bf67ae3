/*
 * Shows accept and decline buttons over a building while it is being placed. setupWith binds the
 * entity: when selected it positions the overlay, attaches a can-build listener and enables the
 * buttons; otherwise it detaches and hides. The can-build callback greys out and disables accept
 * while placement is blocked. Accept adds the current entity through BuildingManager. Decline is
 * refused during the tutorial; otherwise it hides the shared buttons and arrow and deletes the
 * entity. Both disable the buttons first.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDConstruction : BHUD
{
    /// <summary>
    /// Does not call base.init; it only rewires the two buttons.
    /// </summary>
    public override void init(){
        Button btnAccept    = transform.Find("ConstructionAcceptSprite"  ).GetComponent<Button>();
        Button btnDecline   = transform.Find("ConstructionDeclineSprite" ).GetComponent<Button>();
        btnAccept.onClick.RemoveAllListeners();
        btnDecline.onClick.RemoveAllListeners();
        Button.ButtonClickedEvent onClickListener = new Button.ButtonClickedEvent();
        onClickListener.AddListener(clickOnAcceptButton);
        // Assigning a new ButtonClickedEvent also drops listeners set in the Inspector, leaving
        // only the handler added here.
        btnAccept.onClick = onClickListener;

        onClickListener = new Button.ButtonClickedEvent();
        onClickListener.AddListener(clickOnDeclineButton);
        btnDecline.onClick = onClickListener;
    }

    public void setupWith(BattleMapGameEntity battleMapEntity,bool selected){
        if(_bmEntity != null && _bmEntity != battleMapEntity){
            _bmEntity.getListenersInterface().removeCanBuildListener(updateCanBuild);
        }
        _bmEntity = battleMapEntity;
        
        if(selected){
            setPositionInMiddleTop();
            registerAllListeners();
            setEnableButtons(true);
        }else{
            unRegisterAllListeners();
            hide();
        }
    }

    protected override void registerAllListeners(){
        // The can-build listener is attached only while the entity is pre-creating and the touch
        // state is CREATING_BUILDING.
        if(_bmEntity.getController().isPreCreating() && SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.CREATING_BUILDING){
            _bmEntity.getListenersInterface().addCanBuildListener(updateCanBuild, 1);
        }
        // Switching the object off and on re-runs Unity's OnDisable and OnEnable and leaves it
        // active.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public override void unRegisterAllListeners(){
        base.unRegisterAllListeners();
        if(_bmEntity != null){
            _bmEntity.getListenersInterface().removeCanBuildListener(updateCanBuild);
        }
    }

    public override void setPositionInMiddleTop(){
        Point size = _bmEntity.getCommonModel().getTotalSize();
        float posX = _bmEntity.getBlockingCenter().x;
        // Raises the overlay above the blocking center by the offset plus size.y*0.5*0.16375*0.5;
        // e.g. size.y 4 gives 0.16375.
        float posY = _bmEntity.getBlockingCenter().y + ((size.y*.5f)*Constants.TILE_SIZE_Y)*0.5f + _offsetYPosition;
        CSTransform.setPosition(transform, posX,posY);
    }

    //_______________________________________________________________________
    private bool updateCanBuild(bool canBuild){
        // With no entity it detaches and hides through setupWith; every path of this callback
        // returns true.
        if(_bmEntity == null){
            setupWith(null,false);
            return true;
        }
        setPositionInMiddleTop();
    
        // Skips the tint only when the entity is neither pre-creating nor in the CREATING_BUILDING
        // touch state.
        if(!_bmEntity.getController().isPreCreating() && SingletonMono<TouchController>.Instance.getState()!= TouchController.TouchState.CREATING_BUILDING){
            return true; 
        }
        Image   image    = transform.Find("ConstructionAcceptSprite/Button").GetComponent<Image>();
        Button  button   = transform.Find("ConstructionAcceptSprite"       ).GetComponent<Button>();
        
        if(canBuild){
            image.color       = Color.white;
            button.interactable = true;
        }else{
            image.color       = Color.grey;
            button.interactable = false;
        }
        return true;
    }

    public void clickOnAcceptButton(){
        setEnableButtons(false);
        Locator.getEffectSys().playEffect("GUIButtonEffect", null);
        Singleton<BuildingManager>.Instance.addCurrentEntity();
    }

    public void clickOnDeclineButton(){
        // During the tutorial the decline button does nothing.
        if(SingletonMono<GameInfo>.Instance.playingTutorial){ return; }

        setEnableButtons(false);
        Locator.getEffectSys().playEffect("GUIButtonEffect", null);
        SingletonMono<GUIManager>.Instance.showSharedConfirmationButtons(_bmEntity,false);
        SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(null,false);
        Singleton<BuildingManager>.Instance.deleteCurrentEntity();
    }

    private void setEnableButtons(bool enable){
        foreach(Button button in GetComponentsInChildren<Button>()){
            // Disables each Button component, not its GameObject, so the buttons stay drawn but
            // stop reacting to clicks.
            button.enabled = enable;
        }
    }

    protected override void OnDestroy() {
        if(GameApplication.reLoading || GameApplication.quitting){ return; }
        base.OnDestroy();
        _bmEntity.getListenersInterface().removeCanBuildListener(updateCanBuild);
    }
}
