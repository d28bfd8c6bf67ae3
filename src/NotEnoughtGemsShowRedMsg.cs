/*
 * Handles a resource shortfall by showing the not-enough-gems message in red.
 */
using UnityEngine;

public class NotEnoughtGemsShowRedMsg : INotEnoughtResourcesBehaviour
{
    public void notEnoughtResources ()
	{
		SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_NOT_ENOUGHT_GEMS, Color.red);
	}
}
