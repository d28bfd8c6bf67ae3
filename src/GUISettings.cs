/*
 * Runs the settings dialog. `init` caches the button objects, hides the iOS group and subscribes
 * to unread support messages. `updateData` rereads audio, notification and social states and
 * repaints each toggle as a green or red sprite with localized text. Click handlers flip the
 * underlying systems and repaint. Links, achievements and cloud actions are deferred through the
 * global time planner. `OnDestroy` removes both event subscriptions.
 */
#region

using System;
using EvtaDor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

public class GUISettings : GUIDialogContent
{

    public delegate void VoidMethod();

    // UI
    private GameObject _musicButton;
    private GameObject _soundEffectButton;
    private GameObject _languageButton;
    private GameObject _languageScroll;
    /// <summary>
    /// Language picked in the scroll, held until the confirmation dialog is accepted.
    /// </summary>
    private string _languageSelected;
    private GameObject _facebookButton;
    private GameObject _notificationButton;
    private GameObject _cloudButton;

    // Achievements
    private VoidMethod _methodWhenLogin = null;

    // Customer notification
    private GameObject _customerNotification;
    /// <summary>
    /// The URL waiting for the deferred `openLink()` overload, because the timer callback takes no
    /// arguments.
    /// </summary>
    private string _lastLink;

    /// <summary>
    /// Last unread count reported by the support manager. It decides between showing FAQs and a
    /// conversation.
    /// </summary>
    private int _unreadConversations;

    #region init methods

    protected override void init()
    {
        base.init();

        // UI
        _musicButton = transform.Find("TopButtons/Music/Button").gameObject;
        _soundEffectButton = transform.Find("TopButtons/SoundEffect/Button").gameObject;
        _languageButton = transform.Find("TopButtons/Language/Button").gameObject;
        _languageScroll = _languageButton.transform.parent.Find("Scroll").gameObject;
        _facebookButton = transform.Find("MiddleButtons/Facebook/Button").gameObject;
        _customerNotification = transform.Find("BotButtons/HelpSupport/Notification").gameObject;
        _notificationButton = transform.Find("BotButtons/Notifications").gameObject;
        _cloudButton = transform.Find("MiddleButtons/Android/GooglePlay/Button").gameObject;
        transform.Find("MiddleButtons/IOS").gameObject.SetActive(false);
        SingletonMono<HelpshiftManager>.Instance.OnNumberUnreadMessages += onChangeUnreadConversationsNumber;
        // Starts the badge hidden until the first unread count arrives.
        updateCustomerNotificationButton(0);
    }

    #endregion

    #region display methods

    protected override void updateData()
    {
        // The count comes back through `onChangeUnreadConversationsNumber`, not as a return value.
        SingletonMono<HelpshiftManager>.Instance.checkAmountUnreadMessages();

        // music button
        bool isOn = Locator.getAudioSys().isAmbientOn();
        setButtonColor(_musicButton, isOn ? Color.green : Color.red);
        setText(_musicButton, isOn ? TID.TID_WORD_ON : TID.TID_WORD_OFF);

        // Sound effects button
        isOn = Locator.getAudioSys().isSFXOn();
        setButtonColor(_soundEffectButton, isOn ? Color.green : Color.red);
        setText(_soundEffectButton, isOn ? TID.TID_WORD_ON : TID.TID_WORD_OFF);

        // Language button
        _languageScroll.SetActive(false);

        // Notification Button
        isOn = NotificationsManager.NOTIFICATION_ENABLED;
        setButtonColor(_notificationButton, isOn ? Color.green : Color.red);
        setText(_notificationButton, isOn ? TID.TID_WORD_ON : TID.TID_WORD_OFF);

        setButtonColor(_facebookButton, isOn ? Color.green : Color.red);
        setText(_facebookButton, isOn ? TID.TID_WORD_DISCONNECTED : TID.TID_SETTINGS_CLOUD_MSG_DISCONNECT);

        // Removing before adding keeps repeated `updateData` calls from stacking handlers.
        // Removing a handler that was never added does nothing.
        SingletonMono<SocialPlatform>.Instance.OnStateChanged -= HandleStateChanged;
        SingletonMono<SocialPlatform>.Instance.OnStateChanged += HandleStateChanged;
        // The event fires only on change, so the current state is applied directly here.
        HandleStateChanged(SingletonMono<SocialPlatform>.Instance.GetState());
    }

    #endregion

    #region UI button colors

