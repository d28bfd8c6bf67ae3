/*
 * The find opponent button of the tournament dialog (the Button on its object). refreshFields shows the attack energy left
 * (current/max) and whether a battle can start now; a click goes to a multiplayer battle when the
 * attack conditions hold (GUIManager shows what is missing otherwise).
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FindOpponentBtn : MonoBehaviour
{
	public Button Button;
	public TextMeshProUGUI EnergyText;

	public void refreshFields()
	{
		findWidgets();
		EnergySystem energySystem = Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem();
		int current = energySystem.getCurrent();
		EnergyText.text = current + "/" + energySystem.getMax();
		EnergyText.color = current > 0 ? Color.white : Color.red;

		Button.onClick.RemoveAllListeners();
		Button.onClick.AddListener(ClickInFindOpponent);
	}

	public void ClickInFindOpponent()
	{
		if (SingletonMono<GUIManager>.Instance.checkAttackConditions(false, false))
		{
			SingletonMono<GUIManager>.Instance.goToAttack();
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The widgets not set on the view are its children of the same names.
	/// </summary>
	private void findWidgets()
	{
		if (Button == null)
		{
			Button = GetComponent<Button>();
		}
		EnergyText = findIfMissing(EnergyText, "EnergyText");
	}

	private T findIfMissing<T>(T current, string path) where T : Component
	{
		return current != null ? current : transform.Find(path).GetComponent<T>();
	}
}
