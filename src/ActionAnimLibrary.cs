/*
 * Factory methods that build Cocos2D actions for small sprite animations: jumps over walls,
 * bobbing, pulsing, tinting and wobbling. Most of them pair an action with its Reverse in a
 * sequence, so the node ends where it began. The RepeatForever variants loop that pair until the
 * caller stops them. Every call builds new action objects.
 */
using System;
using Cocos2D;
using UnityEngine;

public static class ActionAnimLibrary
{
	/// <summary>
	/// The total time equals duration. For example, duration 1 gives a 0.5 s jump up by 0.4 with a
	/// 0.125 arc, then the callback, then a 0.5 s jump back down.
	/// </summary>
	public static CCSequence createWallJumpAction(float duration, ISortingOrder sortingOrder)
	{
		CCJumpBy cCJumpBy = new CCJumpBy(duration / 2f, new Vector2(0f, 0.4f), 0.125f, 1u);
		CCFiniteTimeAction cCActionReverse = cCJumpBy.Reverse();
		// Runs between the two jumps, so the sorting order becomes 1000 at the top, before the
		// descent.
		Action<object> action = delegate
		{
			sortingOrder.setSortingOrder(1000);
		};
		CCCallFuncN cCActionCallBack = new CCCallFuncN(action);
		CCSequence result = new CCSequence(new CCFiniteTimeAction[]
		{
			cCJumpBy,
			cCActionCallBack,
			cCActionReverse
		});
		return result;
	}

	public static CCMoveBy createAttackOffsetAction(float duration, Vector2 offset)
	{
		CCMoveBy result = new CCMoveBy(duration, offset);
		return result;
	}

	/// <summary>
	/// The same jump as one half of the wall jump, at a fixed 0.5 s; moveDownWall undoes it.
	/// </summary>
	public static CCAction moveUpWall()
	{
		return new CCJumpBy(0.5f, new Vector2(0f, 0.4f), 0.125f, 1u);
	}

	public static CCAction moveDownWall()
	{
		return new CCJumpBy(0.5f, new Vector2(0f, -0.4f), 0.125f, 1u);
	}

	public static CCSequence selectUpDownAction()
	{
		// A 0.2 s bob: 0.08 up, then back down.
		CCMoveBy cCActionMoveBy = new CCMoveBy(0.1f, new Vector2(0f, 0.08f));
		CCFiniteTimeAction cCActionMoveBack = cCActionMoveBy.Reverse();
		return new CCSequence(cCActionMoveBy, cCActionMoveBack);
	}

	public static CCRepeatForever selectLightDarkAction()
	{
		// Darkens to 40 percent grey over 0.7 s, then returns to full white, a 1.4 s cycle.
		CCTintTo cCActionFadeOut = new CCTintTo(0.7f, 0.4f, 0.4f, 0.4f, 1f);
		CCTintTo cCActionFadeIn = new CCTintTo(0.7f, 1f, 1f, 1f, 1f);
		CCSequence action = new CCSequence(cCActionFadeOut, cCActionFadeIn);
		return new CCRepeatForever(action);
	}

	public static CCRepeatForever selectLightDarkColorAction(Color c, Color other)
	{
		// Swings between the two given colours; the node's starting colour is not restored.
		CCTintTo cCActionFadeOut = new CCTintTo(0.7f, c);
		CCTintTo cCActionFadeIn = new CCTintTo(0.7f, other);
		CCSequence action = new CCSequence(cCActionFadeOut, cCActionFadeIn);
		return new CCRepeatForever(action);
	}

	public static CCSequence selectScaleUpDownAction()
	{
		// The Reverse of a 1.08 scale divides by 1.08, so the net scale is unchanged after 0.2 s.
		CCScaleBy cCActionScaleBy = new CCScaleBy(0.1f, 1.08f);
		CCFiniteTimeAction cCActionScaleBack = cCActionScaleBy.Reverse();
		return new CCSequence(cCActionScaleBy, cCActionScaleBack);
	}

	public static CCRepeatForever selectScaleUpDownActionForEver()
	{
		CCScaleBy cCActionScaleBy = new CCScaleBy(0.5f, 1.08f);
		CCFiniteTimeAction cCActionScaleBack = cCActionScaleBy.Reverse();
		CCSequence action = new CCSequence(cCActionScaleBy, cCActionScaleBack);
		return new CCRepeatForever(action);
	}

	public static CCRepeatForever selectScaleUpDownActionForEver(float time)
	{
		// The same pulse with a half-period chosen by the caller; a full cycle takes twice time.
		CCScaleBy cCActionScaleBy = new CCScaleBy(time, 1.08f);
		CCFiniteTimeAction cCActionScaleBack = cCActionScaleBy.Reverse();
		CCSequence action = new CCSequence(cCActionScaleBy, cCActionScaleBack);
		return new CCRepeatForever(action);
	}

	public static CCRepeatForever rotateRightLeftForEver()
	{
		// Tilts 3 degrees and back every 0.4 s.
		CCRotateBy cCActionRotateBy = new CCRotateBy(0.2f, 3f);
		CCFiniteTimeAction cCActionRotateBack = cCActionRotateBy.Reverse();
		CCSequence action = new CCSequence(cCActionRotateBy, cCActionRotateBack);
		return new CCRepeatForever(action);
	}

	public static CCSequence selectUpDownManaChargeAction()
	{
		// Twice the lift of selectUpDownAction.
		CCMoveBy cCActionMoveBy = new CCMoveBy(0.1f, new Vector2(0f, 0.16f));
		CCFiniteTimeAction cCActionMoveBack = cCActionMoveBy.Reverse();
		return new CCSequence(cCActionMoveBy, cCActionMoveBack);
	}

	public static CCSequence selectScaleUpDownManaChargeAction()
	{
		// A much stronger pulse than selectScaleUpDownAction, at the same 0.2 s.
		CCScaleBy cCActionScaleBy = new CCScaleBy(0.1f, 1.32f);
		CCFiniteTimeAction cCActionScaleBack = cCActionScaleBy.Reverse();
		return new CCSequence(cCActionScaleBy, cCActionScaleBack);
	}

	public static CCRepeatForever questGUIBtnScaleForever()
	{
		CCScaleBy cCActionScaleBy = new CCScaleBy(1f, 1.08f);
		CCFiniteTimeAction cCActionScaleBack = cCActionScaleBy.Reverse();
		return new CCRepeatForever(new CCSequence(cCActionScaleBy, cCActionScaleBack));
	}

	public static CCRepeatForever chestGUIStartScaleForever()
	{
		CCScaleBy cCActionScaleBy = new CCScaleBy(1f, 1.15f);
		CCFiniteTimeAction cCActionScaleBack = cCActionScaleBy.Reverse();
		return new CCRepeatForever(new CCSequence(cCActionScaleBy, cCActionScaleBack));
	}

	public static CCRepeatForever badgeFlickering()
	{
		// Larger than the other looping pulses: 1.2 scale, with a 1 s cycle.
		CCScaleBy cCActionScaleBy = new CCScaleBy(0.5f, 1.2f);
		CCFiniteTimeAction cCActionScaleBack = cCActionScaleBy.Reverse();
		return new CCRepeatForever(new CCSequence(cCActionScaleBy, cCActionScaleBack));
	}
}
