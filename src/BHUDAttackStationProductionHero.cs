/*
 * Drives the visibility of a unit-production badge over an attack station. Production start,
 * pause, finish and change events, selection, and battle-map loads each rerun checkIfShow, which
 * chooses between show and hide. Showing starts a 0.1 s repeating updateTime poll that also reruns
 * the check, and hiding stops it. Production and selection listeners are attached only when the
 * entity's TID is TID_BUILDING_ATTACK_STATION. OnDestroy detaches them unless the game is
 * reloading or quitting.
 */
using EvtaDor.Production;
using UnityEngine;
using UnityEngine.UI;

public class BHUDAttackStationProductionHero : BHUD {
  /// <summary>
  /// Guards init so that base initialization and the scene-load subscription happen once per
  /// instance.
  /// </summary>
  private bool _initialized = false;
  /// <summary>
  /// Assigned in setImage; while it is still null, updateTime never reruns the check.
  /// </summary>
  private Image _bgImage;

  public override void init() {
    if (_initialized) {
      return;
    }

    base.init();

    _initialized = true;
    checkIfShow();

    // Subscribed unconditionally here, unlike the production listeners, which depend on the
    // building's TID.
    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
  }

  protected override void registerAllListeners() {
    // Other building types get no production or selection listeners, so their badge is refreshed
    // only by init, scene loads and its own poll.
    if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ATTACK_STATION) {
      onRegisterListenersHandler();
    }
  }

  private void onRegisterListenersHandler() {
    SingletonMono<UnitProductionManager>.Instance.OnProductionStart += onProductionStart;
    SingletonMono<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
    SingletonMono<UnitProductionManager>.Instance.OnProductionPaused += onProductionPauseHandler;
    SingletonMono<UnitProductionManager>.Instance.OnProductionChanged += onUnitPrototypeInProgressChanged;
    SingletonMono<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged += onUnitPrototypeInProgressChanged;
    
    _bmEntity.getController().getListeners().addSelectedListener(onSelect, 1);
  }

  private void onRemoveListenersHandler() {
    SingletonMono<UnitProductionManager>.Instance.OnProductionStart -= onProductionStart;
    SingletonMono<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
    SingletonMono<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPauseHandler;
    SingletonMono<UnitProductionManager>.Instance.OnProductionChanged -= onUnitPrototypeInProgressChanged;
    SingletonMono<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged -= onUnitPrototypeInProgressChanged;

    _bmEntity.getController().getListeners().removeSelectedListener(onSelect);
  }

  /// <summary>
  /// A selection change reruns the check; the bool argument is not read.
  /// </summary>
  private bool onSelect(bool var) {
    checkIfShow();
    return true;
  }

  private void onBattleMapLoaded(GameScene gameScene) {
    checkIfShow();
  }

  private void onProductionStart(int buildingID, Production production) {
    checkIfShow();
  }

  private void onProductionPauseHandler(int buildingID, Production production) {
    checkIfShow();
  }

  private void onProductionFinishHandler(int buildingID, Production production) {
    checkIfShow();
  }

  private void onUnitPrototypeInProgressChanged(int buildingID, Production production) {
    checkIfShow();
  }

  public override void setPositionInMiddleTop() {
    base.setPositionInMiddleTop();
    // Shifts the element 0.4 units left of the base middle-top placement, in world space, because
    // it changes position rather than localPosition.
    transform.position += Vector3.right * -0.4f;
  }

  private void checkIfShow() {
    bool paused = false;
    UnitProduction production = null;

    if (paused) {
      UnitProfiles.UnitPrototypeData upData = production.getUnitProtoypeInProgress();
      setImage(upData.tid, upData.level);
      show();
    } else {
      hide();
    }
  }

  /// <summary>
  /// CancelInvoke before InvokeRepeating keeps repeated show calls from stacking several updateTime
  /// schedules.
  /// </summary>
  public override void show() {
    if (!isVisible()) {
      base.show();
    }
    enabled = true;
    CancelInvoke("updateTime");
    InvokeRepeating("updateTime", 0.0f, 0.1f);
  }

  public override void hide() {
    base.hide();
    CancelInvoke("updateTime");
    enabled = false;
  }

  private void updateTime() {
    if (_bgImage != null) {
      // Reruns the check only once the background reaches near-full opacity (alpha 0.9 or more).
      if (_bgImage.color.a >= 0.9f) {
        checkIfShow();
      }
    }
  }

  private void setImage(TID tid, int level) {
    UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);
    Sprite image = unitModel.getUISprite();
    transform.Find("UnitImage").GetComponent<Image>().sprite = image;
    float alpha = 0.5f;
    _bgImage = GetComponent<Image>();
  }

  protected override void OnDestroy() {
    // Cancelled before the reload/quit early return, so the poll stops in every case.
    CancelInvoke("updateTime");

    if (GameApplication.reLoading || GameApplication.quitting) {
      return;
    }

    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
    onRemoveListenersHandler();

    base.OnDestroy();
  }
}
