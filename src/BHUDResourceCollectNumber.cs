/*
 * Spawns a floating number above a resource building each time the building reports a collection.
 * This component stays hidden and only provides the spawn position.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDResourceCollectNumber : BHUD
{
  public override void init()
  {
    base.init();

    hide();
    setPositionInMiddleTop();
  }

  protected override void registerAllListeners()
  {
    // The as-cast gives null for a non-resource entity, and the subscription then throws
    // NullReferenceException.
    BuildingResource buildingResource = _bmEntity as BuildingResource;
    buildingResource.OnCollect -= handleCollect;
    buildingResource.OnCollect += handleCollect;
  }

  public void handleCollect(int amount)
  {
    if (this == null)
    {
      (_bmEntity as BuildingResource).OnCollect -= handleCollect;
      return;
    }

    FloatingElementInfo floatingElement = new FloatingElementInfo();
    floatingElement.text = amount.ToString();
    floatingElement.lifeTime = 1;
    floatingElement.posX = this.transform.position.x;
    // The number appears 0.65 units above this element, lasts 1 unit of lifetime, and is coloured
    // by the building's stored resource type.
    floatingElement.posY = this.transform.position.y + 0.65f;
    floatingElement.fontSize = 40;
    floatingElement.scale = 0.007f;
    floatingElement.color = ResourceModel.getColor((_bmEntity as BuildingResource).getResourceStored());

    SingletonMono<BattleMap>.Instance.addFloatingElement(floatingElement);
  }
}
