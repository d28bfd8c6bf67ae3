/*
 * Collector boost marker placed at the building's middle top and hidden at start; it subscribes to
 * no events, so other code toggles it through setShow.
 */
using UnityEngine;

public class BHUDBoostCollector : BHUD
{
    public override void init(){
        base.init();
        setPositionInMiddleTop();
        hide();
    }

    protected override void registerAllListeners(){
    }

    public void setShow(bool showSignal){
        if(showSignal){
            show();
        }else{
            hide();
        }
    }

    protected override void OnDestroy() {
        if(GameApplication.reLoading || GameApplication.quitting){ return; }
        base.OnDestroy();
    }
}
