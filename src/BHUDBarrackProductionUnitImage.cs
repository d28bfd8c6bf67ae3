/*
 * Shows the icon of the unit a barracks is training. init sets the first visibility from whether
 * production is on, positions the overlay and waits for the battle map load to tell running from
 * paused production. For barracks, production events are attached through the building's own
 * register and unregister events. Start, pause and finish events drive visibility, and imageSetted
 * allows one show per start until a pause or finish resets it. Change events and show() refresh
 * the sprite through setImage, which caches the last TID.
 */
using EvtaDor.Production;
using static UnitProfiles;
using UnityEngine;
using UnityEngine.UI;

public class BHUDBarrackProductionUnitImage : BHUD
{
    /// <summary>
    /// Makes init run only once per instance.
    /// </summary>
    private bool       _initialized;
    private bool    imageSetted;
    /// <summary>
    /// Last unit TID whose sprite was loaded; setImage skips reloading when the TID is unchanged,
    /// so a level change alone leaves the sprite as it is.
    /// </summary>
    private TID     _currentTID;

    public override void init(){
        if(_initialized){ return; }
        base.init();

        _initialized  = true;
        bool productionStarted = SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
        
        if(productionStarted){
            // show() reads the unit in progress, so it is called here only when production is on.
            show();
        }else{
            hide();
        }

        setPositionInMiddleTop();

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
    }

    protected override void registerAllListeners(){
        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK){
            Barrack barrack = (Barrack)_bmEntity;
            barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            // Subscribes straight away too, not only on the barrack's next register event.
            onRegisterListenersHandler();
        }
    }

    private void onRegisterListenersHandler(){
        SingletonMono<UnitProductionManager>.Instance.OnProductionStart  += onProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused += onProductionPauseHandler;
        // The production-changed and prototype-changed events both refresh the sprite through the
        // same handler.
        SingletonMono<UnitProductionManager>.Instance.OnProductionChanged += onUnitPrototypeInProgressChanged;
        SingletonMono<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged += onUnitPrototypeInProgressChanged;
    }

    private void onRemoveListenersHandler(){
        SingletonMono<UnitProductionManager>.Instance.OnProductionStart  -= onProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPauseHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionChanged -= onUnitPrototypeInProgressChanged;
        SingletonMono<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged -= onUnitPrototypeInProgressChanged;
    }

    private void onBattleMapLoaded(GameScene gameScene){
        UnitProductionManager production = SingletonMono<UnitProductionManager>.Instance;

        if(production != null){
            bool productionOn     = production.isProductionOn(_bmEntity.getID());
            // Short-circuits, so getProduction is read only when production is on. A running
            // production enables the component and shows it, a paused one disables and hides it,
            // and no production just hides it.
            bool productionPaused = productionOn && production.getProduction(_bmEntity.getID()).isPaused();
            
            if(productionOn){
               if(!productionPaused){
                    enabled = true;
                    show();
               }else{
                    enabled = false;
                    hide();
               }
            }else{
                hide();
            }
            
        }
    }

    private void onProductionStart(int buildingID, Production production){
        // imageSetted stops repeated start events from showing again until a pause or finish
        // clears it.
        if(buildingID == _bmEntity.getID() && !imageSetted){
            imageSetted = true;
            show();
        }
    }

    private void onProductionPauseHandler(int buildingID, Production production){
        if(buildingID == _bmEntity.getID()){
            if(production.isPaused()){
                imageSetted = false;
                hide();
            }else{
                // On resume it shows again only if it is not already visible.
                if(!isVisible()){
                    show();
                }
            }
        }
    }

    private void onProductionFinishHandler(int buildingID, Production production){
        if(buildingID == _bmEntity.getID()){
            hide();
            imageSetted = false;
        }
    }

    private void onUnitPrototypeInProgressChanged(int buildingID, Production production){
        // Ignores completed productions; one that passes is cast to UnitProduction to read the
        // unit in progress.
        if(buildingID == _bmEntity.getID() && production != null && !production.isCompleted()){
            UnitPrototypeData unitPrototypeData = ((UnitProduction)production).getUnitProtoypeInProgress();
            setImage(unitPrototypeData.tid, unitPrototypeData.level);
        }
    }

    public override void setPositionInMiddleTop(){
        base.setPositionInMiddleTop();
        // Vector3.right divided by -1 is (-1, 0, 0), so the overlay moves one world unit left of
        // the base position.
        transform.position = transform.position + Vector3.right/-1f;
    }

    public override void show(){
        base.show();

        // Each show re-reads the unit in progress from this building's current production and
        // refreshes the sprite.
        UnitProduction production = SingletonMono<UnitProductionManager>.Instance.getProduction(_bmEntity.getID()) as UnitProduction;
        UnitPrototypeData unitPrototypeData = production.getUnitProtoypeInProgress();
        
        setImage(unitPrototypeData.tid, unitPrototypeData.level);
    }

    private void setImage(TID tid, int level){
        if(_currentTID != tid){
            _currentTID = tid;
            // Loads the icon for the unit model at this TID and level from the GUI sprite cache
            // into the child named UnitImage.
            Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(BaseModel<UnitModel>.getByTID(tid, level).IconExportName);
            transform.Find("UnitImage").GetComponent<Image>().sprite = sprite;
        }
    }

    protected override void OnDestroy(){
        // During reload or quit nothing is unsubscribed and base teardown is skipped; otherwise
        // production events are removed directly, not through the barrack event.
        if(GameApplication.reLoading || GameApplication.quitting){ return; }
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
        Barrack barrack = _bmEntity as Barrack;
        if(barrack != null){
            barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        onRemoveListenersHandler();
        base.OnDestroy();
    }
}
