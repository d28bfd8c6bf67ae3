/*
 * The PVE dialog (EDialogs.PreAttackDialog), opened from the village's attack button: the bandit
 * campaign screen (CampaignScene with its map) from which the player attacks a bandit camp or goes
 * to a multiplayer battle. While it is open GUIManager knows the PVE dialog is open.
 */
using UnityEngine;

public class GUIPreAttackDialog : GUIDialogContent
{
	private CampaignScene _campaignScene;

	protected override void init()
	{
		base.init();
		Transform campaign = transform.Find("CampaignScene");
		_campaignScene = campaign.GetComponent<CampaignScene>();
		if (_campaignScene == null)
		{
			_campaignScene = campaign.gameObject.AddComponent<CampaignScene>();
		}
		_campaignScene.init(this);
	}

	protected override void updateData()
	{
		_campaignScene.gameObject.SetActive(true);
		_campaignScene.refresh();
	}
}
