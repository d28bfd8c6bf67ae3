/*
 * Displays a defense camp's unit count as current/max text, shown only while the building is
 * selected and not being placed. init builds the first text from the main storage. Capacity events
 * from army camps or PVE defense armies update it afterwards.
 */
using UnityEngine;

public class BHUDDefArmyCounter : BHUD
{
    private TextMesh    _text;
    private string      _currentText;
    public  Color       _defaultColor = Color.white;

    public override void init(){
        base.init();
        
        _text       = GetComponent<TextMesh>();
        _text.color = _defaultColor;

       int currentUnits = ((BuildingResource)_bmEntity).getMainStorage().get();
       int maxUnits     = ((BuildingResource)_bmEntity).getMainStorage().getMax();

        // For example 12 of 20 units reads 12/20; the string is cached so later updates can be
        // compared.
        _text.text = _currentText = currentUnits + "/" + maxUnits;

        selectedListener(_bmEntity.getController().isSelected());

        // The offset is set before positioning so setPositionInMiddleTop places the text 0.8
        // higher.
        _offsetYPosition = 0.8f;
        setPositionInMiddleTop();
    }

    protected override void registerAllListeners(){
        _bmEntity.getListenersInterface().addSelectedListener(selectedListener,1);
        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP || _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_PVE_DEFENSE_ARMY){
            ((DefenseArmy)_bmEntity).OnHousingSpaceChange += changeInCapacity;
        }
    }

    private bool selectedListener(bool selected){
        if(selected && !_bmEntity.getController().isPreCreating()){
            show();
        }else{
            hide();
        }
        return true;
    }
    
    private void changeInCapacity(int current, int max){
        string text = current + "/" + max;
        // Writes the TextMesh only when the text changes.
        if(_currentText != text){
                _currentText = _text.text = text;
        }
    }

    protected override void OnDestroy(){
        if(GameApplication.reLoading || GameApplication.quitting){ return; }
        base.OnDestroy();
        DefenseArmy defenseArmy = _bmEntity as DefenseArmy;
        if(defenseArmy != null){
            defenseArmy.OnHousingSpaceChange -= changeInCapacity;
        }
    }
}
