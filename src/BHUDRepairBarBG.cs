/*
 * Colours a background image and positions it over the building's blocking center during init. The
 * height uses the same footprint-based offset as the other bars. show only runs when an entity is
 * set, and walls are hidden with forceHide.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDRepairBarBG : BHUD
{
  public Color _defaultColor = Color.white;

  public override void init()
  {
    base.init();

    gameObject.GetComponent<Image>().color = _defaultColor;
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

  public override void show()
  {
    if (_bmEntity != null)
    {
      base.show();
    }
  }

  public override void hide()
  {
    if (_bmEntity != null)
    {
      // Wall TIDs skip base.hide entirely and use forceHide instead.
      if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_WALL ||
          _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_STONE_WALL)
      {
        forceHide();
        return;
      }
    }
    base.hide();
  }

  private bool moveBuilding(bool canBuild)
  {
    setPositionInMiddleTop();
    return true;
  }
}
