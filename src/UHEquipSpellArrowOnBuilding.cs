using Cocos2D;
using UnityEngine;

/// <summary>
/// A helper state that places the world arrow above the attack station building and starts it
/// bobbing once, in init. Updates add nothing beyond the base state.
/// </summary>
public class UHEquipSpellArrowOnBuilding : UserHelperState
{
    private GUIArrow _arrow;
    // Building spell house
    private Building _spellHouse;
    private Vector3 _spellHousePos;
    // Distancia hasta el edificio 
    private float _offset = 1.4f;
    // Distancia de Movimiento
    private float _movement = 0.5f;
    private float _time = 0.5f;

    public UHEquipSpellArrowOnBuilding(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorld).GetComponent<GUIArrow>();
        _spellHouse = SingletonMono<BattleMap>.Instance.getBuildingByType<AttackStation>(TID.TID_BUILDING_ATTACK_STATION);
        _spellHousePos = _spellHouse.getBlockingCenter();
        
        // Clears any running actions on the arrow before it is repositioned and restarted.
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_arrow.transform);
        // The arrow starts 1.4 units above the building's blocking center and moves 0.5 up over
        // 0.5 seconds.
        _arrow.setInitialPosition(_spellHousePos + _offset * Vector3.up);
        _arrow.setMovement(Vector3.up * _movement);
        _arrow.setTime(_time);
        _arrow.startAnimation();
    }

    public override void update(float time)
    {
        base.update(time);
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}
