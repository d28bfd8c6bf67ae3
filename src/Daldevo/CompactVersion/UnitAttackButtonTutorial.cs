/*
 * What the tutorial needs of a button of the attack bar (ViewAttackButtons.getButtonAt): the button
 * itself, whose rectangle it points the hand at. The attack bar's buttons (AttackItemButton) are
 * these buttons.
 */
using UnityEngine;

namespace Daldevo.CompactVersion
{
	public class UnitAttackButtonTutorial : MonoBehaviour
	{
	}
}
