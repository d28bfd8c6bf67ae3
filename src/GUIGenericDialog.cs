/*
 * A shared dialog frame with a header, back and exit buttons and a background. It shows one
 * GUIDialogContent at a time and keeps one previous page in _lastDialog for back navigation.
 * setDialog moves the prior active page into _lastDialog. show then either swaps pages inside the
 * already open frame, disabling the previous page and turning on the back button, or opens the
 * frame through base.show. hide and onDisable choose between returning to the previous page,
 * moving on after a short timer, or closing fully and notifying GUIManager. _goingBack is set by
 * the click handlers when a previous page exists, and it selects the return path.
 */
using UnityEngine;
using Cocos2D;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUIGenericDialog : GUIElement
{
    protected GameObject _headerBg;
    protected RectTransform _imageBg;
    protected TextMeshProUGUI _headerText;
    protected UIButton _background;
    protected UIButton _backButton;
    protected UIButton _exitButton;

    /// <summary>
    /// True while returning to the previous page; show clears it.
    /// </summary>
    protected bool _goingBack;
    protected BattleMapGameEntity _entity;
    protected ICommonModel _model;

    private GUIDialogContent _activeDialog;
    private GUIDialogContent _lastDialog;

    public override void init()
    {
        base.init();

        _imageBg = transform.Find("ImageBg").GetComponent<RectTransform>();
        _headerBg = transform.Find("ImageBg/Headers/HeaderBg").gameObject;
        _headerText = transform.Find("ImageBg/Headers/Text").GetComponent<TextMeshProUGUI>();
        _background = transform.Find("Background").GetComponent<UIButton>();
        _backButton = transform.Find("ImageBg/Headers/Back").GetComponent<UIButton>();
        _exitButton = transform.Find("ImageBg/Headers/Exit").GetComponent<UIButton>();

        // Open and close animations each last 0.2 seconds.
        _timeToShow = 0.2f;
        _timeToHide = 0.2f;
    }

    public override void show(bool addToPopUpOpen = true)
    {
        // If the previous page is still enabled, the frame is already open, so only the pages swap
        // and the new page gets a back button.
        if (_lastDialog != null && _lastDialog.enabled)
        {
            _lastDialog.onDisable();
            _activeDialog.setShowBackButtonTemp(true);
        }
        else if (!_goingBack)
        {
            setShowAndHideAnim(_activeDialog.hasAnimationWhenOpenAndClose());
            base.show(addToPopUpOpen);
        }

        // Entity and model are re-read on every show, so a pair restored by showDelayed reaches
        // the page.
        _entity = SingletonMono<GUIManager>.Instance.getCurrentEntity();
        _model = SingletonMono<GUIManager>.Instance.getCurrentModel();

        _activeDialog.update(_entity, _model);
        _activeDialog.show();
        _activeDialog.onEnable();

        _goingBack = false;
    }

    /// <summary>
    /// When going back, GUIManager's previous entity and model are restored before show reads them.
    /// </summary>
    private void showDelayed()
    {
        if (_goingBack && SingletonMono<GUIManager>.Instance != null)
        {
            //set back entity and model
            SingletonMono<GUIManager>.Instance.restoreLastData();
        }

        show();
    }

    protected override void onEnable()
    {
        base.onEnable();

        if (_activeDialog)
        {
            _activeDialog.onEnable();
        }
    }

    public override void hide()
    {
        // A single page closes the whole frame, using that page's animation setting, or animation
        // when no page is active.
        if (_lastDialog == null)
        {
            if (_activeDialog != null)
            {
                setShowAndHideAnim(_activeDialog.hasAnimationWhenOpenAndClose());
            }
            else
            {
                setShowAndHideAnim(true);
            }
            base.hide();            

            if (isVisible() && !isHiding())
            {
                if (_lastDialog != null)
                {
                    if (!_goingBack)
                    {
                        _lastDialog.hide();
                    }
                    else
                    {
                        onDisable();
                    }
                }
                else
                {
                    _activeDialog.hide();
                }
            }
        }
        else
        {
            // With a previous page, base.hide is skipped and the page change runs directly, so the
            // frame stays open.
            onDisable();
        }
    }

    protected override void onDisable()
    {
        base.onDisable();

        // 0.016 seconds is used as the timer delay before showDelayed runs.
        float timePass = 0.016f;
        if (_lastDialog != null)
        {
            if (_goingBack)
            {
                _activeDialog.onDisable();
                // Here the active page differs from _lastDialog, so setDialog moves the active
                // page into _lastDialog, and the next line clears it; after going back there is no
                // previous page.
                setDialog(_lastDialog);

                _lastDialog = null;

                showDelayed();
            }
            else
            {
                // Not going back: the previous page is switched off and the active page is shown
                // again after the short timer.
                _lastDialog.onDisable();

                if (SingletonMono<GlobalTimePlanner>.Instance != null)
                {
                    SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),
                        timePass, new InvokeTimeFinish(showDelayed), timePass, 1);
                }
            }
        }
        else
        {
            // Full close: GUIManager hides its dialog if it has a current entity; otherwise its
            // last data is restored first and checked again.
            if (SingletonMono<GUIManager>.Instance != null)
            {
                if (SingletonMono<GUIManager>.Instance.getCurrentEntity() != null)
                {
                    SingletonMono<GUIManager>.Instance.hideDialog();
                }
                else
                {
                    SingletonMono<GUIManager>.Instance.restoreLastData();
                    if (SingletonMono<GUIManager>.Instance.getCurrentEntity() != null)
                    {
                        SingletonMono<GUIManager>.Instance.hideDialog();
                    }
                }
            }

            if(_activeDialog)
            {
                _activeDialog.onDisable();
            }

            // Cleared so that the next setDialog does not record a closed page as the previous
            // one.
            _activeDialog = null;
        }
    }

    /// <summary>
    /// Example: with A active, setDialog(B) gives last A and active B; calling setDialog(B) again
    /// leaves last unchanged.
    /// </summary>
    public void setDialog(GUIDialogContent activeDialog)
    {
        if (_activeDialog != null && _activeDialog != activeDialog)
        {
            _lastDialog = _activeDialog;
        }

        _activeDialog = activeDialog;
    }

    public void setLastDialog(GUIDialogContent lastDialog)
    {
        _lastDialog = lastDialog;
    }

    public GameObject getHeaderBg()
    {
        return _headerBg;
    }

    public TextMeshProUGUI getHeaderText()
    {
        return _headerText;
    }

    public RectTransform getImageBg()
    {
        return _imageBg;
    }

    public UIButton getBackground()
    {
        return _background;
    }

    public UIButton getBackButton()
    {
        return _backButton;
    }

    public UIButton getExitButton()
    {
        return _exitButton;
    }

    public GUIDialogContent getActiveDialog()
    {
        return _activeDialog;
    }

    public void setGoingBack(bool goingBack)
    {
        _goingBack = goingBack;
    }

    public bool isGoingBack()
    {
        return _goingBack;
    }

    public void clickInExit()
    {
        // Clicks are ignored while any Cocos2D action runs on this transform, such as the scale
        // effect.
        if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(transform) > 0)
            return;

        // The return path is taken whenever a previous page exists, whichever button was pressed.
        _goingBack = _lastDialog != null;

        _activeDialog.clickInExit();
    }

    public void clickInBack()
    {
        if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(transform) > 0)
            return;

        _goingBack = _lastDialog != null;
        
        _activeDialog.clickInBack();
    }

    public void clickInBackgrond()
    {
        if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(transform) > 0)
            return;

        _goingBack = _lastDialog != null;

        _activeDialog.clickInBackgrond();
    }

    public void hideAll()
    {
        if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(transform) > 0)
            return;

        // The previous page is dismissed and cleared first, so the hide call takes the full-close
        // path.
        if (_lastDialog != null)
        {
            _lastDialog.onDisable();
        }
        _lastDialog = null;
        hide();
        
        _goingBack = false;
    }
}
