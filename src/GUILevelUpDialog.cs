/*
 * Shows a short level-up banner whenever the main player's level changes. init hooks the player's
 * level-change event, either at once or after the main player is loaded. Each level change calls
 * show, which resets position and scale, starts a scale-up and then calls updateData. updateData
 * writes the level and waits until no fade is running on the canvas group, then schedules newHide
 * after _delayTime. newHide scales down and fades out, and hideFinal hides the element once that
 * animation time has passed.
 */
using Cocos2D;
using TMPro;
using UnityEngine;

public class GUILevelUpDialog : GUIElement
{
    private CanvasGroup _canvas;
    private Vector3 _initialPos;
    private TextMeshProUGUI _levelText;

    public float _animTime = 0.2f;
    public float _delayTime = 1.5f;
    public float _initialScale = 1.2f;
    public float _finalScale = 0.8f;


    public override void init()
    {
        base.init();
        // Taken out of GUIManager's element list right after the base init.
        SingletonMono<GUIManager>.Instance.removeGUIElement(this);

        _canvas = GetComponent<CanvasGroup>();
        _levelText = transform.Find("Dialog/Content/Image/LevelText").GetComponent<TextMeshProUGUI>();
        // If the main player already exists it is hooked now; otherwise the load event calls
        // onPlayerLoaded later, with a flag saying whether the loaded player is the main one.
        if(Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            onPlayerLoaded(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
        }
        else
        {
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoaded;
        }
    }

    private void onPlayerLoaded(Player p, bool mainP)
    {
        if (mainP)
        {
            // Removing before adding keeps a single subscription even if onPlayerLoaded runs more
            // than once for the same player info.
            p.getPlayerInfo().OnPlayerLevelChanged -= onPlayerLevelUp;
            p.getPlayerInfo().OnPlayerLevelChanged += onPlayerLevelUp;
        }
    }

    /// <summary>
    /// The level argument is ignored; updateData reads the level from the player info itself.
    /// </summary>
    private void onPlayerLevelUp(int level)
    {
        show();
    }

    public void updateData()
    {
        float verifyTime = 0.1f;
        _levelText.text = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString();
        // Only actions on the canvas group count here, which is the fade from newHide; the scale
        // in show targets the transform. While a fade runs, the check repeats every 0.1 s.
        // Otherwise the hide is queued _delayTime (1.5 s by default) later.
        if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_canvas) > 0)
        {
            //wait animation for finish
            SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), verifyTime, () => updateData(), verifyTime, 1);
        }
        else
        {
            SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayTime, () => newHide(), _delayTime, 1);
        }
    }

    public override void show(bool addToPopUpOpen = true)
    {
        // The first position seen is cached, treating a position with both x and y at zero as
        // unset, and every show snaps back to it.
        if (_initialPos.x == 0 && _initialPos.y == 0) _initialPos = transform.position;
        transform.position = _initialPos;
        // Scale returns to 1 before growing to _initialScale over _animTime, because newHide
        // leaves it at _finalScale.
        transform.localScale = Vector3.one;

        Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, _initialScale), transform, false);

        // Shown without being added to the open pop-ups, and the manager's pop-up-open flag is
        // cleared.
        base.show(false);
        SingletonMono<GUIManager>.Instance.setSomePopUpOpen(false);
        updateData();
    }

    public void newHide()
    {
        Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, _finalScale), transform, false);
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_animTime, 1, 0), _canvas, false);

        // hideFinal runs after _animTime, the same length as the scale and fade actions above.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animTime, () => hideFinal(), _animTime, 1);
    }

    private void hideFinal()
    {
        _hiden = true;
        hide();
    }

    public void OnDisable()
   {
      
   }
}
