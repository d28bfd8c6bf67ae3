/*
 * Fills the recharge-time label with the energy system's session time, formatted by
 * TimeUtils.getFullTimeString; it is also the base class of the not-full panel.
 */
using TMPro;
using UnityEngine;

public class GUIAttackEnergyFullContent : MonoBehaviour
{
	public TextMeshProUGUI EnergyRechargeTimeText;

	public virtual void updateData()
	{
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		EnergySystem energySystem = mainPlayer.getEnergySystem();
		ResourceManager resourceManager = mainPlayer.getResourceManager();
		EnergyRechargeTimeText.text = TimeUtils.getFullTimeString(energySystem.GetEnergySessionTime());
	}
}
