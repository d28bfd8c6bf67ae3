/*
 * Handles a resource shortfall by opening the shop entry dialog.
 */
using UnityEngine;

public class NotEnoughtGemsOpenShop : INotEnoughtResourcesBehaviour
{
    public void notEnoughtResources ()
	{
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.EnterShopDialog, null, null);
	}
}
