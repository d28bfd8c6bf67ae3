/*
 * Warns that gold storage is full, showing the player's maximum and current gold. "Yes" starts an
 * attack, going through the village attack checks when in the village, and "No" just closes the
 * dialog.
 */
using TMPro;
using EvtaDor;

public class GUIStorageFullDialog : GUIElement
{
    public TextMeshProUGUI _maxStorage;
    public TextMeshProUGUI _currentStorage;
    #region init methods
    public override void init()
    {
        base.init();
        // Registers with the shared GUI manager so the dialog can be shown later.
        SingletonMono<BothGUIManager>.Instance.addGUIElement(this);
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);

        updateData();
    }
    #endregion

    public void updateData()
    {
        // The maximum is prefixed with the label, for example a cap of 5000 shows "Max. 5000".
        _maxStorage.text = "Max. " + Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.GOLD).ToString();
        _currentStorage.text = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.GOLD).ToString();
    }

    public void clickOnYes()
    {
        // In the village the attack starts only if `checkAttackConditions` passes. Elsewhere the
        // attack manager starts it directly. The dialog hides in both cases, even when the checks
        // fail.
        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            if (SingletonMono<GUIManager>.Instance.checkAttackConditions(true, false))
            {
                SingletonMono<GUIManager>.Instance.goToAttack();
            }
        }
        else
        {
            SingletonMono<AttackGUIManager>.Instance.goToAttack();
        }
        hide();
    }

    public void clickOnNo()
    {
        hide();
    }

    public override void hide()
    {
        base.hide();
        // Cancels every `Invoke` still pending on this behaviour.
        CancelInvoke();
    }
}
