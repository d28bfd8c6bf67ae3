/*
 * Places the world-space research arrow above the research lab as soon as the state starts. update
 * does nothing beyond the base call, so the arrow keeps animating until finish.
 */
using Cocos2D;
using UnityEngine;

public class UHResearchTutArrowOnBuilding : UserHelperState
{
	private GUIArrow _arrow;

	private float _offset = 1.4f;

	private float _movement = 0.5f;

	private float _time = 0.5f;

	private Building _researchLab;

	private Vector3 _researchLabPos;

	public UHResearchTutArrowOnBuilding(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override void init()
	{
		this._arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorldResearch).GetComponent<GUIArrow>();
		this._researchLab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
		// The lab exists here because the guide is only created after checkForResearhLabTut has
		// found it.
		this._researchLabPos = this._researchLab.getBlockingCenter();
		// Clears any actions still running on the shared arrow before restarting it, then sets it
		// 1.4 units above the lab's blocking center.
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._arrow.transform);
		this._arrow.setInitialPosition(this._researchLabPos + this._offset * Vector3.up);
		this._arrow.setMovement(Vector3.up * this._movement);
		this._arrow.setTime(this._time);
		this._arrow.startAnimation();
	}

	public override void update(float time)
	{
		base.update(time);
	}

	public override void finish()
	{
		this._arrow.finishAnimation();
	}
}
