/*
 * Extends the full panel with a live countdown. updateData wires the finish-now button, caches the
 * energy system and enables the component, so Unity calls Update each frame. Update refreshes the
 * next-energy and full-energy times, the progress bar and the gem cost. Dispose disables the
 * component again. Clicking finish now disables the panel and hands off to the parent that is set,
 * checking the energy dialog first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIAttackEnergyNotFullContent : GUIAttackEnergyFullContent
{
	public TextMeshProUGUI NextEnergyTimeText;

	public TextMeshProUGUI FullEnergyTimeText;

	public TextMeshProUGUI GemsCostText;

	public Button FinishNow;

	private EnergySystem energySys;

	private int lastCostFinishNow;

	public GameObject BackGroundCard;

	public Image BarImage;

	public GUIAttackEnergyDialog Parent;

	public GUIArmyEnergyComplement Parent2;

	public override void updateData()
	{
		base.updateData();
		FinishNow.onClick.RemoveAllListeners();
		FinishNow.onClick.AddListener(ClickInFinishNow);
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		energySys = mainPlayer.getEnergySystem();
		base.enabled = true;
		// With -1 cached, the next Update rewrites the gem cost label for any non-negative cost.
		lastCostFinishNow = -1;
		ResourceManager resourceManager = mainPlayer.getResourceManager();
		int currentValue = resourceManager.getCurrentValue(EResource.ENERGY);
		int maxValue = resourceManager.getMaxValue(EResource.ENERGY);
		if (BackGroundCard != null)
		{
			// The background card shows only when at least two energy points are missing: 3/5
			// shows it, while 4/5 hides it.
			BackGroundCard.SetActive(maxValue - currentValue > 1);
		}
	}

	public void Dispose()
	{
		base.enabled = false;
		energySys = null;
	}

	private void Update()
	{
		double remainingTime = energySys.getRemainingTime();
		// Once the remaining time reaches zero or less, nothing is redrawn and the labels keep
		// their last values.
		if (!(remainingTime > 0.0))
		{
			return;
		}
		NextEnergyTimeText.text = TimeUtils.getFullTimeString(remainingTime);
		if (BarImage != null)
		{
			// The bar fills as the next point nears: if NextEnergyRemainingPC returns 0.25,
			// fillAmount is 0.75.
			BarImage.fillAmount = 1f - energySys.NextEnergyRemainingPC();
		}
		FullEnergyTimeText.text = TimeUtils.getFullTimeString(energySys.FullEnergyRemainingPC());
		// The label text is rebuilt only when the cost differs from the cached one.
		if (lastCostFinishNow != energySys.getCostToFinishNow())
		{
			lastCostFinishNow = energySys.getCostToFinishNow();
			GemsCostText.text = lastCostFinishNow.ToString();
		}
	}

	private void ClickInFinishNow()
	{
		// Disabling first stops Update from reading the energy system during the finish-now flow.
		base.enabled = false;
		if (Parent != null)
		{
			Parent.FinishNow();
		}
		else if (Parent2 != null)
		{
			Parent2.FinishNow();
		}
	}
}
