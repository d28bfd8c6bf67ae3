/*
 * On each shot, creates an AOE at the owning building's pivot cell and footprint that carries
 * Msg_TakeHitPoints with the weapon's damage.
 */
using EvtaDor.Messages;

public class AoEDamageShoot : AoEWeapon.IAoEOnShoot {
  public void onShoot(AoEWeapon aoeWeapon) {
    BuildingModel buildingModel = aoeWeapon.buildingOwner.buildingModel;
    new AOE(aoeWeapon.profile, aoeWeapon.buildingOwner.getBlockingPivotCell(), buildingModel.BuildingW, buildingModel.BuildingH, aoeWeapon.buildingOwner.getID(), MessageType.Msg_TakeHitPoints, aoeWeapon.damage);
  }
}
