/*
 * Shows the building's localized name first, then replaces it with the bar helper's remaining
 * time. The time is checked from LateUpdate whenever the regulator (1000, REGULATOR_TIME) reports
 * ready. The last formatted string is cached so the text is only written when it changes.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class BHUDRepairBarTimeText : BHUD
{
  public Color _defaultColor = Color.white;
  private TextMeshProUGUI _text;
  private UnityEngine.UI.Image _bar;
  private string _currentTimeStr;
  private float _factor;
  private Regulator _regulator;
  private BarHelper barHelper = null;

  public override void init()
  {
    base.init();
    _text = GetComponent<TextMeshProUGUI>();
    _text.color = _defaultColor;
    // The name TID is looked up with an empty replacement array. This name stays visible until the
    // first time string is produced.
    _text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID(), new KeyValuePair<string, string>[0]);
    // An empty cache guarantees that the first formatted time differs from it and gets written.
    _currentTimeStr = string.Empty;
    _regulator = new Regulator(1000, Regulator.RegulatorType.REGULATOR_TIME, true);

    setPositionInMiddleTop();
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
        string barHelperStr = TimeUtils.getTimeString((double)barHelper.getRemainingTime(), false, 2);
        // Comparing with the cached string skips setting the TextMeshPro text when the visible
        // value is unchanged.
        if (barHelperStr != _currentTimeStr)
        {
          _currentTimeStr = barHelperStr;
          _text.text = _currentTimeStr;
        }
      }
    }
  }

  private void LateUpdate()
  {
    // LateUpdate is a no-op until init has created the regulator.
    if (_regulator == null) return;

    if (_regulator.isReady())
    {
      checkTime();
    }
  }
}
