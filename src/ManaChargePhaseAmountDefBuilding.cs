/*
 * Shows a mana charge building's phase progress as a filled UI image over a background sprite,
 * both sorted from the building's center cell. init starts at phase 0 and sets the orders; each
 * phase change moves the finished color to the background, restarts the fill empty in the next
 * phase's color and bounces the indicator. dispose stops those actions before destroying the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class ManaChargePhaseAmountDefBuilding : MonoBehaviour {
	private RayDefenseBuilding manaChargeDef;

	public Image fillingImage;
	public SpriteRenderer bgSpRenderer;

	public void init(RayDefenseBuilding manaChargeDef) {
		this.manaChargeDef = manaChargeDef;
		handleOnPhaseChanged(0);
		setSortingOrder();
	}

	private void setSortingOrder() {
		int orders = TileUtils.calculateLayerSortingOrder(manaChargeDef.getBlockingCenterCell(), Constants.BATTLE_MAP_GRID_SPACE.numCols);
		// E.g. a cell order of 100 becomes 95, giving the background 96 and the fill canvas 97, so
		// the fill draws over its background.
		orders -= 5;

		fillingImage.canvas.sortingOrder = orders+2;
		bgSpRenderer.sortingOrder = orders + 1;
	}

	private void handleOnPhasePCChanged(float curPhasePC) {
		fillingImage.fillAmount = curPhasePC;
	}

	private void handleOnPhaseChanged(int curPhase) {
		// The background takes the color of the phase just finished before the fill switches to
		// the next phase's color.
		bgSpRenderer.color = fillingImage.color;

		// At the last phase the fill is hidden and only the background remains.
		if (curPhase == manaChargeDef.buildingModel.ManaChargeMaxPhases) {
			fillingImage.enabled = false;
		} else {
			fillingImage.fillAmount = 0;
			fillingImage.color = ColorExtensions.getManaChargePhaseColor(curPhase+1);
		}

		// Phase 0, as passed by init, sets up without the bounce.
		if (curPhase > 0) {
			jumpAndScale();
		}
	}

	private void jumpAndScale()  {
		CCSequence manaChargeUpDown = ActionAnimLibrary.selectUpDownManaChargeAction();
		CCSequence manaChargeScaleUpDown = ActionAnimLibrary.selectScaleUpDownManaChargeAction();
		Transform stp = this.transform;
		
		CCActionManager.Instance.AddAction(manaChargeUpDown, stp, false);
		CCActionManager.Instance.AddAction(manaChargeScaleUpDown, stp, false);
	}

	public void dispose() {
		// Actions on the transform are removed before the object is destroyed.
		CCActionManager.Instance.RemoveAllActionsFromTarget(this.transform);
		GameObject.Destroy(this.gameObject);
	}

}
