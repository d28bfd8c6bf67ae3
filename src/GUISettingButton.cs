/*
 * Settings button with a badge that shows the Helpshift unread-message count. Awake subscribes to
 * the manager's count and init events and starts a check. Each check first hides the badge and
 * then asks the manager to recount; counts delivered through OnNumberUnreadMessages reach
 * updateUnreadNumberMessages. A positive count shows the number and starts a looping pulse through
 * the Cocos2D action manager. Zero hides the badge, stops the pulse and resets its scale. A check
 * also runs whenever the base scene test shows the button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SocialPlatforms;
using Cocos2D;

public class GUISettingButton : GUISceneActivation {
    /// <summary>
    /// Public and never assigned in this class, so it has to be set on the object;
    /// updateUnreadNumberMessages uses it without a null check.
    /// </summary>
    public GameObject _notificationBadge;

    protected override void Awake()
    {
        base.Awake();
        SingletonMono<HelpshiftManager>.Instance.OnNumberUnreadMessages += updateUnreadNumberMessages;
        SingletonMono<HelpshiftManager>.Instance.OnInitHelpshift += checkNotificationBadge;
        // Starts with the badge hidden and unscaled before any count arrives.
        updateUnreadNumberMessages(0);
        checkNotificationBadge();

    }

    protected override bool showInCurrentScene()
    {
        // Piggybacks on the visibility test so that a check runs each time the button is going to
        // be shown.
        bool valueReturn = base.showInCurrentScene();
        if(valueReturn){
            this.checkNotificationBadge();
        }
        return valueReturn;
    }

    /**
     * To Check if there is unread messages.
     */
    private void checkNotificationBadge()
    {
        // Clears the badge first, so a stale count is not shown while the new one is pending.
        updateUnreadNumberMessages(0);
        SingletonMono<HelpshiftManager>.Instance.checkAmountUnreadMessages();
    }

    private void updateUnreadNumberMessages(int numberUnreadMessages)
    {
        if (numberUnreadMessages > 0)
        {//show
            if(!_notificationBadge.activeSelf){
                _notificationBadge.SetActive(true);
            }
            // The number and the pulse are applied only when a TextMeshProUGUI child exists.
            TextMeshProUGUI text = _notificationBadge.GetComponentInChildren<TextMeshProUGUI>();
            if (text != null)
            {
                text.text = "" + numberUnreadMessages;
                initNotificationFlickering();
            }
        }
        else
        {//hide
            if (_notificationBadge.activeSelf)
            {
                _notificationBadge.SetActive(false);
            }
            finishNotificationFlickering();
        }
    }




    private void initNotificationFlickering()
    {
        // A new pulse starts only when no action is running on the badge, so repeated positive
        // counts do not stack animations. Each cycle takes 0.5 s up to scale 1.2 and 0.5 s back to
        // 1.0, repeating forever.
        if (CCActionManager.Instance.NumberOfRunningActionsInTarget(_notificationBadge.transform) <= 0)
        {
            float timeseconds = 0.5f;
            float zoomedScale = 1.2f;
            CCScaleTo scale1 = new CCScaleTo(timeseconds, zoomedScale);
            CCScaleTo scale2 = new CCScaleTo(timeseconds, 1.0f);
            CCSequence seqScale = new CCSequence(scale1, scale2);
            CCRepeatForever forRev = new CCRepeatForever(seqScale);
            CCActionManager.Instance.AddAction(forRev, _notificationBadge.transform, false);


        }
    }

    private void finishNotificationFlickering()
    {
        // Guarded because this also runs from OnDisable during teardown, when either object may
        // already be gone.
        if (CCActionManager.Instance != null && _notificationBadge != null)
        {
            if (CCActionManager.Instance.NumberOfRunningActionsInTarget(_notificationBadge.transform) > 0)
                CCActionManager.Instance.RemoveAllActionsFromTarget(_notificationBadge.transform);
            // Resets the scale, so a pulse stopped mid-cycle does not leave the badge enlarged.
            _notificationBadge.transform.localScale = Vector3.one;
        }

    }

    /// <summary>
    /// Hiding the button stops the pulse; only a later positive count restarts it.
    /// </summary>
    private void OnDisable()
    {
        finishNotificationFlickering();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (SingletonMono<HelpshiftManager>.Instance != null)
        {
            SingletonMono<HelpshiftManager>.Instance.OnNumberUnreadMessages -= updateUnreadNumberMessages;
            SingletonMono<HelpshiftManager>.Instance.OnInitHelpshift -= checkNotificationBadge;
        }
    }
}
