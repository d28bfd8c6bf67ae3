/*
 * Shows a research lab's progress bar and its remaining-time text. init runs only once: it shows
 * the building's name, finds ProductionBarSprite, and shows the bar if research is running.
 * Visibility and the component's enabled flag change together. The bar is enabled only while
 * research runs and the lab is not upgrading. While enabled, Update queries the global time
 * planner every frame to set the fill and the countdown. Research events, upgrade start and
 * finish, scene loads and app resume all lead back into onBattleMapLoaded or Update, which
 * re-evaluate the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class BHUDResearchLabTimeBar : BHUD
{
  public Color _defaultColor = Color.white;

  private TextMeshProUGUI _text;
  private Image _bar;
  private bool _initialized = false;
  private ResearchLab _researchBuilding;
  private TimePlanner _timePlanner;

  public override void init()
  {
    if (_initialized)
      return;

    base.init();
    _initialized = true;
    _text = GetComponentInChildren<TextMeshProUGUI>();
    _text.color = _defaultColor;
    // The localized building name shows until the first Update with a planner overwrites it with
    // the countdown.
    _text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID(), new KeyValuePair<string, string>[0]);

    // A child named ProductionBarSprite with an Image is required; Find returns null without it.
    _bar = transform.Find("ProductionBarSprite").GetComponent<Image>();
    _bar.color = Color.magenta;

    _researchBuilding = _bmEntity as ResearchLab;

    if (_researchBuilding != null)
    {
      bool isResearching = _researchBuilding.isResearchingOn();
      if (isResearching)
      {
        TID tid = _researchBuilding.getElementResearching().getTID();
        TimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(_researchBuilding.getTimePlanningID());

        onResearchStart(tid, planner);
        show();
      }
      else
      {
        hide();
      }
    }
  }

  protected override void registerAllListeners()
  {
    // Positioning happens here, before the TID check, so every building type gets placed even when
    // no listeners are attached.
    setPositionInMiddleTop();

    if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
        _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
    {
      ResearchLab researchBuilding = (ResearchLab)_bmEntity;
      researchBuilding.OnRegisterListenersHandler += onRegisterListenersHandler;
      researchBuilding.OnUnRegisterListenersHandler += onRemoveListenersHandler;
      SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
      onRegisterListenersHandler();
      // This subscription must come after onRegisterListenersHandler. That call starts with
      // onRemoveListenersHandler, which unsubscribes the pause handler.
      SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
    }
  }

  private void onRegisterListenersHandler()
  {
    onRemoveListenersHandler();

    ResearchLab researchBuilding = (ResearchLab)_bmEntity;
    researchBuilding.OnResearchStart += onResearchStart;
    researchBuilding.OnResearchPause += onResearchPause;
    researchBuilding.OnResearchFinish += onResearchFinish;
    researchBuilding.getListenersInterface().addStartUpgradeListener(startUpgrading);
    researchBuilding.getListenersInterface().addFinishUpgradeListener(finishUpgrading);
  }

  private void startUpgrading()
  {
    // Both upgrade callbacks reuse the scene-load check, which hides and disables the bar while
    // the lab upgrades. The scene argument is never read.
    onBattleMapLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
  }

  private void finishUpgrading(bool finishOk)
  {
    onBattleMapLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
  }

  private void onRemoveListenersHandler()
  {
    ResearchLab researchBuilding = (ResearchLab)_bmEntity;
    researchBuilding.OnResearchStart -= onResearchStart;
    researchBuilding.OnResearchPause -= onResearchPause;
    researchBuilding.OnResearchFinish -= onResearchFinish;
    SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= handleOnAppPauseEvent;
    researchBuilding.getListenersInterface().removeStartUpgradeListener(startUpgrading);
    researchBuilding.getListenersInterface().removeFinishUpgradeListener(finishUpgrading);
  }

  private void refreshWithoutScene()
  {
    // Passing null works because onBattleMapLoaded never uses its parameter.
    onBattleMapLoaded(null);
  }
  private void onBattleMapLoaded(GameScene gameScene)
  {
    if (_researchBuilding.isResearchingOn() &&
        !_researchBuilding.getController().isUpgrading())
    {
      _timePlanner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(_researchBuilding.getTimePlanningID());
      // Setting enabled to false stops Unity from calling Update, so the per-frame planner query
      // only runs while the bar is meant to be visible.
      enabled = true;
      show();
    }
    else
    {
      enabled = false;
      hide();
    }
  }

  private void onResearchStart(TID tid, TimePlanner planner)
  {
    // This planner is kept only until the next Update, which replaces it with a lookup keyed by
    // getID.
    _timePlanner = planner;
    enabled = true;
    show();
  }

  private void onResearchPause(bool pause)
  {
    if (pause)
    {
      hide();
    }
    else
    {
      show();
    }
  }

  private void onResearchFinish()
  {
    enabled = false;
    hide();
  }

  private void Update()
  {
    // When no planner is found, the bar and text keep their last values.
    _timePlanner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(_researchBuilding.getID());
    if (_timePlanner != null)
    {
      onRemainingSecChanged((float)_timePlanner.remainingTotalTimeSec, (float)_timePlanner.totalTimeSec);
    }
  }

  public override void setPositionInMiddleTop()
  {
    base.setPositionInMiddleTop();
  }

  private void onRemainingSecChanged(float remainingSec, float totalSec)
  {
    if (_bar != null && _text != null)
    {
      // Example: with 30 s remaining of 120 s, the factor is 1 - 30/120 = 0.75, so the bar is
      // three-quarters full and the text formats 30 seconds.
      float factor = 1f - remainingSec / totalSec;
      _bar.fillAmount = factor;

      string text = TimeUtils.getTimeString((double)remainingSec, false, 2);
      _text.text = text;
    }
  }

  public override void show()
  {
    base.show();
  }

  public override void hide()
  {
    base.hide();
  }

  private void OnDestroy()
  {
    // Teardown during a reload or quit skips unsubscribing, so the singletons are left alone.
    if (GameApplication.reLoading || GameApplication.quitting)
      return;

    _researchBuilding.OnResearchStart -= onResearchStart;
    _researchBuilding.OnResearchFinish -= onResearchFinish;
    onRemoveListenersHandler();
    _researchBuilding.OnRegisterListenersHandler -= onRegisterListenersHandler;
    _researchBuilding.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
  }

  private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
  {
    if (!e.pause)
    {
      // Calling Update directly on resume refreshes the bar at once. This happens even if the
      // component is currently disabled.
      Update();
    }
  }
}
