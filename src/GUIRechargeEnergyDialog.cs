/*
 * Shows what an energy refill costs in gems and carries out the refill. show calls updateData,
 * which forces a redraw and then polls updateEnergy every 0.1 seconds, recomputing the cost only
 * when current energy changes; hide cancels the polling. clickInRefill hides the dialog, spends
 * gems for the missing energy, sends the refill command and refills locally. It then goes to
 * attack in the village or starts another battle elsewhere. If no energy is missing, it skips
 * payment and goes straight on.
 */
using Prot2D.Game;
using TMPro;
using UnityEngine;

public class GUIRechargeEnergyDialog : GUIElement
{
    private TextMeshProUGUI _costRechargeText;
    /// <summary>
    /// Energy value last drawn. -1 forces the next updateEnergy to redraw.
    /// </summary>
    private int _currentValue = 0;

    public override void init()
    {
        base.init();
        _costRechargeText = transform.Find("ImageBg/Button/Text").GetComponent<TextMeshProUGUI>();
        SingletonMono<BothGUIManager>.Instance.addGUIElement(this); 
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        updateData();
    }

    public void updateData()
    {
        _currentValue = -1;
        updateEnergy();
        // Invoked by method name, so the string must match updateEnergy exactly.
        InvokeRepeating("updateEnergy", 0, 0.1f);
    }

    private void updateEnergy()
    {
        int currentEnergy = Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem().getCurrent();
        if (currentEnergy != _currentValue)
        {
            _currentValue = currentEnergy;
            int energyPrice = BaseModel<GlobalsModel>.FindByName("ATTACK_ENERGY_GEM_COST").NumberValue;
            EnergySystem energySystem = Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem();
            // Cost is missing energy times the per-unit gem cost. With max 10, current 7 and cost
            // 3, that is 3*3 = 9 gems.
            int emptyEnergy = (energySystem.getMax() - energySystem.getCurrent());
            int refillPrice = emptyEnergy * energyPrice;
            _costRechargeText.text = refillPrice.ToString();
        }
    }

    public void clickInRefill()
    {
        int energyPrice = BaseModel<GlobalsModel>.FindByName("ATTACK_ENERGY_GEM_COST").NumberValue;
        EnergySystem energySystem = Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem();
        int emptyEnergy = (energySystem.getMax() - energySystem.getCurrent());
        int refillPrice = emptyEnergy * energyPrice;
        // Hidden before payment, so the dialog stays closed even if spending fails.
        hide();
        if (refillPrice > 0)
        {
            // The server command, local refill and next step happen only if spendGems succeeds;
            // otherwise nothing more is done.
            if (SingletonMono<GUIManager>.Instance.spendGems(refillPrice))
            {
                Client.sendCmd(CMD.RefillEnergy);
                energySystem.refill();
                if (SingletonMono<SceneManager>.Instance.isVillage())
                {
                    // In the village, the attack starts only if the attack conditions pass.
                    if (SingletonMono<GUIManager>.Instance.checkAttackConditions(false, false)) SingletonMono<GUIManager>.Instance.goToAttack();
                }
                else
                {
                    SingletonMono<AttackGUIManager>.Instance.battleAgain();
                }
            }
        }
        else
        {
            if (SingletonMono<SceneManager>.Instance.isVillage())
            {
                if (SingletonMono<GUIManager>.Instance.checkAttackConditions(false, false)) SingletonMono<GUIManager>.Instance.goToAttack();
            }
            else
            {
                SingletonMono<AttackGUIManager>.Instance.battleAgain();
            }
        }
    }

    public override void hide()
    {
        base.hide();
        // Stops every pending Invoke on this component, which ends the 0.1 s polling.
        CancelInvoke();
    }
}
