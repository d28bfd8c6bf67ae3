/*
 * Awake reads the bandit campaign map's battle hint and fills both texts only when it is
 * non-empty, subscribing to the battle controller's start event. Otherwise the object is
 * deactivated. OnDisable and OnDestroy unsubscribe.
 */
using Cocos2D;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AttackHints : MonoBehaviour {
	TextMeshProUGUI _headerText;
	TextMeshProUGUI _text;

	float _timeToFadeOut = 2;
	float _delayTime = 2;

	void Awake() {
		init();
	}

	void init() {
		// Returning here leaves both text fields null, so nothing else may run first.
		if (SingletonMono<GameInfo>.Instance.playingTutorial) {
			gameObject.SetActive(false);
			return;
		}
		_headerText = transform.Find("HintText/HintHeader").GetComponent<TextMeshProUGUI>();
		_text = transform.Find("HintText").GetComponent<TextMeshProUGUI>();
		updateData();
		// Read after updateData, which does not use it; until then the default of 2 stands.
		_delayTime = BaseModel<GlobalsModel>
			.FindByName("ATTACK_HINT_DELAYED_TIME", 1).FloatValue;
	}

	void OnStartBattle() {
		hideWithFadeOut();
	}

	void updateData() {
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign().isBattleBanditCampaignOn()) {
			NpcsModel mapModel = Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign().getMapModel();
			if (!String.IsNullOrEmpty(mapModel.BattleHint)) {
				SingletonMono<BattleMap>
					.Instance.getAttackManager().getBattleController().OnStartBattle += OnStartBattle;
				_headerText.enabled = true;
				_text.enabled = true;
				_headerText.text = TextModel.findByNameAndReplaceLbs(TID.PVE_BOSS_HINT_HEADER);
				_text.text = TextModel.findByNameAndReplaceLbs(mapModel.BattleHint);
				return;
			}
		}
		// Deactivating fires OnDisable, whose unsubscribe is harmless even if never subscribed.
		hide();
		_headerText.enabled = false;
		_text.enabled = false;
	}

	public void hide() {
		gameObject.SetActive(false);
	}

	public void hideWithFadeOut() {
		// With a delay of 2 seconds, the group's alpha goes from 1 to 0 between seconds 2 and 4;
		// this needs a CanvasGroup on this object.
		CCDelayTime delay = new CCDelayTime(_delayTime);
		CCActionFadeOutCanvasGroup fadeOut =
				new CCActionFadeOutCanvasGroup(_timeToFadeOut, 1f, 0f);
		CCSequence sequence = new CCSequence(delay, fadeOut);
		Singleton<CCActionManager>.Instance.AddAction(sequence,
				GetComponent<CanvasGroup>(), false);
	}

	public void OnDisable() {
		removeListener();
	}

	public void OnDestroy() {
		removeListener();
	}

	void removeListener() {
		// Each link is checked because any may be null during teardown.
		if (SingletonMono<BattleMap>.Instance != null 
			&& SingletonMono<BattleMap>.Instance.getAttackManager() != null 
			&& SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController() != null) {
			SingletonMono<BattleMap>
				.Instance.getAttackManager().getBattleController().OnStartBattle -= OnStartBattle;
		}
	}

}