    /// <summary>
    /// Only `Color.red` and `Color.green` are mapped to sprites, and every caller passes one of
    /// these two.
    /// </summary>
    private void setButtonColor(GameObject go, Color color)
    {
        var strName = string.Empty;
        if (color == Color.red)
        {
            strName = "gui_long_red_button";
        }
        if (color == Color.green)
        {
            strName = "gui_long_green_button";
        }
        var newSprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(strName);
        // `GetComponentInChildren` returns the first `Image` found, checking the object itself
        // before its children.
        go.GetComponentInChildren<Image>().sprite = newSprite;
    }

    public void setText(GameObject go, TID tidText)
    {
        // Resolves the text id to its localized string before display.
        var strText = TextModel.findByNameAndReplaceLbs(tidText);
        go.GetComponentInChildren<TextMeshProUGUI>().text = strText;
    }

    public void clickInMusicButton()
    {
        // `toggleAmbient` returns the new state, so the button shows the state after the flip.
        bool isOn = Locator.getAudioSys().toggleAmbient();
        setButtonColor(_musicButton, isOn ? Color.green : Color.red);
        setText(_musicButton, isOn ? TID.TID_WORD_ON : TID.TID_WORD_OFF);
    }

    public void clickInSoundEffectButton()
    {
        bool isOn = Locator.getAudioSys().toggleSFX();
        setButtonColor(_soundEffectButton, isOn ? Color.green : Color.red);
        setText(_soundEffectButton, isOn ? TID.TID_WORD_ON : TID.TID_WORD_OFF);
    }

    public void clickInLanguageButton()
    {
    }

    /// <summary>
    /// The choice is stored while the confirmation dialog waits. Accepting reads
    /// `_languageSelected` later, after this method has returned.
    /// </summary>
    public void clickInSomeLanguageButton(string language)
    {
        var data = new GUIConfirmationDialogInfo()
        {
            acceptMethod = clickAcceptInLanguageButton,
            cancelMethod = clickCancelInLanguageButton,
            headerText = TID.TID_SETTINGS_CHANGE_LANGUAGE_HEADER,
            mainText = TID.TID_SETTINGS_CHANGE_LANGUAGE,
            oneButton = false
        };
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(data);

        _languageSelected = language;
    }

    private void clickAcceptInLanguageButton()
    {
        _languageScroll.SetActive(false);

        // `Enum.Parse` is case-sensitive and throws `ArgumentException` if the string names no
        // `GameInfo.Language` member.
        var gameLanguage = (GameInfo.Language)Enum.Parse(typeof(GameInfo.Language), _languageSelected);
        SingletonMono<GameInfo>.Instance.gameLanguage = gameLanguage;
    }

    private void clickCancelInLanguageButton()
    {
    }

    public void clickInFacebookButton()
    {
        // Logging out repaints at once. Logging in repaints only in `OnFbLogIn` once the result
        // arrives.
        bool isLoggedIn = SingletonMono<FacebookSDK>.Instance.isFBLogin();
        if (isLoggedIn)
        {
            SingletonMono<FacebookSDK>.Instance.FBLogOut();
            setButtonColor(_facebookButton, Color.red);
            setText(_facebookButton, TID.TID_WORD_DISCONNECTED);
        }
        else
        {
            SingletonMono<FacebookSDK>.Instance.FBLogIn(OnFbLogIn);
        }
    }

    private void OnFbLogIn(bool success)
    {
        setButtonColor(_facebookButton, success ? Color.green : Color.red);
        setText(_facebookButton, success ? TID.TID_SETTINGS_CLOUD_MSG_DISCONNECT : TID.TID_WORD_DISCONNECTED);
    }

    #endregion

    #region Achievements
    public void clickInAchievements()
    {
        // Runs `clickInAchievementsDelayed` through the time planner, with a fresh id, instead of
        // calling it directly.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, new InvokeTimeFinish(clickInAchievementsDelayed), 0.2f, 1);
    }

    private void clickInAchievementsDelayed()
    {
    }
    private void signInAtAchievement(bool success)
    {
        if (success)
        {
            clickInAchievementsDelayed();
        }
    }
    #endregion

    #region Cloud

