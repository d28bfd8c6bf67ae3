/*
 * Runs timed visual actions on one sprite object and its direct child sprites through Cocos2D
 * action managers. These cover wall moves, jumps, attack offsets, the selection pulse, colour
 * tints and scale pulses. Active colour and scale effects are bits in colorFlags and scaleFlags,
 * and AEL.getActionColor turns the colour bits into one blended colour. Actions are tagged with
 * their flag value, so repeating an effect can find and remove the running one first. Only the
 * parent's actions carry finish callbacks that clear bits; children get copies without them.
 */
using Cocos2D;
using EvtaDor.Effects;
using UnityEngine;

/**
 * 1個物件有1個colorFlags跟scaleFlags，
 * 所以effect指定的物件，建議盡可能是不同物件，只有pos能同時改兩個effect以上
 * 每個物件都會初始化自己一個SpRendererActionTool，所以功能大致上要一模一樣
 */
public class SpRendererActionTool: ISortingOrder {
	// 不同顏色效果互相覆蓋
	int colorFlags;
	// 不同縮放大小效果互相覆蓋
	int scaleFlags;
	SpriteRenderer spRenderer;
	Transform spriteTransform;
	// 紀錄特定效果開始前的位置
	Vector2 spPos;

	/// <summary>
	/// Zero flags means no colour or scale effect is active.
	/// </summary>
	public SpRendererActionTool (GameObject ob) {
		spRenderer = ob.GetComponent<SpriteRenderer>();
		spriteTransform = ob.transform;
		colorFlags = 0;
		scaleFlags = 0;
	}

	/// <summary>
	/// This constructor leaves colorFlags and scaleFlags at the C# default of zero.
	/// </summary>
	public SpRendererActionTool (Transform obT) {
		spRenderer = obT.GetComponent<SpriteRenderer>();
		spriteTransform = obT;
	}

	/// <summary>
	/// 儲存目前物件位置
	/// </summary>
	public void SaveSpPos()
	{
		// Must be called before a down move, because resetJumpPos restores this saved position
		// when the move finishes.
		spPos = spriteTransform.localPosition;
	}

	/// <summary>
	/// Only the colour bits are reported; scale bits are not exposed.
	/// </summary>
	public int getFlags () {
		return colorFlags;
	}

