/*
 * Fills a magenta image with the building's repair progress. At init the bar starts only if the
 * controller reports repairing; otherwise it is hidden. Once a bar helper is stored, LateUpdate
 * polls its inverted completion every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDRepairBar : BHUD
{
  public Color _defaultColor = Color.magenta;

  private UnityEngine.UI.Image _bar;
  private float _factor;
  private Regulator _regulator;
  private BarHelper removeBarHelper = null;

  public override void init()
  {
    base.init();

    _bar = GetComponent<Image>();
    _bar.color = _defaultColor;

    _regulator = new Regulator(1000, Regulator.RegulatorType.REGULATOR_TIME, true);

    if (_bmEntity.getController().isRepairing())
    {
      startRepair();
    }
    else
    {
      hide();
    }
  }

  private void startRepair()
  {
    if (_bmEntity.getController().isRepairing())
    {
      removeBarHelper = _bmEntity.getController().getBarHelper();
      // Without a helper, removeBarHelper stays null, so LateUpdate never calls checkBar.
      if (removeBarHelper == null)
      {
        return;
      }

      // Zeroing the stored factor lets the first checkBar apply any value above 0.01.
      _factor = 0;

      resetBar();
      checkBar();
      show();
    }
  }

  private void finishRemove()
  {
    if (!_bmEntity.getController().isUpgrading() &&
        !_bmEntity.getController().isCreating())
    {
      hide();
    }
  }

  private void resetBar()
  {
    _bar.fillAmount = 0;
  }

  private void checkBar()
  {
    float factor = removeBarHelper.getPertentageCompletedInversed();
    // The fill only moves when the new factor beats the stored one by more than 0.01. With a
    // stored 0.30, a factor of 0.305 is skipped and 0.32 is applied. A falling factor never lowers
    // the bar.
    if (factor - _factor > 0.01f)
    {
      _factor = factor;
      _bar.fillAmount = _factor;
    }
  }

  private void LateUpdate()
  {
    if (_regulator == null) return;

    if (removeBarHelper != null)
    {
      checkBar();
    }
  }
}
