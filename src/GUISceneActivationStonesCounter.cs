/*
 * Shows the stones counter only while the main player's stones maximum is above zero. Visibility
 * is set in three places: sceneLoaded after the base check, onChangeInStones whenever the stones
 * resource changes, and OnEnable in the village, which also re-arms the listeners. onPlayerLoaded
 * attaches the stones listener only while the maximum is still zero or below, so the counter can
 * appear as soon as capacity arrives.
 */
using UnityEngine;

//Show and hide the listed GUIs
public class GUISceneActivationStonesCounter : GUISceneActivation
{


    protected override void Awake()
    {
        base.Awake();
        
        // In an attack scene, Awake leaves OnPlayerWasLoaded unsubscribed.
        if (!SingletonMono<SceneManager>.Instance.isAttack())
        {
            DataPersistent dp = Singleton<DataPersistent>.Instance;
            dp.OnPlayerWasLoaded -= onPlayerLoaded;
            dp.OnPlayerWasLoaded += onPlayerLoaded;
        }
    }

    private void OnEnable()
    {
        // Skipped while the first battle map is still loading and in any scene that is not the
        // village.
        if (!SceneManager.Instance.isLoadingTheFirstBattleMap() && SceneManager.Instance.isVillage())
        {
            DataPersistent dp = Singleton<DataPersistent>.Instance;
            Player p = dp.getMainPlayer();
            dp.OnPlayerWasLoaded -= onPlayerLoaded;
            dp.OnPlayerWasLoaded += onPlayerLoaded;
            // Applies the load handler directly to the player already loaded, then pushes the
            // current values through onChangeInStones so visibility matches now.
            onPlayerLoaded(dp.getMainPlayer(), true);
            int currentValue = p.getResourceManager().getCurrentValue(EResource.STONES);
            int maxValue = p.getResourceManager().getMaxValue(EResource.STONES);
            this.onChangeInStones(currentValue, maxValue);
        }
    }

    private void onPlayerLoaded(Player p, bool mainP)
    {
        // Example: a maximum of 0 attaches the listener; a later change to a maximum of 500
        // reaches onChangeInStones and activates the counter. A player who already has capacity
        // gets no listener.
        if (mainP && p.getResourceManager().getMaxValue(EResource.STONES) <= 0)
        {

            p.getResourceManager().removeListener(EResource.STONES, onChangeInStones);
            p.getResourceManager().addListener(EResource.STONES, onChangeInStones); // add to new player
        }
    }

    

    //Called when the scene is loaded, also at the first load.
    public override void sceneLoaded(GameScene gameScene)
    {
        base.sceneLoaded(gameScene);
        if (this.gameObject.activeSelf)
        {
            // Zero or negative capacity hides the counter even if the base check showed it.
            bool activate = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.STONES) > 0;
            this.gameObject.SetActive(activate);
        }
    }

    private void onChangeInStones(int currentValue, int maxValue)
    {
        bool activate = maxValue > 0;
        if (this.gameObject != null)
        {//avoid destroyed objects
            this.gameObject.SetActive(activate);
        }
    }

    protected override void OnDestroy()
    {
        // Each removal is guarded separately, because DataPersistent or the main player may be
        // gone during teardown.
        if (Singleton<DataPersistent>.Instance != null)
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoaded;
        if(Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.STONES, onChangeInStones);
        base.OnDestroy();
    }
}
