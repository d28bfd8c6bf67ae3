/// <summary>
/// Drives the removal bar, its background and its countdown text for one building at a time.
/// Selecting hands the entity to all three and subscribes to the entity's finish-remove event.
/// Deselecting hides the three parts, drops their listeners and unsubscribes. When removal
/// finishes, the callback runs the deselect path itself, so _battleMapEntity becomes null and
/// isEnable returns false.
/// </summary>
public class BHUDRemoveBarParent : BHUD
{
  public BHUDRemoveBar _upgradeBar;
  public BHUDRemoveBarBG _upgradeBarBG;
  public BHUDRemoveBarTimeText _upgradeBarTimeText;
  private BattleMapGameEntity _battleMapEntity;

  public override void init()
  {
    base.init();
  }

  public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
  {
    if (selected)
    {
      _battleMapEntity = battleMapEntity;
      _upgradeBar.setBuildingAndRegisterListeners(battleMapEntity);
      _upgradeBarBG.setBuildingAndRegisterListeners(battleMapEntity);
      _upgradeBarTimeText.setBuildingAndRegisterListeners(battleMapEntity);

      _battleMapEntity.getListenersInterface().addFinishRemoveListener(finishRemove);
    }
    else
    {
      _upgradeBar.hide();
      _upgradeBar.unRegisterAllListeners();
      _upgradeBarBG.hide();
      _upgradeBarBG.unRegisterAllListeners();
      _upgradeBarTimeText.hide();
      _upgradeBarTimeText.unRegisterAllListeners();

      // The deselect path can run before any entity was selected, so the stored entity is checked
      // and not the argument.
      if (_battleMapEntity != null)
      {
        _battleMapEntity.getListenersInterface().removeFinishRemoveListener(finishRemove);
      }
      _battleMapEntity = null;
    }
  }

  private void finishRemove()
  {
    // The deselect branch never reads its entity argument, so passing null is enough to clear
    // everything.
    setupWith(null, false);
  }

  public BattleMapGameEntity getBattleMapEntity()
  {
    return _battleMapEntity;
  }

  public bool isEnable()
  {
    return _battleMapEntity != null;
  }
}
