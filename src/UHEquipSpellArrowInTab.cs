/*
 * A helper state that points a bobbing screen arrow at the spell tab of the attack station dialog.
 * On every update it stops the arrow while the dialog has running Cocos actions, and restarts the
 * arrow once the dialog is still, not hiding and the tab was found.
 */
using Cocos2D;
using UnityEngine;

public class UHEquipSpellArrowInTab : UserHelperState
{
    GUIArrow _arrow;
    GUIElement _attackStationDialog;
    Transform _tabSpell;
    private float _offset = 20f;
    // Distancia de Movimiento
    private float _movement = 25f;
    private float _time = 0.4f;
    public UHEquipSpellArrowInTab(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        _attackStationDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackStationDialog).getDialog();

        _arrow =  SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenSpellHouse).GetComponent<GUIArrow>();

        const string path = "AttackStationDialog/Tabs/TabSpell";
        GameObject go = GameObject.Find(path);
        // If the tab is missing, _tabSpell stays null and update never starts the arrow.
        if(go!=null) _tabSpell = go.transform;
      
    }
    public override void update(float time)
    {
        base.update(time);
        if (_arrow.isAnimated())
        {
            // Stops the arrow while the dialog is animating, so it does not point at a tab that is
            // moving.
            if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_attackStationDialog.transform)>0)
                _arrow.finishAnimation();
        }
        else
        {
            if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_attackStationDialog.transform) <= 0 && !_attackStationDialog.isHiding() && _tabSpell != null)
            {
            
                // The arrow starts 20 units above the tab and moves 25 units up over 0.4 seconds.
                _arrow.setInitialPosition(_tabSpell.position + _offset * Vector3.up);
                _arrow.setMovement(Vector3.up * _movement);
                _arrow.setTime(_time);
                _arrow.startAnimation();
            }
        }
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}
