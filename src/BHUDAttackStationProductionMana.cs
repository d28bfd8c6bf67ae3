/*
 * Shows a mana-bottle badge over an attack station while the station is unselected, some spell is
 * unlocked, and mana isn't full. Mana changes, research completion, selection and village loads
 * each rerun checkIfShow, and while the badge is visible a 0.1 s poll reruns it too. The
 * _registered flag pairs subscription with removal, so repeated register calls attach each
 * listener once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDAttackStationProductionMana : BHUD {
  private bool _initialized = false;
  private TID _currentTID;
  /// <summary>
  /// True between onRegisterListenersHandler and onRemoveListenersHandler. Both methods check it,
  /// so a second register or remove call does nothing.
  /// </summary>
  private bool _registered = false;
  private Image _bgImage;

  public override void init() {
    if (_initialized) {
      return;
    }

    base.init();

    _initialized = true;
    checkIfShow();
  }

  protected override void registerAllListeners() {
    if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ATTACK_STATION) {
        onRegisterListenersHandler();
    }
  }

  private void onRegisterListenersHandler() {
    if (!_registered) {
      _registered = true;

      // Removing before adding leaves exactly one onBattleMapLoaded subscription, even if an
      // earlier one was still attached.
      SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
      SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;

      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.MANA, onManaChange);

      // The research lab is looked up at registration time. If none exists then, research
      // completion won't refresh the badge. Removal looks the lab up again.
      ResearchLab researchLab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);

      if (researchLab != null) {
        researchLab.OnResearchFinish += onResearchFinish;
      }

      _bmEntity.getController().getListeners().addSelectedListener(onSelect, 1);
    }
  }

  private void onRemoveListenersHandler() {
    if (_registered) {
      _registered = false;

      SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, onManaChange);

      ResearchLab researchLab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);

      if (researchLab != null) {
        researchLab.OnResearchFinish -= onResearchFinish;
      }

      _bmEntity.getController().getListeners().removeSelectedListener(onSelect);
    }
  }

  private bool onSelect(bool var) {
    checkIfShow();
    return true;
  }

  private void onBattleMapLoaded(GameScene gameScene) {
    // Loads of non-village scenes are ignored.
    if (gameScene.isVillage()) {
      checkIfShow();
    }
  }

  private void onManaChange(int currentValue, int maxValue) {
    checkIfShow();
  }

  private void onResearchFinish() {
    checkIfShow();
  }

  private void checkIfShow() {
    bool isLoad = false;

    // The main-player null check comes before the calls that dereference it, so &&
    // short-circuiting skips them. For example, a selected station hides without touching the
    // player at all.
    if (!_bmEntity.getController().isSelected() && Singleton<DataPersistent>.Instance.getMainPlayer() != null
        && Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock()
        && !Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA)) {
      isLoad = true;
    }

    if (isLoad) {
      setImage();
      show();
    } else {
      hide();
    }
  }

  public override void show() {
    // Runs on every show, which resets the background alpha to 0.5 each time.
    setImage();
    CancelInvoke("updateTime");
    InvokeRepeating("updateTime", 0.0f, 0.1f);
    if (!isVisible()) {
      base.show();
    }
  }

  public override void hide() {
    base.hide();
    CancelInvoke("updateTime");
  }

  private void updateTime() {
    if (_bgImage != null) {
      // Because setImage resets alpha to 0.5, this recheck fires only after something else raises
      // the background to 0.9 or more.
      if (_bgImage.color.a >= 0.9f) {
        checkIfShow();
      }
    }
  }

  private void setImage() {
    Sprite image = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
    transform.Find("UnitImage").GetComponent<Image>().sprite = image;
    float alpha = 0.5f;
    _bgImage = GetComponent<Image>();
    // The background becomes white at alpha 0.5.
    _bgImage.color = Color.white.changeAlpha(alpha);
  }

  protected override void OnDestroy() {
    // Stops the poll before the reload/quit early return.
    CancelInvoke("updateTime");

    if (GameApplication.reLoading || GameApplication.quitting) {
      return;
    }

    onRemoveListenersHandler();
    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
    Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, onManaChange);

    base.OnDestroy();
  }
}
