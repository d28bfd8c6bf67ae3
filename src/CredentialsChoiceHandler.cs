
/// <summary>
/// Shows the cloud-save switch prompt only at a moment the UI can display it. Ask does nothing when
/// the app will reload on unpause, a purchase is in progress, or the cloud ID already equals the
/// client ID. During game start, a loading scene or an active transition, it waits for the
/// transition to report Open, unsubscribes, and then shows the prompt. Showing the prompt enables
/// game input and subscribes to app pause; the first pause closes the popup and unsubscribes.
/// Accepting marks the app to reload, and declining signs out of the social platform.
/// </summary>
public class CredentialsChoiceHandler
{
    private CheckForExistingGameState checkForGS;
    private SocialPlatform social;

    public CredentialsChoiceHandler(SocialPlatform social, UserProfileSocial userSocial)
    {
        this.social = social;
        checkForGS = new CheckForExistingGameState(social, userSocial);
    }

    public void Ask()
    {
        if (!SingletonMono<GameApplication>.Instance.willReloadOnUnpause()
            && !SingletonMono<GameApplication>.Instance.isPurchasing()
            && !checkForGS.cloudIdEqualsPlayerId())
        {
            if (SingletonMono<SceneManager>.Instance.isStartingTheGame()
                || SingletonMono<SceneManager>.Instance.isLoadingScene()
                || SingletonMono<SceneManager>.Instance.isTransitionOn())
            {
                SingletonMono<SceneManager>.Instance.getTransition().OnTransitionStateChanged += OnTransitionStateChanged;
            }
            else
            {
                showChoice();
            }
        }
    }

    void OnTransitionStateChanged(object sender, ScenesTransition.StateArgs e)
    {
        if (e.state == ScenesTransition.State.Open)
        {
            SingletonMono<SceneManager>.Instance.getTransition().OnTransitionStateChanged -= OnTransitionStateChanged;
            showChoice();
        }
    }

    void showChoice()
    {
        if (!SingletonMono<GameApplication>.Instance.willReloadOnUnpause())
        {
            SingletonEntity<EvtaDor.GameInput>.Instance.setActive(true);
            checkForGS.showGameStateChoice(acceptCallback);
            SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handlerOnAppPauseEvent;
        }
    }

    void acceptCallback(bool accept)
    {
        if (accept)
        {
            SingletonMono<GameApplication>.Instance.setReload(true);
        }
        else
        {
            social.UnAuthenticate();
        }
    }

    void handlerOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
    {   
        if (e.pause)
        {
            checkForGS.closePopUp();
            SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= handlerOnAppPauseEvent;
        }
    }
}
