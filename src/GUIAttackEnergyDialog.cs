/*
 * Shows the main player's attack energy as current/max and switches between a full-energy panel
 * and a not-full panel with a countdown and a gem-priced finish-now option. show rewires the
 * background button to hide the dialog and then calls updateData. While energy is not full,
 * updateData subscribes onEnergyChange to energy changes. Each change unsubscribes, stops the
 * not-full panel and calls updateData again, which subscribes again if energy is still not full.
 * hide and FinishNow remove the subscription.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIAttackEnergyDialog : GUIElement
{
	public GUIAttackEnergyFullContent FullContent;

	public GUIAttackEnergyNotFullContent NotFullContent;

	public TextMeshProUGUI AmountCapacityText;

	public TextMeshProUGUI NoMoreAttackEnergyText;

	public Button ExitButton;

	public Button BgButton;

	public override void init()
	{
		// Registers with BothGUIManager under its type name and starts inactive. Both content
		// components begin disabled, so the not-full panel's Update does not run until its
		// updateData enables it.
		base.name = GetType().Name;
		SingletonMono<BothGUIManager>.Instance.addGUIElement(this);
		if (base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(false);
		}
		FullContent.enabled = false;
		NotFullContent.enabled = false;
	}

	public override void show(bool addToPopUpOpen = true)
	{
		base.show(addToPopUpOpen);
		// Removing the listeners first keeps repeated show calls from stacking hide listeners.
		BgButton.onClick.RemoveAllListeners();
		BgButton.onClick.AddListener(hide);
		updateData();
	}

	public virtual void updateData()
	{
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		EnergySystem energySystem = mainPlayer.getEnergySystem();
		ResourceManager resourceManager = mainPlayer.getResourceManager();
		AmountCapacityText.text = resourceManager.getCurrentValue(EResource.ENERGY) + "/" + resourceManager.getMaxValue(EResource.ENERGY);
		FullContent.gameObject.SetActive(energySystem.isFull());
		NotFullContent.gameObject.SetActive(!energySystem.isFull());
		NoMoreAttackEnergyText.gameObject.SetActive(!energySystem.isFull());
		if (energySystem.isFull())
		{
			FullContent.updateData();
			return;
		}
		// Parent lets the not-full panel's finish-now button route back to this dialog's
		// FinishNow.
		NotFullContent.Parent = this;
		NotFullContent.updateData();
		// onEnergyChange removes this listener before calling updateData again, so each refresh
		// replaces the previous subscription.
		resourceManager.addListener(EResource.ENERGY, onEnergyChange);
	}

	private void onEnergyChange(int current, int max)
	{
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		ResourceManager resourceManager = mainPlayer.getResourceManager();
		resourceManager.removeListener(EResource.ENERGY, onEnergyChange);
		// Dispose disables the panel's per-frame Update and clears its energy system reference
		// before the refresh decides which panel to show.
		NotFullContent.Dispose();
		updateData();
	}

	public override void hide()
	{
		base.hide();
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		ResourceManager resourceManager = mainPlayer.getResourceManager();
		resourceManager.removeListener(EResource.ENERGY, onEnergyChange);
	}

	public void FinishNow()
	{
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		EnergySystem energySystem = mainPlayer.getEnergySystem();
		int costToFinishNow = energySystem.getCostToFinishNow();
		// If the gems cannot be spent, a loaded CampaignScene is sent back instead; in both cases
		// the dialog closes at the end.
		if (SingletonMono<GUIManager>.Instance.spendGems(costToFinishNow, null))
		{
			ResourceManager resourceManager = mainPlayer.getResourceManager();
			// Unsubscribing before energySystem.FinishNow means any energy change it triggers does
			// not rebuild the panels of a dialog that hide closes next.
			resourceManager.removeListener(EResource.ENERGY, onEnergyChange);
			energySystem.FinishNow();
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_FINISH_NOW_ENERGY);
			SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.white);
			Locator.getEffectSys().playEffect("GUIButtonEffect");
			Locator.getEffectSys().playEffect("TrainingFinished");
		}
		else
		{
			GameObject gameObject = GameObject.Find("CampaignScene");
			if (gameObject != null)
			{
				gameObject.GetComponent<CampaignScene>().back();
			}
		}
		hide();
	}
}
