/*
 * Plays the new player's tutorial: one TutFSMStep* state machine per step, ticked every frame. A step
 * ends by calling finishStep with its phase; the manager drops that machine at once (the steps' finish
 * overrides do not mark the machine finished, so it must not be ticked again), acts only on the first
 * call for the current step, and starts the next step's machine on a later frame, once the village is
 * loaded and its GUI is there.
 *
 * The steps run in the order their own goals imply: the introduction, the attack on the first bandit camp
 * (it brings the loot), the gold mine, the archer tower, the second army camp, the town hall at level 2,
 * the player's name (its step sends FinishTutorial to the server) and the closing words. When the manager
 * starts (once the game has loaded) and after each step, the steps whose goal the player's state already
 * meets are skipped, using the steps' own conditions (campaign level finished, number of buildings built,
 * town hall level), and so is a building step whose building the tables do not have; the introduction
 * plays only when no goal is met yet.
 *
 * While it lives, GameInfo.playingTutorial is on; its end is kept (CheckPlayTutorialTask.TUTORIAL_FINISHED_KEY, on the
 * device and the server). The manager also holds the tutorial GUI (background,
 * text box, screen characters, arrows, hands, floating text, wave effect, cut scene, name dialog) under an
 * object named "Tutorial" with a child "GUI", and hides or shows named GUI objects for the steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Cocos2D;
using EvtaDor.Tutorial;

public class TutorialManager : SingletonMono<TutorialManager>
{
	public enum TutorialSteps
	{
		startingTutorial_phase,
		attack_phase,
		buildGoldMine_phase,
		buildArcherTower_phase,
		buildArmyCamp_phase,
		upgradeTownHall_phase,
		enterName_phase,
		tutorialEnd_phase
	}

	private static readonly TutorialSteps[] STEPS_ORDER = {
		TutorialSteps.startingTutorial_phase,
		TutorialSteps.attack_phase,
		TutorialSteps.buildGoldMine_phase,
		TutorialSteps.buildArcherTower_phase,
		TutorialSteps.buildArmyCamp_phase,
		TutorialSteps.upgradeTownHall_phase,
		TutorialSteps.enterName_phase,
		TutorialSteps.tutorialEnd_phase
	};

	private const float ANIMATION_TIME = 0.3f;

	private TutorialSteps _currentStep;
	private TutorialFSM _currentMachine;
	private bool _stepPending;
	private bool _started;
	private bool _finished;

	private Dictionary<string, GameObject> _hiddenElements = new Dictionary<string, GameObject>();

	// Tutorial GUI
	private Transform _root;
	private TutorialGUIBackground _background;
	private Button _backgroundClick;
	private TutorialGUITextBox _textBox;
	private TutorialGUIText _textBoxText;
	private TutorialGUIScreenCharacter _characterLeft;
	private TutorialGUIScreenCharacter _characterRight;
	private TutorialGUIScreenCharacter _currentCharacter;
	private TutorialGUIArrowScreen _arrowGUI;
	private TutorialGUIArrowScreen _arrowWorld;
	private TutorialGUIHand _handGUI;
	private TutorialGUIHand _handWorld;
	private TutorialGUIHand _currentHand;
	private TutorialGUIFloatingText _floatingText;
	private TutorialGUIWaveEffect _waveEffect;
	private TutorialCutScene _cutScene;
	private TutorialSetNameDialog _setNameDialog;

	private TutorialEventModel _currentEventModel;
	private int _currentTextIndex;
	private TutorialScreenCharacterImage _currentPose;

	//---------------------------------------------------------------
	// INIT

	public override void Awake()
	{
		base.Awake();
		SingletonMono<GameInfo>.Instance.playingTutorial = true;
		buildGUI();
	}

	void Update()
	{
		if(_finished)
		{
			return;
		}

		if(_currentMachine != null)
		{
			_currentMachine.update(Time.deltaTime);
			return;
		}

		if(!canStartStep())
		{
			return;
		}

		if(!_started)
		{
			_started = true;
			_currentStep = firstStepToPlay();
			_stepPending = true;
		}

		if(_stepPending)
		{
			_stepPending = false;
			startStep(_currentStep);
		}
	}

	/// <summary>
	/// The machines read the village (buildings, the town hall), its GUI and the player.
	/// </summary>
	private bool canStartStep()
	{
		SceneManager sceneManager = SingletonMono<SceneManager>.InstanceNoNCreating;
		if(sceneManager == null || sceneManager.isStartingTheGame() || !sceneManager.isVillage() || sceneManager.isLoadingScene())
		{
			return false;
		}

		if(Singleton<DataPersistent>.Instance.getMainPlayer() == null || SingletonMono<BattleMap>.InstanceNoNCreating == null)
		{
			return false;
		}

		// the building buttons and the pages the steps work with (the shop and the upgrade dialog)
		GUIManager gui = SingletonMono<GUIManager>.Instance;
		return gui.getGUIBuildingButtons() != null && gui.getGUIDialogContent(GUIManager.EDialogs.Shop) != null
			&& gui.getGUIDialogContent(GUIManager.EDialogs.ShopDialog) != null
			&& gui.getGUIDialogContent(GUIManager.EDialogs.UpgradeDataDialog) != null;
	}

	private void startStep(TutorialSteps step)
	{
		_currentMachine = createMachine(step);
		if(_currentMachine != null)
		{
			_currentMachine.init();
		}
	}

	private TutorialFSM createMachine(TutorialSteps step)
	{
		switch(step)
		{
			case TutorialSteps.startingTutorial_phase: return new TutFSMStepStartingTutorial();
			case TutorialSteps.attack_phase: return new TutFSMStepAttack();
			case TutorialSteps.buildGoldMine_phase: return new TutFSMStepBuildGoldMine();
			case TutorialSteps.buildArcherTower_phase: return new TutFSMStepBuildArcherTower();
			case TutorialSteps.buildArmyCamp_phase: return new TutFSMStepBuildArmyCamp();
			case TutorialSteps.upgradeTownHall_phase: return new TutFSMStepUpgradeTownHall();
			case TutorialSteps.enterName_phase: return new TutFSMStepEnterName();
			case TutorialSteps.tutorialEnd_phase: return new TutFSMStepFinishingTutorial();
		}
		return null;
	}

	/// <summary>
	/// The building a step has the player build (TID_NONE for the other steps).
	/// </summary>
	private TID buildingOf(TutorialSteps step)
	{
		switch(step)
		{
			case TutorialSteps.buildGoldMine_phase: return TID.TID_BUILDING_GOLD_MINE;
			case TutorialSteps.buildArcherTower_phase: return TID.TID_BUILDING_SHORT_RANGE_TOWER;
			case TutorialSteps.buildArmyCamp_phase: return TID.TID_BUILDING_ARMY_CAMP;
		}
		return TID.TID_NONE;
	}

	/// <summary>
	/// A step with a goal is done once the player's state meets it; a building step whose building the
	/// tables do not have cannot be played and counts as done.
	/// </summary>
	private bool isStepDone(TutorialSteps step)
	{
		UserHelperTransition goal = goalOf(step);
		if(goal == null)
		{
			return false;
		}

		TID building = buildingOf(step);
		if(building != TID.TID_NONE && BaseModel<BuildingModel>.getByTID(building) == null)
		{
			return true;
		}
		return goal.checkChangeState();
	}

	/// <summary>
	/// The goal of a step, as the step itself tests it; null for the steps that only talk or ask.
	/// </summary>
	private UserHelperTransition goalOf(TutorialSteps step)
	{
		switch(step)
		{
			case TutorialSteps.attack_phase: return new TutFSMTCampaingLevelXFinished(null, 1);
			case TutorialSteps.buildGoldMine_phase: return new TutFSMTIsBuildingBuilt(null, TID.TID_BUILDING_GOLD_MINE, 1);
			case TutorialSteps.buildArcherTower_phase: return new TutFSMTIsBuildingBuilt(null, TID.TID_BUILDING_SHORT_RANGE_TOWER, 1);
			case TutorialSteps.buildArmyCamp_phase: return new TutFSMTIsBuildingBuilt(null, TID.TID_BUILDING_ARMY_CAMP, 2);
			case TutorialSteps.upgradeTownHall_phase: return new TutFSMTIsBuildingLevelX(null, TID.TID_BUILDING_TOWN_HALL, 2);
		}
		return null;
	}

	/// <summary>
	/// The introduction when no goal is met yet; otherwise the first step whose goal is not met, or the
	/// name when every goal is met.
	/// </summary>
	private TutorialSteps firstStepToPlay()
	{
		bool anyDone = false;
		int firstUndone = -1;

		for(int i = 0; i < STEPS_ORDER.Length; i++)
		{
			if(goalOf(STEPS_ORDER[i]) == null)
			{
				continue;
			}

			if(isStepDone(STEPS_ORDER[i]))
			{
				anyDone = true;
			}
			else if(firstUndone < 0)
			{
				firstUndone = i;
			}
		}

		if(!anyDone)
		{
			return STEPS_ORDER[0];
		}
		if(firstUndone >= 0)
		{
			return STEPS_ORDER[firstUndone];
		}
		return TutorialSteps.enterName_phase;
	}

	//---------------------------------------------------------------
	// STEPS

	/// <summary>
	/// Called by a step's machine when it ends. Only the first call for the current step counts: its
	/// machine is dropped and the next step starts on a later frame; after the last one the tutorial ends.
	/// </summary>
	public void finishStep(TutorialSteps step)
	{
		if(_finished || _stepPending || step != _currentStep)
		{
			return;
		}

		_currentMachine = null;

		// the next step whose goal is not met yet
		int index = Array.IndexOf(STEPS_ORDER, step) + 1;
		while(index > 0 && index < STEPS_ORDER.Length && isStepDone(STEPS_ORDER[index]))
		{
			index++;
		}
		if(index <= 0 || index >= STEPS_ORDER.Length)
		{
			endTutorial();
			return;
		}

		_currentStep = STEPS_ORDER[index];
		_stepPending = true;
	}

	public TutorialSteps getCurrentState()
	{
		return _currentStep;
	}

	public bool isFinished()
	{
		return _finished;
	}

	private void endTutorial()
	{
		_finished = true;
		_currentMachine = null;

		hideScreenCharacter(true, true);
		hideArrow(true);
		hideHand(true);
		hideFloatingText(true);
		hideWaveEffect(true);
		hideTextBoxButton();
		clearListenerForBackground();
		clearListenersForTextBox();

		List<string> names = new List<string>(_hiddenElements.Keys);
		for(int i = 0; i < names.Count; i++)
		{
			showGUIElement(names[i]);
		}

		GUIBuildingButtonsManager buttons = SingletonMono<GUIManager>.Instance.getGUIBuildingButtons();
		if(buttons != null)
		{
			buttons.showButtonsForAllBuildings(true);
			buttons.enableAllButtonFuncionality(true);
		}

		SingletonMono<GameInfo>.Instance.playingTutorial = false;
		Singleton<SaveSys>.Instance.setString(Prot2D.Loading.CheckPlayTutorialTask.TUTORIAL_FINISHED_KEY, "1", SaveSys.Mode.LocalAndServer);
	}

	//---------------------------------------------------------------
	// GUI ELEMENTS OF THE GAME

	/// <summary>
	/// Deactivates the GUI object of that name (remembered, so that showGUIElement finds it again).
	/// </summary>
	public void hideGUIElement(string name)
	{
		GameObject element = GameObject.Find(name);
		if(element == null)
		{
			return;
		}

		element.SetActive(false);
		_hiddenElements[name] = element;
	}

	public void showGUIElement(string name)
	{
		GameObject element;
		if(_hiddenElements.TryGetValue(name, out element))
		{
			_hiddenElements.Remove(name);
			if(element != null)
			{
				element.SetActive(true);
			}
		}
	}

	//---------------------------------------------------------------
	// SCREEN CHARACTER AND TEXT BOX

	/// <summary>
	/// The character of the event (side, pose) with the event's first text in the text box.
	/// </summary>
	public void showScreenCharacter(TutorialEventModel model)
	{
		if(model == null)
		{
			return;
		}

		_currentEventModel = model;
		_currentTextIndex = 0;

		TutorialGUIScreenCharacter character = model.ShowOnLeftSide ? _characterLeft : _characterRight;
		TutorialGUIScreenCharacter other = model.ShowOnLeftSide ? _characterRight : _characterLeft;
		if(other.isVisible())
		{
			other.show(false, 0, true);
		}

		_currentCharacter = character;
		_currentPose = parsePose(model.CharacterImage);
		character.setPose(_currentPose);
		character.show(true);

		_textBoxText.setText(eventText(model, 0));
		_textBox.show(true);

		if(!string.IsNullOrEmpty(model.Effect))
		{
			Locator.getEffectSys().playEffect(model.Effect);
		}
	}

	/// <summary>
	/// The character reacts (the woman gets scared) and the text box goes on with the event's next text.
	/// </summary>
	public void showUpdateScreenCharacter()
	{
		if(_currentEventModel == null || _currentCharacter == null)
		{
			return;
		}

		string text = eventText(_currentEventModel, _currentTextIndex + 1);
		if(!string.IsNullOrEmpty(text))
		{
			_currentTextIndex++;
			_textBoxText.setText(text);
		}

		if(_currentPose == TutorialScreenCharacterImage.woman)
		{
			_currentPose = TutorialScreenCharacterImage.woman_scared;
		}
		_currentCharacter.setPose(_currentPose);
		_currentCharacter.show(true);
		_textBox.show(true);
	}

	public void hideScreenCharacter(bool hideBackground, bool force)
	{
		if(_characterLeft.isVisible())
		{
			_characterLeft.show(false, 0, force);
		}
		if(_characterRight.isVisible())
		{
			_characterRight.show(false, 0, force);
		}
		if(_textBox.isVisible())
		{
			_textBox.show(false, 0, force);
		}

		if(hideBackground)
		{
			hidebackground(force);
		}
	}

	public void showBackground()
	{
		_background.show(true, 0);
	}

	public void hidebackground(bool force)
	{
		if(_background.isVisible())
		{
			_background.show(false, 0, force);
		}
	}

	public void showTextBoxButton(TID buttonText)
	{
		_textBox.showButton(buttonText);
	}

	public void hideTextBoxButton()
	{
		_textBox.hideButton();
	}

	/// <summary>
	/// A click anywhere on the screen runs the action (a screen-wide catcher is active while it has one).
	/// </summary>
	public void addListenerForBackground(UnityAction action)
	{
		_backgroundClick.gameObject.SetActive(true);
		_backgroundClick.transform.SetAsLastSibling();
		_backgroundClick.onClick.AddListener(action);
	}

	public void clearListenerForBackground()
	{
		_backgroundClick.onClick.RemoveAllListeners();
		_backgroundClick.gameObject.SetActive(false);
	}

	public void addListenerForTextBox(UnityAction action)
	{
		_textBox.getButton().onClick.AddListener(action);
	}

	public void clearListenersForTextBox()
	{
		_textBox.getButton().onClick.RemoveAllListeners();
	}

	private string eventText(TutorialEventModel model, int index)
	{
		string name = index == 0 ? model.TutorialText1 : index == 1 ? model.TutorialText2 : index == 2 ? model.TutorialText3 : null;
		if(string.IsNullOrEmpty(name))
		{
			return string.Empty;
		}

		string text = TextModel.findByNameAndReplaceLbs(name);
		return text != null ? text : name;
	}

	private TutorialScreenCharacterImage parsePose(string image)
	{
		TutorialScreenCharacterImage pose;
		if(!string.IsNullOrEmpty(image) && Enum.TryParse<TutorialScreenCharacterImage>(image.Trim(), true, out pose))
		{
			return pose;
		}
		return TutorialScreenCharacterImage.woman;
	}

	//---------------------------------------------------------------
	// ARROW, HAND, WAVE, FLOATING TEXT, CUT SCENE, NAME

	/// <summary>
	/// Points the screen arrow (isGUI) or the world arrow at the target and keeps following it.
	/// </summary>
	public void showArrow(Transform target, Vector3 offset, Vector2 movement, float rotation, bool isGUI)
	{
		TutorialGUIArrowScreen arrow = isGUI ? _arrowGUI : _arrowWorld;
		TutorialGUIArrowScreen other = isGUI ? _arrowWorld : _arrowGUI;
		if(other.isVisible())
		{
			other.stopFollow();
			other.show(false, 0, true);
		}

		arrow.show(true, 0, true);
		arrow.setRotation(new Vector3(0f, 0f, rotation));

		if(target.GetComponent<RectTransform>() != null || target.GetComponentInChildren<SpriteRenderer>() != null)
		{
			arrow.followObjetive(target, offset);
		}
		else
		{
			arrow.setPosition(target.position + offset);
		}

		arrow.setMovement(movement);
		arrow.startAnimation();
	}

	public void hideArrow(bool force)
	{
		hideArrow(_arrowGUI, force);
		hideArrow(_arrowWorld, force);
	}

	private void hideArrow(TutorialGUIArrowScreen arrow, bool force)
	{
		if(arrow.isVisible())
		{
			arrow.stopFollow();
			arrow.show(false, 0, force);
		}
	}

	/// <summary>
	/// Shows the screen hand (isGUI) or the world hand playing the action.
	/// </summary>
	public void showHand(bool isGUI, CCAction action)
	{
		TutorialGUIHand hand = isGUI ? _handGUI : _handWorld;
		if(_currentHand != null && _currentHand != hand && _currentHand.isVisible())
		{
			_currentHand.show(false, 0, true);
		}

		_currentHand = hand;
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(hand.transform);
		hand.setAction(action);
		hand.show(true, 0, true);
	}

	public void hideHand(bool force)
	{
		if(_currentHand != null && _currentHand.isVisible())
		{
			_currentHand.show(false, 0, force);
		}
	}

	public TutorialGUIHand getCurrentHand()
	{
		return _currentHand != null ? _currentHand : _handGUI;
	}

	public void showWaveEffect(Vector3 position, float timeShowing)
	{
		_waveEffect.setPosition(position);
		_waveEffect.setTimeShowing(timeShowing);
		_waveEffect.show(true, 0, true);
	}

	public void hideWaveEffect(bool force)
	{
		if(_waveEffect.isVisible())
		{
			_waveEffect.show(false, 0, force);
		}
	}

	public void showFloatingText(string text, Vector3 position, int fontSize = 0, Color color = default(Color), CCAction action = null)
	{
		_floatingText.setText(text, fontSize, color, action);
		_floatingText.setPosition(position);
		_floatingText.show(true);
	}

	public void hideFloatingText(bool force)
	{
		if(_floatingText.isVisible())
		{
			_floatingText.show(false, 0, force);
		}
	}

	public void showCutScene()
	{
		_cutScene.play();
	}

	public void hideCutScene()
	{
		_cutScene.close();
	}

	public void showNameDialog()
	{
		_setNameDialog.show();
	}

	public TutorialSetNameDialog getSetNameDialog()
	{
		return _setNameDialog;
	}

	//---------------------------------------------------------------
	// TUTORIAL GUI (from the tutorial prefab; blank pieces when it does not ship)

	private void buildGUI()
	{
		GameObject prefab = Resources.Load<GameObject>(ResourcePaths.tutorialRefPath);
		GameObject root = prefab != null ? UnityEngine.Object.Instantiate(prefab, transform) : new GameObject();
		if(prefab == null)
		{
			root.transform.SetParent(transform, false);
		}
		root.name = "Tutorial";
		_root = root.transform;

		Transform gui = _root.Find("GUI");

		_background = piece<TutorialGUIBackground>(gui, "Background");
		_backgroundClick = gui.Find("BackgroundClick").GetComponent<Button>();
		_backgroundClick.gameObject.SetActive(false);

		_textBox = piece<TutorialGUITextBox>(gui, "TextBox");
		_textBoxText = piece<TutorialGUIText>(gui, "TextBox/Text");

		_characterLeft = gui.Find("ScreenCharacterLeft").GetComponent<TutorialGUIScreenCharacter>();
		_characterLeft._isLeft = true;
		initPiece(_characterLeft);
		_characterRight = piece<TutorialGUIScreenCharacter>(gui, "ScreenCharacterRight");

		_arrowGUI = piece<TutorialGUIArrowScreen>(gui, "Arrow");
		_arrowWorld = piece<TutorialGUIArrowScreen>(_root, "World/Arrow");
		_handGUI = piece<TutorialGUIHand>(gui, "Hand");
		_handWorld = piece<TutorialGUIHand>(_root, "World/Hand");
		_floatingText = piece<TutorialGUIFloatingText>(gui, "FloatingText");
		_waveEffect = piece<TutorialGUIWaveEffect>(gui, "WaveEffect");

		_cutScene = gui.Find("CutScene").GetComponent<TutorialCutScene>();
		_cutScene.gameObject.SetActive(false);

		Transform nameDialog = gui.Find("SetNameDialog");
		_setNameDialog = nameDialog.GetComponent<TutorialSetNameDialog>();
		_setNameDialog.init();
		nameDialog.Find("DoneButton").GetComponent<Button>().onClick.AddListener(_setNameDialog.clickInDone);
	}

	private T piece<T>(Transform parent, string path) where T : TutorialGUI
	{
		T component = parent.Find(path).GetComponent<T>();
		initPiece(component);
		return component;
	}

	private void initPiece(TutorialGUI piece)
	{
		if(piece.getAnimationTime() <= 0f)
		{
			piece.setAnimationTime(ANIMATION_TIME);
		}
		piece.init();
	}
}
