/*
 * Two-click end-battle button: the first click turns it into a green confirmation prompt that
 * reverts on a timer, and the second click ends the battle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EndBattleButton : MonoBehaviour
{
	private bool _confirmation;

	private int _invokeId;

	public void click()
	{
		// Confirming cancels the pending revert timer, disables the button against further clicks
		// and schedules clickInEndBattleHUD with a value of about 0.1.
		if (this._confirmation)
		{
			GlobalTimePlanner.Instance.unRegisterPlanner(this._invokeId);
			base.GetComponent<Button>().interactable = false;
			this._invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.10000000149011612, new InvokeTimeFinish(new Battle(AttackGUIManager.Instance.clickInEndBattleHUD)), 0.1f, 1f).id;
		}
		else
		{
			// The first click shows the prompt and schedules changeState with the value 10.0; when
			// the timer fires, changeState flips the button back to red unless the player has
			// confirmed.
			this.changeState();
			this._invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 10.0, new InvokeTimeFinish(new Battle(this.changeState)), 1f, 1f).id;
		}
	}

	/// <summary>
	/// Toggles _confirmation and swaps the label and sprite to match; both click and the timer call
	/// it.
	/// </summary>
	public void changeState()
	{
		if (this._confirmation)
		{
			this._confirmation = false;
			base.GetComponentInChildren<TextMeshProUGUI>().text = "End battle";
			string imageName = "gui_long_red_button";
			Sprite spr = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(imageName, false);
			base.GetComponent<Image>().sprite = spr;
		}
		else
		{
			this._confirmation = true;
			base.GetComponentInChildren<TextMeshProUGUI>().text = "Are You Sure?";
			string imageName2 = "gui_long_green_button";
			Sprite spr2 = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(imageName2, false);
			base.GetComponent<Image>().sprite = spr2;
		}
	}
}
