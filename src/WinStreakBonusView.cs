/*
 * The win streak of the tournament dialog: the stars won in a row in the tournament
 * (Tournament.WinStreak, which a battle without stars resets) and the extra crowns a three-star win
 * would give now (Tournament.GetWinStreakCrownsBonus). Init must run before Open.
 */
using TMPro;
using UnityEngine;

public class WinStreakBonusView : MonoBehaviour
{
	private const int MAX_STARS_IN_A_BATTLE = 3;

	public TextMeshProUGUI StreakText;
	public TextMeshProUGUI BonusText;

	private Tournament _tournament;

	public void Init(Tournament tournament)
	{
		findWidgets();
		_tournament = tournament;
	}

	public void Open()
	{
		gameObject.SetActive(true);
		if (_tournament == null)
		{
			return;
		}

		StreakText.text = _tournament.WinStreak.ToString();
		BonusText.text = "+" + _tournament.GetWinStreakCrownsBonus(MAX_STARS_IN_A_BATTLE);
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The widgets not set on the view are its children of the same names.
	/// </summary>
	private void findWidgets()
	{
		StreakText = findIfMissing(StreakText, "StreakText");
		BonusText = findIfMissing(BonusText, "BonusText");
	}

	private T findIfMissing<T>(T current, string path) where T : Component
	{
		return current != null ? current : transform.Find(path).GetComponent<T>();
	}
}
