/*
 * Shows an attack station's current unit production: the unit's sprite and the remaining time per
 * unit. Listeners follow the station's barrack, whose register and unregister events attach and
 * detach them, and every production, selection or scene-load event reruns checkIfShow. show caches
 * the current UnitProduction in _production. A 0.1 s updateTime poll writes its remaining time to
 * _text and hides the badge once no prototype time is left. _text is assigned only during
 * registration, so the poll relies on that having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EvtaDor.Production;

public class BHUDAttackStationProductionUnit : BHUD {
  private bool _initialized = false;
  private TextMeshProUGUI _text;
  private UnitProduction _production;
  private Image _bgImage;

  public override void init() {
    if (_initialized) {
      return;
    }

    base.init();

    _initialized = true;
    checkIfShow();

    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
  }

  protected override void registerAllListeners() {
    if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ATTACK_STATION) {
      // Hooking the barrack's events lets the barrack attach and detach the production listeners
      // later, while the direct call below attaches them now.
      AttackStationBarrack barrack = (_bmEntity as AttackStation).getAttackStationUnitBarrack();
      barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
      barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
      onRegisterListenersHandler();
    }
  }

  private void onRegisterListenersHandler() {
    SingletonMono<UnitProductionManager>.Instance.OnProductionStart += onProductionStart;
    SingletonMono<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
    SingletonMono<UnitProductionManager>.Instance.OnProductionPaused += onProductionPauseHandler;
    SingletonMono<UnitProductionManager>.Instance.OnProductionChanged += onUnitPrototypeInProgressChanged;
    SingletonMono<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged += onUnitPrototypeInProgressChanged;
    // Cached here because updateTime writes to it on every tick.
    _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();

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

  private void checkIfShow() {
    bool paused = false;
    UnitProduction production = null;
    // paused becomes true only for an unselected station whose production is on, is a
    // UnitProduction, and is neither completed nor paused. For example, a selected station or a
    // paused production hides the badge.
    if (!_bmEntity.getController().isSelected() && SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID())) {
      production = SingletonMono<UnitProductionManager>.Instance.getProduction(_bmEntity.getID()) as UnitProduction; 
      if (production != null && !production.isCompleted() && !production.isPaused()) {
        paused = true;
      }
    }

    if (paused) {
      UnitProfiles.UnitPrototypeData upData = production.getUnitProtoypeInProgress();
      setImage(upData.tid, upData.level);
      show();
    } else {
      hide();
    }
  }

  public override void show() {
    if (!isVisible()) {
      base.show();
    }
    // Fetches the production again instead of reusing checkIfShow's local value, and caches it for
    // updateTime.
    UnitProduction production = SingletonMono<UnitProductionManager>.Instance.getProduction(_bmEntity.getID()) as UnitProduction; 
    UnitProfiles.UnitPrototypeData upData = production.getUnitProtoypeInProgress();
    setImage(upData.tid, upData.level);
    _production = production;

    CancelInvoke("updateTime");
    InvokeRepeating("updateTime", 0.0f, 0.1f);
  }

  public override void hide() {
    // hide is also reached from updateTime itself, so cancelling here stops any further ticks.
    CancelInvoke("updateTime");
    base.hide();
  }

  private void setImage(TID tid, int level) {
    UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);
    Sprite image = unitModel.getUISprite();
    transform.Find("UnitImage").GetComponent<Image>().sprite = image;
    float alpha = 0.5f;
    _bgImage = GetComponent<Image>();
    // Color is a struct, so it is copied, given alpha 0.5, and written back, keeping the
    // background's current RGB.
    Color bgColor = _bgImage.color;
    bgColor.a = alpha;
    _bgImage.color = bgColor;
  }

  private void updateTime() {
    if (_bgImage != null) {
      // Reruns the visibility check only at alpha 0.9 or above. setImage sets 0.5, so normally
      // only the timer text below updates.
      if (_bgImage.color.a >= 0.9f) {
        checkIfShow();
      }
    }

    if (_production != null && _production.getTimeProtoypeInProgress() != null) {
      // remainingSecPerUnit is formatted by TimeUtils.getTimeString, called with false and 2.
      _text.text = TimeUtils.getTimeString(_production.getTimeProtoypeInProgress().remainingSecPerUnit, false, 2);
    } else {
      // With no prototype time there is nothing left to count down, so the badge hides and the
      // poll stops.
      hide();
    }
  }

  protected override void OnDestroy() {
    CancelInvoke("updateTime");

    if (GameApplication.reLoading || GameApplication.quitting) {
      return;
    }

    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
    // The as-cast lets the barrack unsubscription be skipped for entities that aren't an
    // AttackStation.
    AttackStation attackStation = _bmEntity as AttackStation;
    if (attackStation != null) {
      attackStation.getAttackStationUnitBarrack().OnRegisterListenersHandler -= onRegisterListenersHandler;
      attackStation.getAttackStationUnitBarrack().OnUnRegisterListenersHandler -= onRemoveListenersHandler;
    }
    onRemoveListenersHandler();

    base.OnDestroy();
  }
}
