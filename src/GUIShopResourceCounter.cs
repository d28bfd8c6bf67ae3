/*
 * Keeps a text label in step with the main player's amount of one chosen resource. Awake finds the
 * child "Text" label and subscribes to the player-loaded event. If a main player already exists,
 * Awake also registers changeValues as that resource's listener and shows the value at once.
 * OnEnable refreshes the label, and OnDestroy unsubscribes unless the app is reloading or
 * quitting.
 */
using UnityEngine;

public class GUIShopResourceCounter : MonoBehaviour
{
    public EResource _resource;
    public int _curValue = 0;

    private TMPro.TextMeshProUGUI _currentResourceText;

    private void Awake()
    {
        _currentResourceText = transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
        _currentResourceText.text = "0";

        // Removing the handler before adding it means it is never attached twice.
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= this.handleOnPlayerWasLoaded;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += this.handleOnPlayerWasLoaded;

        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            handleOnPlayerWasLoaded(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
            changeValues(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(_resource), Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(_resource));
        }
    }

    private void handleOnPlayerWasLoaded(Player p, bool isMainPlayer)
    {

        // Only the main player's resource manager gets a listener, so other loaded players leave
        // the label alone.
        if (isMainPlayer)
        {
            ResourceManager playerResourceManager = p.getResourceManager();
            playerResourceManager.addListener(_resource, new ResourceManager.ResourceListener(changeValues));
        }
    }

    private void OnEnable()
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() == null)
        {
            return;
        }
        int n = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(_resource);
        // The label is rewritten only when the amount differs from the last shown one, e.g. 120
        // against a shown 100.
        if (n != _curValue)
        {
            changeValues(n, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(_resource));
        }
    }

    public void changeValues(int currentValue, int maxValue)
    {
        // The custom format "0." prints a whole number with no decimal point, so 250 shows as
        // "250".
        _currentResourceText.text =
            currentValue.ToString("0.");
        _curValue = currentValue;

    }

    void OnDestroy()
    {
        // During a reload or quit, both the unsubscribe and the listener removal are skipped.
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            return;
        }

        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= this.handleOnPlayerWasLoaded;

        // With no main player, only the event unsubscribe above is done.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() == null)
        {
            return;
        }

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(_resource, new ResourceManager.ResourceListener(changeValues));
    }
}
