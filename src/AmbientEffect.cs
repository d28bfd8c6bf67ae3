/*
 * Plays a looping ambient effect that matches the current battle-map scene and swaps it as the
 * scene or battle state changes. Start subscribes only while the game is starting. onGameLoaded
 * then hooks the scene manager's loaded, start-loading and closing events and handles the current
 * scene at once. ambientEffectId holds the one effect this component owns, so each swap fades it
 * out over two seconds before playing the next. lastSceneType, recorded when a map closes, lets a
 * reload into the same kind of scene keep its effects.
 */
using UnityEngine;
using EvtaDor.Effects;

// 要知道目前在哪個場景以及變換狀態
public class AmbientEffect: MonoBehaviour {

    int ambientEffectId;
    EScene lastSceneType;
	// Use this for initialization
	void Start () {
		// When the game is not starting, no handlers are registered and the component stays idle.
		bool goingToLoadingScene = SingletonMono<SceneManager>.Instance.isStartingTheGame ();
		if(goingToLoadingScene){
			SingletonMono<SceneManager>.Instance.OnGameLoaded += onGameLoaded;
		}
	}

	void onGameLoaded (object sender, System.EventArgs e) {
		// 有戰場該移動
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapWasLoaded;
		// 戰場開始載入時
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += onBattleMapStartLoading;
		// 戰場要關掉時
		SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing += OnBattleMapStartClosing;
		// currentScene:Loading => battlemap
		onBattleMapWasLoaded (SingletonMono<SceneManager>.Instance.getCurScene());
	}

	void OnBattleMapStartClosing (GameScene gameScene) {
		// battlemap => ???
		lastSceneType = gameScene.sceneType;
	}

	void onBattleMapStartLoading (GameScene newScene) {
        // ??? => battlemap
		if (lastSceneType == EScene.Village && newScene.isVillage() || lastSceneType == EScene.Attack && newScene.isAttack()) {
			return;
		}
		IEffectSys em = Locator.getEffectSys ();
		em.removeAllEffects ();
	}

	/**
	 * 不同戰場狀態下會各自播放不同的背景音樂
	 */
	void onBattleMapWasLoaded (GameScene newScene) {
        // battlemap => 新的battlemap
		switch (newScene.sceneType) {
		case EScene.Village:
			village ();
			break;
		case EScene.Attack:
		case EScene.Replay:
			atkOrReplay ();
			break;
		}
	}

	void registerBattleEvents () {
		// These handlers are added on every attack or replay load and removed in endBattle, so
		// each battle holds one pair.
		SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle += startBattle;
		SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle += endBattle;
	}

	void village () {
        IEffectSys em = Locator.getEffectSys();
        // The check stops a second village loop from stacking on a village-to-village reload,
        // because the start-loading handler keeps effects in that case.
        if (!em.hasAnyEffect("Village")) {
            ambientEffectId = em.playEffect("Village");
		}
	}
	void atkOrReplay () {
		registerBattleEvents ();
		// 如果正在播放戰前音樂就不再播一次，否則戰前音樂要換掉
   		IEffectSys em = Locator.getEffectSys ();
		if (!em.hasAnyEffect ("PreBattle")) {
			// On first entry ambientEffectId may still refer to the village loop, which fades out
			// here.
			em.removeEffect (ambientEffectId, new EffectArgs() {{ EffKey.fade_out, 2.0f }});
			ambientEffectId = em.playEffect("PreBattle");
		}
	}

	void startBattle () {
		IEffectSys em = Locator.getEffectSys();
		em.removeEffect (ambientEffectId, new EffectArgs() {{ EffKey.fade_out, 2.0f }});
		ambientEffectId = em.playEffect ("Battle");
	}

	void endBattle () {
		// Unsubscribing first lets the next attack load register again without doubling the
		// handlers.
		BattleController bc = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController();
		bc.OnStartBattle -= startBattle;
		bc.OnEndBattle -= endBattle;

		// 勝利時會主動離開戰場，此時再把effect關掉，否則effect永遠關不掉
		if (bc.isBattleStarted()) {
			Locator.getEffectSys().removeEffect (ambientEffectId, new EffectArgs() {{ EffKey.fade_out, 2.0f }});
		}
	}
   
}
