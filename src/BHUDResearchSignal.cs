/*
 * Pulses a hint over a research lab when the player could start some research. checkIfShow makes
 * the decision. The hint is hidden while the lab is upgrading or being created, and left unchanged
 * while the lab is selected. Otherwise it is shown only when no research runs and
 * canResearchSomething is true. Selection, upgrades, gold/food/stones changes, card changes,
 * closing dialogs, research pause or finish and village scene loads all re-run that check.
 * Resource and card changes only do so when no popup is open. Showing and hiding start and stop a
 * repeating scale pulse through the Cocos2D action manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDResearchSignal : BHUD
{
  public Color _defaultColor = Color.white;

  public override void init()
  {
    base.init();

    hide();
    setPositionInMiddleTop();

    gameObject.GetComponent<Image>().color = _defaultColor;
  }

  public override void setPositionInMiddleTop()
  {
    base.setPositionInMiddleTop();
  }

  protected override void registerAllListeners()
  {
    // The explicit cast throws InvalidCastException if the entity is not a ResearchLab.
    ResearchLab researchBuilding = (ResearchLab)_bmEntity;

    var listener = _bmEntity.getListenersInterface();
    listener.addSelectedListener(setSelected, 1);
    listener.addStartUpgradeListener(startUpgrade);
    listener.addFinishUpgradeListener(finishUpgrade);

    ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
    rm.addListener(EResource.GOLD, changeInResource);
    rm.addListener(EResource.FOOD, changeInResource);
    rm.addListener(EResource.STONES, changeInResource);

    Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().onCardChange += onCardChange;

    SingletonMono<GUIManager>.Instance.onCloseAllDialogs += onCloseAllDialogs;

    researchBuilding.OnResearchPause += onResearchPause;
    researchBuilding.OnResearchFinish += onResearchFinish;

    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
  }

  public override void unRegisterAllListeners()
  {
    // The base listeners are removed first; the rest mirrors registerAllListeners one for one.
    base.unRegisterAllListeners();

    ResearchLab researchBuilding = (ResearchLab)_bmEntity;

    var listener = _bmEntity.getListenersInterface();
    listener.removeSelectedListener(setSelected);
    listener.removeStartUpgradeListener(startUpgrade);
    listener.removeFinishUpgradeListener(finishUpgrade);

    ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
    rm.removeListener(EResource.GOLD, changeInResource);
    rm.removeListener(EResource.FOOD, changeInResource);
    rm.removeListener(EResource.STONES, changeInResource);

    SingletonMono<GUIManager>.Instance.onCloseAllDialogs -= onCloseAllDialogs;

    researchBuilding.OnResearchPause -= onResearchPause;
    researchBuilding.OnResearchFinish -= onResearchFinish;

    Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().onCardChange -= onCardChange;
    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
  }

  private void onCloseAllDialogs()
  {
    checkIfShow();
  }

  private void onCardChange(TID card, int currentCards)
  {
    if (!SingletonMono<GUIManager>.Instance.isSomePopUpOpen())
    {
      checkIfShow();
    }
  }

  private void onBattleMapSceneWasLoaded(GameScene gameScene)
  {
    // Only village scenes trigger a re-check; other loaded scenes leave the hint as it is.
    if (gameScene.isVillage())
    {
      checkIfShow();
    }
  }

  public void setShow(bool showGraphic)
  {
    if (showGraphic)
    {
      show();
    }
    else
    {
      hide();
    }
  }

  public override void show()
  {
    base.show();
    // Every show queues another repeating pulse, so callers avoid showing when the hint is already
    // visible.
    startFlickering();
  }

  public override void hide()
  {
    base.hide();
    // finishFlickering also resets the scale to 1, so a pulse stopped halfway does not leave the
    // hint enlarged.
    finishFlickering();
  }

  public void startUpgrade()
  {
    if (isActiveAndEnabled)
    {
      hide();
    }
  }

  public void finishUpgrade(bool ok)
  {
    // After an upgrade, the hint is re-evaluated only for an unselected lab; setSelected(false)
    // routes into checkIfShow.
    if (!_bmEntity.getController().isSelected())
    {
      setSelected(false);
    }
  }

  public bool setSelected(bool selected)
  {
    if (selected)
    {
      // Selecting always hides the hint, and deselecting re-evaluates it. The return value is
      // always true.
      setShow(false);
    }
    else
    {
      checkIfShow();
    }
    return true;
  }

  private void changeInResource(int currentValue, int maxValue)
  {
    if (!SingletonMono<GUIManager>.Instance.isSomePopUpOpen())
    {
      checkIfShow();
    }
  }

  public void onResearchPause(bool full)
  {
    checkIfShow();
  }

  public void onResearchFinish()
  {
    checkIfShow();
  }

  public void checkIfShow()
  {
    ResearchLab researchBuilding = (ResearchLab)_bmEntity;

    if (researchBuilding.getController().isUpgrading() ||
        researchBuilding.getController().isCreating())
    {
      hide();
      return;
    }

    bool selected = researchBuilding.getController().isSelected();
    if (selected)
    {
      // While the lab is selected, the current visibility is kept as it is.
      return;
    }

    if (!researchBuilding.isResearchingOn())
    {
      if (researchBuilding.canResearchSomething())
      {
        // Skipping show when the hint is already visible avoids calling startFlickering again,
        // which would add another repeating action on the same transform.
        if (!isVisible())
        {
          show();
        }
      }
      else
      {
        hide();
      }
    }
    else
    {
      hide();
    }
  }

  public void startFlickering()
  {
    // One cycle scales up to 1.1 over 0.5 s and back to 1 over 0.5 s. This repeats forever until
    // finishFlickering removes it.
    float time = 0.5f;
    float scale = 1.1f;
    Cocos2D.CCScaleTo scaleBigAction = new Cocos2D.CCScaleTo(time, scale);
    Cocos2D.CCScaleTo scaleSmallAction = new Cocos2D.CCScaleTo(time, 1);
    Cocos2D.CCSequence cCSequence = new Cocos2D.CCSequence(scaleBigAction, scaleSmallAction);
    Cocos2D.CCRepeatForever cCRepeatForever = new Cocos2D.CCRepeatForever(cCSequence);
    Singleton<Cocos2D.CCActionManager>.Instance.AddAction(cCRepeatForever, this.transform, false);
  }

  public void finishFlickering()
  {
    // When the action manager instance is null, the actions and the scale are left untouched.
    if (Singleton<Cocos2D.CCActionManager>.Instance != null)
    {
      Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
      transform.localScale = Vector3.one;
    }
  }

  public void onClick()
  {
    // Clicking the hint selects its building through the touch controller.
    SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().setEntitySelect(_bmEntity);
  }
}
