/*
 * Shows a prompt above an idle barracks asking the player to train troops. It hides while the
 * building is selected, upgrading or being created, while it has any production, and while
 * population is full. init hides the prompt and, for barracks only, waits for the battle map to
 * load. Then it subscribes to selection, upgrade, production, capacity and population events and
 * works out the starting visibility. Most handlers re-check visibility through setSelected(false)
 * when the building is not selected. unRegisterAllListeners removes every one of those
 * subscriptions.
 */
using EvtaDor.Production;
using UnityEngine;

public class BHUDBarrackProductionTrain : BHUD
{
    /// <summary>
    /// Tint applied to the Image component in init; as a public field it can be set in the
    /// Inspector.
    /// </summary>
    public Color _defaultColor = Color.white;

    public override void init()
    {
        base.init();
        
        hide();

        setPositionInMiddleTop();
        GetComponent<UnityEngine.UI.Image>().color = _defaultColor;

        // Only barracks wait for the battle map load; other building types attach no listeners, so
        // their prompt stays hidden after init.
        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK){
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
        }
    }

    public override void setPositionInMiddleTop(){
        base.setPositionInMiddleTop();
        Vector2 normalScale    = GetComponent<RectTransform>().sizeDelta;
        // Doubles the RectTransform size after base positioning, e.g. 40×30 becomes 80×60; each
        // call doubles the current size again, so two calls give four times the prefab size.
        normalScale = normalScale * 2f;
        GetComponent<RectTransform>().sizeDelta = normalScale;
    }
    
    private void battleMapLoaded(GameScene gameScene){
        // Unsubscribes first so the setup below runs only for the first battle map load after
        // init.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;

        _bmEntity.getListenersInterface().addSelectedListener(setSelected,1);
        _bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
        _bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
        SingletonMono<UnitProductionManager>.Instance.OnProductionStart += onOnProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;

        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK){
            ((Barrack)_bmEntity).OnCapacityChange += onCapacityChange;
        }

        Singleton<DataPersistent>.Instance.getMainPlayer()
                                        .getResourceManager()
                                        .addListener(EResource.POBLATION,onChangeInResource);

        // Works out the first visibility once every listener is attached.
        setSelected(false);
    }

    /// <summary>
    /// Starting or pausing production for this building always hides the prompt, whatever the
    /// selection state.
    /// </summary>
    private void onOnProductionStart(int buildingID, Production production){
        if(buildingID == _bmEntity.getID()){
            setShow(false);
        }
    }

    private void onProductionPaused(int buildingID, Production production){
        if(buildingID == _bmEntity.getID()){
            setShow(false);
        }
    }

    private void onProductionFinishHandler(int buildingID, Production production){
        if(buildingID == _bmEntity.getID()){
            // Shows again only when the finished production is not paused, the building is not
            // selected and population has room; unlike setSelected, it does not look for a
            // remaining production record.
            bool productionPaused = production.isPaused();

            if(!productionPaused){
                if(!_bmEntity.getController().isSelected()){
                    bool noMorePob =  Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.POBLATION);
                    setShow(!noMorePob);
                }else{
                    setShow(false);
                }
            }else{
                setShow(false);
            }
        }
    }

    public void onCapacityChange(){
        Barrack barrack = (Barrack)_bmEntity;

        if(!barrack.getController().isSelected()){
            setSelected(false);
        }
    }

    /// <summary>
    /// For either population value, an unselected building is re-checked through setSelected, which
    /// reads fullness from the resource manager itself.
    /// </summary>
    public void onChangeInResource(int currentPoblation, int maxPoblation){
        if(currentPoblation < maxPoblation){
            if(!_bmEntity.getController().isSelected()){
                setSelected(false);
            }
        }else{
            if(!_bmEntity.getController().isSelected()){
                setSelected(false);
            }
        }
    } 

    public void startUpgrade(){
        setShow(false);
    }

    public void finishUpgrade(bool ok){
        if(!_bmEntity.getController().isSelected()){
            setSelected(false);
        }
    }

    /// <summary>
    /// Registered as the selection listener and reused as the shared re-check; it always returns
    /// true. Selecting hides the prompt. Deselecting shows it only when the building is neither
    /// upgrading nor being created, has no production record and population is not full.
    /// </summary>
    public bool setSelected(bool selected){
        if(selected){
            setShow(false);
        }else{
            // Returns without changing visibility while upgrading or being created.
            if(_bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating()){
                return true;
            }

            bool productionPaused   = false;
            Production production  = SingletonMono<UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
            
            // Any production record for this building, running or paused, counts here and keeps
            // the prompt hidden.
            if(production != null) { productionPaused = true; }

            if(!productionPaused && !Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.POBLATION)){
                // setShow(true) is called only while the GameObject is inactive.
                if(!base.gameObject.activeSelf){
                    setShow(true);
                }
            }else{
                setShow(false);
            }
        }
        return true;
    }

    public void setShow(bool showGraphic){
        if(showGraphic){
            show();
        }else{
            hide();
        }
    }

    /// <summary>
    /// Removes every subscription made in battleMapLoaded, and also the pending scene-load handler
    /// for when the map never loaded.
    /// </summary>
    public override void unRegisterAllListeners()
    {
        base.unRegisterAllListeners();
        _bmEntity.getListenersInterface().removeSelectedListener(setSelected);
        _bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
        SingletonMono<UnitProductionManager>.Instance.OnProductionStart -= onOnProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPaused;

        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK){
            ((Barrack)_bmEntity).OnCapacityChange -= onCapacityChange;
        }

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager()
                                                          .removeListener(EResource.POBLATION, onChangeInResource);
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
    }

    protected override void OnDestroy() {
        // While the application is reloading or quitting, base teardown is skipped entirely.
        if(GameApplication.reLoading || GameApplication.quitting){ return; }
        base.OnDestroy();
    }
}
