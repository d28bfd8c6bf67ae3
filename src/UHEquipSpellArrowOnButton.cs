using Cocos2D;
using UnityEngine;

/// <summary>
/// A helper state that bobs the world arrow above the spells button. It looks the button up again
/// on each update until found, falling back to "AttackStationButton". It hides the arrow while the
/// button is inactive and restarts it once the button is active and has no running actions.
/// </summary>
public class UHEquipSpellArrowOnButton : UserHelperState
{
    GUIArrow _arrow;
    GUIBuildingButton _spellsButton;

    /// <summary>
    /// Set only when "SpellsButton" exists with a GUIBuildingButton; until then, update calls init
    /// again.
    /// </summary>
    bool _initialized;

    private float _offset = 1.1f;
    // Distancia de Movimiento
    private float _movement = 0.25f;
    private float _time = 0.4f;
    public UHEquipSpellArrowOnButton(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorld).GetComponent<GUIArrow>();
        GameObject go = GameObject.Find("SpellsButton");
        if (go != null)
        {
            _spellsButton = go.GetComponent<GUIBuildingButton>();
            if (_spellsButton != null)
            {
                _initialized = true;
            }
        }
    }

    public override void update(float time)
    {
        base.update(time);
        if (!_initialized)
        {
            init();
        }
        if (_spellsButton == null)
        {
            // Support for older versions
            GameObject go = GameObject.Find("AttackStationButton");
            // With neither button present, the update waits for a later frame.
            if (go == null) return;
            _spellsButton = go.GetComponent<GUIBuildingButton>();
            if (_spellsButton == null) return;
        }
        if (!_spellsButton.isActiveAndEnabled)
        {
            // While the button is inactive, a running arrow is stopped.
            if (_arrow.isAnimated())
            {
                _arrow.finishAnimation();
            }
        }
        else
        {
            if (!_arrow.isAnimated() && Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsButton.transform) <= 0 && _spellsButton.gameObject.activeSelf)
            {
                // The arrow starts 1.1 units above the button and moves 0.25 up over 0.4 seconds.
                _arrow.setInitialPosition(_spellsButton.transform.position + _offset * Vector3.up);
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
