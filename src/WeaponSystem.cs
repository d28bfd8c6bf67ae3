/*
 * Manages a game entity's weapons and decides where to fire. It starts with one default weapon.
 * selectWeapon picks the most desirable weapon for the current target, changeWeapon picks one by
 * type, and takeAimAndShoot computes an aim point from the weapon type and target and then fires
 * the current weapon. A one-shot flag lets callers request a shot for the next frame, and a set
 * records which entity ids have been shot at.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponSystem {

    List<Weapon> weapons;
    Weapon currentWeapon;
    double reactionTime;
    BattleMapGameEntity owner;

    bool canShoot;
    protected HashSet<int> shotTargets;

    public WeaponSystem(BattleMapGameEntity owner, double reactionTime, double aimAccuracy, double aimPersistance, Weapon defaultWeapon) {
        this.weapons = new List<Weapon>(1);
        this.reactionTime = reactionTime;
        this.owner = owner;
        currentWeapon = defaultWeapon;
        // The list starts with the default weapon, which is also the current weapon.
        weapons.Add(defaultWeapon);
        shotTargets = new HashSet<int>();
    }
   
    public void shootNextFrame() {
        canShoot = true;
    }

    /// <summary>
    /// Reads and clears the flag in one call, so each shootNextFrame request is reported once.
    /// </summary>
    public bool canShootNextFrameAndReset() {
        bool tr = canShoot;
        canShoot = false;
        return tr;
    }

    void addNoiseToAim(Vector2 aimingPos) {
        //this is a quick and dirty version of the perceprion system
        float rndStandDev = UnityEngine.Random.Range(-0.05f, 0.05f);
        aimingPos.Set(aimingPos.x + rndStandDev, aimingPos.y + rndStandDev);
    }

    /// <summary>
    /// Returns false without firing when the target system reports the target as not attackable.
    /// </summary>
    public bool takeAimAndShoot() {
        if(owner.getTargetSys().isTargetAttackable()) {
            BattleMapGameEntity target = owner.getTargetSys().getTarget();
            Vector2 aimingPos;
            int wType = currentWeapon.getWeaponType();
            // A default ranged weapon leads unit targets. A fire-line weapon aims at a cell moved
            // outside the target's bounding rectangle from the shooter's side. Every other case
            // aims at the target's blocking centre.
            if(wType == WeaponType.defaultRanged && target.getCommonModel().getTID().isUnit()) {
                aimingPos = predictFuturePositionOfTarget();
            } else if (wType == WeaponType.fireLine) {
                Point unitCell = owner.cell;
                GameTriggerRegionTileRectangle gameTrigger = target.boundingCellRect();
                // The shooter's cell is classified against the target rectangle,
                // moveCellOutsideRect updates unitCell in place using that area, the rectangle's
                // edges and 1, and the result is converted to world space as the aim point.
                int whereAreaTileIs = ABCDAreas.whereAreaIm(gameTrigger.triggerLowerLeft.x, gameTrigger.triggerLowerLeft.y, gameTrigger.triggerWidth, gameTrigger.triggerHeight, unitCell);
                ABCDAreas.moveCellOutsideRect(ref unitCell, whereAreaTileIs, gameTrigger.triggerLowerLeft, gameTrigger.triggerLowerLeft.x + gameTrigger.triggerWidth, gameTrigger.triggerLowerLeft.y + gameTrigger.triggerHeight, 1);
                aimingPos = GridExtensions.gridSpaceToWorldSpace(unitCell, Constants.BATTLE_MAP_GRID_SPACE);
            } else {
                aimingPos = target.getBlockingCenter();
            }
            currentWeapon.shootAt(aimingPos);
            return true;
        }
        return false;
    }

    public void selectWeapon() {
        // Uses strict greater-than, so ties keep the earlier weapon in the list. With no target
        // present, the current weapon is left unchanged.
        float bestDesirability = int.MinValue;
        if(owner.getTargetSys().isTargetPresent()) {
            BattleMapGameEntity target = owner.getTargetSys().getTarget();
            for(int i = 0; i < weapons.Count; i++) {
                float desirability = weapons[i].getDesirability(target);
                if(desirability > bestDesirability) {
                    bestDesirability = desirability;
                    currentWeapon = weapons[i];
                }
            }
        }
    }

    public void addWeapon(Weapon w) {
        weapons.Add(w);
    }

    public void addWeapon(int weaponType) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Takes the first weapon of that type; if none matches, the current weapon stays.
    /// </summary>
    public void changeWeapon(int type) {
        for(int i = 0; i < weapons.Count; i++) {
            if(weapons[i].getWeaponType() == type) {
                currentWeapon = weapons[i];
                return;
            }
        }
    }

    public void shootAt(Vector2 pos) {

    }

    public Weapon getCurrentWeapon() {
        return currentWeapon;
    }


    /// <summary>
    /// Returns the first weapon of the given type, or null if there is none.
    /// </summary>
    public Weapon getWeaponFromInventory(int weaponType) {
        for(int i = 0; i < weapons.Count; i++) {
            if(weapons[i].getWeaponType() == weaponType) {
                return weapons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the first weapon that is either the default melee or the default ranged type, in list
    /// order.
    /// </summary>
    public bool tryGetDefaultWeapon(out Weapon outW) {
        for(int i = 0; i < weapons.Count; i++) {
            if(weapons[i].getWeaponType() == WeaponType.defaultMelee ||
               weapons[i].getWeaponType() == WeaponType.defaultRanged) {
                outW = weapons[i];
                return true;
            }
        }
        outW = null;
        return false;
    }

    public int getAmmoRemainingForWeapon(int weapon_type) {
        return 0;
    }

    //return the time needed to for this unit to realise that there is an enemy
    public double getReactionTime() {
        return reactionTime;
    }

    public void renderCurrentWeapon() {

    }
    public void renderDesirabilities() {

    }

    public void render() {
        currentWeapon.render();
    }


    /// <summary>
    /// Called only for unit targets, which takeAimAndShoot checks first. It casts both the target
    /// to Unit and the current weapon to WeaponProjectile, so either cast throws if the object is
    /// of another type.
    /// </summary>
    private Vector2 predictFuturePositionOfTarget() {
        Unit targetUnit = (Unit)owner.getTargetSys().getTarget();
        if(targetUnit.getSteering().isMoveToOn()) {
            float bulletSpeed = ((WeaponProjectile)currentWeapon).getMaxProjectileSpeed();
            Vector2 posDiff = targetUnit.getAnimSys().getTransform().getPosition() - owner.getPos();
            float distanceAprox = Utils.fastMagnitude(posDiff.x, posDiff.y);
            float unitSpeed = targetUnit.unitModel.Speed;
            // Time is approximated as distance divided by the sum of bullet and target speeds, and
            // the target position is moved along getDir by that amount; e.g. distance 10, bullet
            // speed 4 and unit speed 1 give 2, so the aim is position + getDir()*2.
            float timeToImpact = distanceAprox / (bulletSpeed + unitSpeed);
            return targetUnit.getAnimSys().getTransform().getPosition() + targetUnit.getDir() * timeToImpact;
        }
        return targetUnit.getAnimSys().getTransform().getPosition();
    }

    public void dispose() {
        // Disposes each weapon but leaves them in the list.
        for(int i = 0; i < weapons.Count; i++) {
            weapons[i].dispose();
        }
    }

    public bool shootingHimForTheFirstTime(int entityId) {
       // Returns true only the first time an id is passed, because HashSet.Add returns false for
       // an existing member.
       return shotTargets.Add(entityId);
    }
}