	/**
	 * 設定特效
	 */
	public void addAction (ActionFlags action, bool isBattle, float duration = 0, Vector2 offset = new Vector2()) {
		// isBattle routes only the wall up and down moves to the battle action manager; every
		// other case uses the regular manager.
		switch (action) {
			// move相關不驗證重複與否，用相同的話會生硬
		case ActionFlags.up:
			CCAction upAction = ActionAnimLibrary.moveUpWall();
			if(isBattle){
				// Clearing the transform's actions first stops an earlier move from fighting the
				// new one.
				Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(spriteTransform);
				Singleton<CCActionManagerBattle>.Instance.AddAction(upAction, spriteTransform, false);
			} else {
				Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(spriteTransform);
				Singleton<CCActionManager>.Instance.AddAction(upAction, spriteTransform, false);
			}

			// The sprite stays in "ItemsAir" while raised; the down sequence's callback puts it
			// back in "Items".
			spRenderer.sortingLayerName = "ItemsAir";
			break;
		case ActionFlags.down:
			CCAction downAction = ActionAnimLibrary.moveDownWall();
			// The callback runs after the move ends and snaps the position back to spPos.
			CCSequence downActionFin = new CCSequence(downAction, new CCCallFuncN(resetJumpPos));
			if (isBattle) {
				Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(spriteTransform);
				Singleton<CCActionManagerBattle>.Instance.AddAction(downActionFin, spriteTransform, false);
			} else {
				Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(spriteTransform);
				Singleton<CCActionManager>.Instance.AddAction(downActionFin, spriteTransform, false);
			}
			break;
		case ActionFlags.jump:
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(spriteTransform);
            // The jump builder receives this tool, so the action it returns can call back into it.
            CCSequence jumpAction = ActionAnimLibrary.createWallJumpAction(duration, this);
            Singleton<CCActionManager>.Instance.AddAction(jumpAction, spriteTransform, false);
            break;
        case ActionFlags.attack_offset:
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(spriteTransform);
            CCMoveBy offsetAction = ActionAnimLibrary.createAttackOffsetAction(duration, offset);
            Singleton<CCActionManager>.Instance.AddAction(offsetAction, spriteTransform, false);
			break;
		case ActionFlags.selected:
			// The selected bit is set here, but no finish callback in this class clears it;
			// removeAllActions resets it.
			colorFlags = EvtaDor.Effects.AEL.setActionOn(action, colorFlags);
			CCSequence upDownSeq = ActionAnimLibrary.selectUpDownAction();
			CCRepeatForever blackWhite = ActionAnimLibrary.selectLightDarkAction();
			CCSequence scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();
			addActionTo (spRenderer, upDownSeq, scaleUpDown, blackWhite);
			break;
		default:
			// 需先把舊的清除
			if (EvtaDor.Effects.AEL.isActionOn (action, colorFlags)) {
				Singleton<CCActionManager>.Instance.RemoveActionByTag((int)action, spRenderer);
				colorFlags = EvtaDor.Effects.AEL.setActionOff(action, colorFlags);

				// 子spRenderer先假設
				int n = spriteTransform.childCount;
				while (n-- > 0) {
					SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
					if (sp != null) {
						Singleton<CCActionManager>.Instance.RemoveActionByTag((int)action, sp);
					}
				}
			}

			// 再設定新的
			if (duration > 0) {
				// The target colour is read before the new bit is set. The sprite therefore jumps
				// to the blend that includes this effect and tints back to the previous blend over
				// duration, after which finishActionColor clears the bit.
				Color c = EvtaDor.Effects.AEL.getActionColor (colorFlags);
				colorFlags = EvtaDor.Effects.AEL.setActionOn(action, colorFlags);
				spRenderer.color = EvtaDor.Effects.AEL.getActionColor(colorFlags);
				CCTintTo load = new CCTintTo (duration, c.r, c.g, c.b, 1);
				CCCallFuncO finCallback = new CCCallFuncO (finishActionColor, action);
				CCSequence seq = new CCSequence (load, finCallback);
				// The tag lets a later call for the same effect remove this sequence by tag.
				seq.Tag = (int)action;
				Singleton<CCActionManager>.Instance.AddAction(seq, spRenderer, false);
				int n = spriteTransform.childCount;
				while (n-- > 0) {
					SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
					if (sp != null) {
						// Children tint toward the same colour but are not tagged, so the earlier
						// RemoveActionByTag on children does not find these.
						CCTintTo load2 = new CCTintTo (duration, c.r, c.g, c.b, 1);
						// 子spRender的callback目前不須要處理
						Singleton<CCActionManager>.Instance.AddAction (load2, sp, false);
					}
				}
			} else {
				// 沒時間就直接上色取代
				// 子spRender先假設
				colorFlags = EvtaDor.Effects.AEL.setActionOn(action, colorFlags);
				// With no duration, the bit stays set until finishAction or removeAllActions
				// clears it.
				spRenderer.color = EvtaDor.Effects.AEL.getActionColor(colorFlags);
				int n = spriteTransform.childCount;
				while (n-- > 0) {
					SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
					if (sp != null) {
						sp.color = spRenderer.color;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// 讓物件恢復原始位置與圖層
	/// </summary>
	private void resetJumpPos(object o)
	{
		spriteTransform.localPosition = spPos;
		spRenderer.sortingLayerName = "Items";
	}

	/// <summary>
	/// Looks up builders in AEL.affectPropsMatch under actionStr plus "__color" and "__scale". An
	/// effect may have one, both or neither; with neither, nothing happens.
	/// </summary>
	public void addAction (string actionStr, EffectArgs dynamicArgs) {
		if (actionStr == string.Empty) {
			return;
		}
		// 目前1個action只會有color或scale
		int flag = EvtaDor.Effects.AEL.strToEnumFlag(actionStr);
		int n = 0;
		AEL.AffectPropsMatchMethod affectPropsMatchMethod;
		if (EvtaDor.Effects.AEL.affectPropsMatch.TryGetValue(actionStr + "__color", out affectPropsMatchMethod)) {
			// 需先把舊的清除
			if (EvtaDor.Effects.AEL.isActionOn(flag, colorFlags)) {
				Singleton<CCActionManager>.Instance.RemoveActionByTag(flag, spRenderer);
				colorFlags = EvtaDor.Effects.AEL.setActionOff((ActionFlags)flag, colorFlags);
				// After the old bit is cleared, parent and children go back to the blend of the
				// remaining colour bits.
				spRenderer.color = EvtaDor.Effects.AEL.getActionColor(colorFlags);

				// 子spRenderer先假設
				n = spriteTransform.childCount;
				while (n-- > 0) {
					SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
					if (sp != null) {
						Singleton<CCActionManager>.Instance.RemoveActionByTag(flag, sp);
						sp.color = spRenderer.color;
					}
				}
			}
			// 再設定新的
			Color c = EvtaDor.Effects.AEL.getActionColor(colorFlags);
			colorFlags = EvtaDor.Effects.AEL.setActionOn((ActionFlags)flag, colorFlags);
			dynamicArgs[EffKey.color_r] = c.r;
			dynamicArgs[EffKey.color_g] = c.g;
			dynamicArgs[EffKey.color_b] = c.b;
			int index = AEL.flagToEnumIdx(flag);
			dynamicArgs[EffKey.color_id] = index;
			// Only the parent's action ends with finishActionColor; children get a zero-length
			// delay in that slot.
			CCFiniteTimeAction load = affectPropsMatchMethod(dynamicArgs, new CCCallFuncO(finishActionColor, flag));
			load.Tag = flag;
			Singleton<CCActionManager>.Instance.AddAction(load, spRenderer, false);
			n = spriteTransform.childCount;
			while (n-- > 0) {
				SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
				if (sp != null) {
					// 子spRender的callback目前不須要處理
					CCFiniteTimeAction load2 = affectPropsMatchMethod(dynamicArgs, new CCDelayTime(0));
					load2.Tag = flag;
					Singleton<CCActionManager>.Instance.AddAction(load2, sp, false);
				}
			}
		}
		if (EvtaDor.Effects.AEL.affectPropsMatch.TryGetValue(actionStr + "__scale", out affectPropsMatchMethod)) {
			// 需先把舊的清除
			if (EvtaDor.Effects.AEL.isActionOn(flag, scaleFlags)) {
				// 如果新舊的flag不同才清，相同的話如果新的scale比舊的大就要提前掛掉
				float scale = EvtaDor.Effects.AEL.scales[AEL.flagToEnumIdx(flag)];
				// When localScale.x is already at or above this effect's entry in AEL.scales, the
				// running pulse is kept and the whole call returns. For example, 1.2 against 1.2
				// returns.
				if (spriteTransform.localScale.x >= scale) {
					return;
				}
				// 然後先把current action清掉
				Singleton<CCActionManager>.Instance.RemoveActionByTag(flag, spriteTransform);
				n = spriteTransform.childCount;
				while (n-- > 0) {
					SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
					if (sp != null) {
						Singleton<CCActionManager>.Instance.RemoveActionByTag(flag, sp);
					}
				}
				scaleFlags = EvtaDor.Effects.AEL.setActionOff((ActionFlags)flag, scaleFlags);
			}
			// 再設定新的
			float myscale = spriteTransform.localScale.x;
			scaleFlags = EvtaDor.Effects.AEL.setActionOn((ActionFlags)flag, scaleFlags);
			dynamicArgs[EffKey.scale_x] = myscale;
			// finishActionScale only clears the bit; it does not restore the scale.
			CCFiniteTimeAction load = affectPropsMatchMethod(dynamicArgs, new CCCallFuncO(finishActionScale, flag));
			load.Tag = flag;
			Singleton<CCActionManager>.Instance.AddAction(load, spriteTransform, false);
			n = spriteTransform.childCount;
			while (n-- > 0) {
				SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
				if (sp != null) {
					// 子spRender的callback目前不須要處理
					CCFiniteTimeAction load2 = affectPropsMatchMethod(dynamicArgs, new CCDelayTime(0));
					load2.Tag = flag;
					Singleton<CCActionManager>.Instance.AddAction(load2, sp, false);
				}
			}
		}
	}

	/*
	 * 選取地面後的動作
	 */
	protected void addActionTo(SpriteRenderer sp ,CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite){
		// 只要要執行動作的人已經有動作中的話都要先清掉
		if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(sp) > 0 || 
			Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(sp.transform) > 0) 
		{
			removeActionFrom (sp);
		}

		Transform t = sp.transform;
		// The up-down and scale actions drive the transform, and the light-dark loop drives the
		// renderer.
		Singleton<CCActionManager>.Instance.AddAction(upDownSeq, t, false);
		Singleton<CCActionManager>.Instance.AddAction(scaleUpDown, t, false);
		Singleton<CCActionManager>.Instance.AddAction(blackWhite, sp, false);
	}

	/*
	 * 砍掉目前所有動作，ex: 取消選取地面
	 */
	protected void removeActionFrom(SpriteRenderer sp, float defaultScale = 1){
		Transform t = sp.transform;
		// 直接砍掉sp目前所有花俏動作
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(sp);

		// 直接砍掉t目前放大動作
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(t);

		// 把顏色跟大小設置正確
		sp.color = Color.white;
		// Colour goes back to white and the scale to defaultScale on both x and y.
		CSTransform.setLocalScaleXY (t, defaultScale);
	}

	/**
	 * 結束動作，比如顏色持續效果時間到達callback結束
	 */
	private void finishActionColor (object actionFlag) {
		// The finish callbacks receive the flag boxed as an int, which is cast back to ActionFlags
		// here.
		finishActionColor((ActionFlags)((int)actionFlag));
	}
	private void finishActionScale (object actionFlag) {
		finishActionScale((ActionFlags)((int)actionFlag));
	}
	private void finishActionColor (ActionFlags actionFlag) {
		colorFlags = EvtaDor.Effects.AEL.setActionOff(actionFlag, colorFlags);
		// Reapplying the blend of the remaining bits keeps parent and children on the same colour.
		spRenderer.color = EvtaDor.Effects.AEL.getActionColor(colorFlags);

		// 子spRender先假設
		int n = spriteTransform.childCount;
		while (n-- > 0) {
			SpriteRenderer sp = spriteTransform.GetChild(n).GetComponent<SpriteRenderer>();
			if (sp != null) {
				sp.color = spRenderer.color;
			}
		}
	}
	private void finishActionScale (ActionFlags actionFlag) {
		scaleFlags = EvtaDor.Effects.AEL.setActionOff(actionFlag, scaleFlags);
	}

	/// <summary> 
	/// 取消正在執行的動作
	/// </summary>
	/// <param name="actionFlag">Action flag.</param>
	public void finishAction (ActionFlags actionFlag) {
		// Clears both bits without stopping running actions; their later callbacks clear the bits
		// again.
		finishActionColor (actionFlag);
		finishActionScale (actionFlag);
	}

	public void finishAction (string actionStr) {
		if (actionStr == string.Empty) {
			return;
		}
		ActionFlags flag = (ActionFlags)AEL.strToEnumFlag(actionStr);
		finishActionColor (flag);
		finishActionScale (flag);
	}

	/**
	 * 砍掉所有動作
	 */
	public void removeAllActions () {
		// Stops the actions on this object's transform and renderer, then resets colour to white,
		// scale to 1 and both flag sets to 0, so the next tint starts from an empty blend.
		CCActionManager instance = Singleton<CCActionManager>.Instance;
		// 直接砍掉子物件全部花俏動作
		instance.RemoveAllActionsFromTarget (spriteTransform);
		instance.RemoveAllActionsFromTarget (spRenderer);

		// 把顏色跟大小設置正確
		spRenderer.color = Color.white;
		CSTransform.setScale (spriteTransform, 1f, 1f);

		// flag歸0
		colorFlags = scaleFlags = 0;
	}

	public void setSortingOrder (int order) {
		spRenderer.sortingOrder = order;
	}
}
