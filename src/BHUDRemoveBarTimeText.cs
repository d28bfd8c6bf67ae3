/*
 * Shows the building bar helper's remaining time as text above the building. The text is refreshed
 * from LateUpdate only when the regulator, built with 500 and REGULATOR_TIME, reports ready. init
 * positions the text, writes the first value right away and then shows it.
 */
using UnityEngine;
using TMPro;

public class BHUDRemoveBarTimeText : BHUD
{
  private TextMeshProUGUI _text;
  private UnityEngine.UI.Image _bar;
  private Regulator _regulator;
  private BarHelper barHelper = null;

  public override void init()
  {
    base.init();
    _text = GetComponent<TextMeshProUGUI>();
    _text.color = new Color(1, 1, 1, 1);

    _regulator = new Regulator(500, Regulator.RegulatorType.REGULATOR_TIME, true);
    // Marking the regulator ready makes the first readiness check in LateUpdate pass as well.
    _regulator.setReady();

    setPositionInMiddleTop();
    checkTime();
    show();
  }

  public override void setPositionInMiddleTop()
  {
    Point totalSize = _bmEntity.getCommonModel().getTotalSize();
    transform.position = totalSize.y * 0.5f * Vector3.up * Constants.TILE_SIZE_Y * 0.5f + Vector3.up * _offsetYPosition;

    float posX = _bmEntity.getBlockingCenter().x;
    float posY = _bmEntity.getBlockingCenter().y;
    CSTransform.setPosition(transform, posX, posY + transform.position.y);
  }

  private void checkTime()
  {
    if (_bmEntity != null)
    {
      BarHelper barHelper = _bmEntity.getController().getBarHelper();
      if (barHelper != null)
      {
        // The text is reassigned on every ready tick, even when the formatted string has not
        // changed.
        _text.text = TimeUtils.getTimeString((double)barHelper.getRemainingTime(), false, 2);
      }
    }
  }

  private void LateUpdate()
  {
    // LateUpdate can run before init has created the regulator; until then it does nothing.
    if (_regulator == null) return;

    if (_regulator.isReady())
    {
      checkTime();
    }
  }
}
