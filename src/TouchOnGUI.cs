/*
 * Decides whether a touch belongs to the user interface and, if so, reports it as handled so the
 * listeners behind it do not receive it. On touch began it sets a flag when any finger is over a
 * UI-layer object, or over UI with nothing selected, or when a popup is open. The flag is kept for
 * the whole gesture and is cleared on release.
 */
using UnityEngine;

public class TouchOnGUI : TouchDelegate
{
    private Ray _ray;
    private bool _clickOnGui;

    private GUIManager _guiManager;

    void Start()
    {
    }

    public override void init() {
        base.init();
        _guiManager = SingletonMono<GUIManager>.Instance;

    }


    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // The GUI manager is looked up again on each touch, so it stays current if the manager
        // changes after init.
        _guiManager = SingletonMono<GUIManager>.Instance;
        setClickOnGUI(false);

        for (int i = 0; i < numberTouches; i++)
        {
            if (SingletonEntity<EvtaDor.GameInput>.Instance.isPointerOverGameObject(touch[i].buttonId))
            {
                GameObject currentSelectedObject = SingletonEntity<EvtaDor.GameInput>.Instance.getCurrentSelectedGameObject();
                if (currentSelectedObject != null)
                {
                    if (currentSelectedObject.layer == LayerMask.NameToLayer("UI")) setClickOnGUI(true);
                }
                else
                {
                    setClickOnGUI(true);
                }
            }

            _guiManager.checkSomePopUpOpen();
			if(_guiManager != null && _guiManager.isSomePopUpOpen()){
				setClickOnGUI(true);
			}
        }
        return _clickOnGui;
    }

    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {

        if (!_clickOnGui){
            _guiManager.checkSomePopUpOpen();
			if(_guiManager != null && _guiManager.isSomePopUpOpen()){
				setClickOnGUI(true);
			}
        }

        return _clickOnGui;
    }

    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // The flag is copied before it is reset, so the release still reports whether this gesture
        // belonged to the GUI.
        bool _gui = _clickOnGui;
        setClickOnGUI(false);
        return _gui;
    }

    public bool isClickOnGUI() { return _clickOnGui; }
    public void setClickOnGUI(bool clickOnGUI) { _clickOnGui = clickOnGUI; }
}