    public void clickInCloudButton()
    {
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, new InvokeTimeFinish(clickInCloudButtonDelayed), 0.2f, 1);
    }

    /// <summary>
    /// Only starts or ends authentication. The cloud button is repainted by `HandleStateChanged`
    /// when the platform reports its new state.
    /// </summary>
    private void clickInCloudButtonDelayed()
    {
        if (SingletonMono<SocialPlatform>.Instance.IsAuthenticatedSuccess())
        {
            SingletonMono<SocialPlatform>.Instance.UnAuthenticate();
        }
        else
        {
            SingletonMono<SocialPlatform>.Instance.Authenticate(false);
        }
    }

    private void HandleStateChanged(SocialPlatform.State state)
    {
        // Only `AuthSuccess` paints green. Every other state paints red with the disconnected
        // text.
        Color color = state == SocialPlatform.State.AuthSuccess ? Color.green : Color.red;
        setButtonColor(_cloudButton, color);
        setText(_cloudButton, state == SocialPlatform.State.AuthSuccess ? TID.TID_SETTINGS_CLOUD_MSG_DISCONNECT : TID.TID_WORD_DISCONNECTED);
    }

    #endregion


    #region Reload

    /// <summary>
    /// Turns game input back on and flags the application to reload.
    /// </summary>
    public void delayedReload()
    {
        SingletonEntity<GameInput>.Instance.setActive(true);
        SingletonMono<GameApplication>.Instance.setReload(true);
    }

    #endregion


    #region TopButtons

    /// <summary>
    /// The local flag is negated rather than reread after the change, so the button shows the state
    /// that was requested.
    /// </summary>
    public void clickInNotification()
    {
        bool isOn = NotificationsManager.NOTIFICATION_ENABLED;
        if (!isOn)
        {
            NotificationsManager.setNotificationEnable();
        }
        else
        {
            NotificationsManager.setNotificationDisable();
        }
        isOn = !isOn;
        setButtonColor(_notificationButton, isOn ? Color.green : Color.red);
        setText(_notificationButton, isOn ? TID.TID_WORD_ON : TID.TID_WORD_OFF);
    }

    public void openTermsOfService()
    {
        openLink("http://studio.example/terms-of-use");
    }

    public void openCustomerService()
    {
        openLink("http://studio.example/customer-support");
    }

    /// <summary>
    /// Reset to false by `openHelpSupportDelayed`.
    /// </summary>
    private bool _openingHelpSupport;

    public void openHelpSupport()
    {
        Application.OpenURL("http://www.studio.example/customer-support");
    }

    public void openHelpSupportDelayed()
    {
        // A count of zero or less opens the FAQs, and any positive count opens the conversation.
        if (_unreadConversations <= 0)
        {
            SingletonMono<HelpshiftManager>.Instance.showFAQs();
        }
        else
        {
            SingletonMono<HelpshiftManager>.Instance.showConversation();
        }
        _openingHelpSupport = false;
    }

    public void openCredits()
    {
        openLink("http://studio.example/");
    }

    public void openPrivacyPolicy()
    {
        openLink("http://studio.example/privacy-policy");
    }

    /// <summary>
    /// Null or empty links are ignored. Otherwise input is disabled until the deferred overload
    /// re-enables it and opens the URL. A second call before the timer fires overwrites
    /// `_lastLink`, so the pending callbacks open the latest link.
    /// </summary>
    private void openLink(string link)
    {
        if (!string.IsNullOrEmpty(link))
        {
            _lastLink = link;
            SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.15f, new InvokeTimeFinish(openLink), 0.15f, 1);
            SingletonEntity<GameInput>.Instance.setActive(false);
        }
    }

    private void openLink()
    {
        SingletonEntity<GameInput>.Instance.setActive(true);
        Application.OpenURL(_lastLink);
    }

    #endregion

    #region Customer notification

    /// <summary>
    /// Keeps the count for `openHelpSupportDelayed` and refreshes the badge.
    /// </summary>
    private void onChangeUnreadConversationsNumber(int numberUnreadMessages)
    {
        _unreadConversations = numberUnreadMessages;
        updateCustomerNotificationButton(numberUnreadMessages);
    }

    private void updateCustomerNotificationButton(int numberUnreadMessages)
    {
        if (_customerNotification != null)
        {
            // The badge is visible only for a positive count, but its text is set in every case.
            // For example, 3 shows "3".
            _customerNotification.SetActive(numberUnreadMessages > 0);
            var text = _customerNotification.GetComponentInChildren<TextMeshProUGUI>();
            if (text != null)
            {
                text.text = string.Empty + numberUnreadMessages;
            }
        }
    }

    #endregion

    /// <summary>
    /// The singletons may be gone during teardown, so each unsubscribe checks for an instance
    /// first.
    /// </summary>
    private void OnDestroy()
    {
        if (SingletonMono<HelpshiftManager>.Instance != null)
            SingletonMono<HelpshiftManager>.Instance.OnNumberUnreadMessages -= onChangeUnreadConversationsNumber;
        if (SingletonMono<SocialPlatform>.Instance != null)
            SingletonMono<SocialPlatform>.Instance.OnStateChanged -= HandleStateChanged;
    }

}
