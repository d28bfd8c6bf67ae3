/*
 * Sweeps a straight line of fire from an origin along a direction over several frames, damaging
 * each building it crosses at most once per shot. Fire starts a coroutine on the owning unit.
 * FireCo steps a centre probe and two side probes along the line, asks the battle map for a
 * building at each, and sends a hit-points message for each building not yet hit. Firing reports
 * whether the sweep is still running, CurrentPosition gives the centre probe, and dispose stops a
 * running sweep. The target set and probe array are reused, so one instance drives one sweep at a
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using EvtaDor.Messages;

public class FireLineProjectile {

    int tileDist;
    int ownerId;
    int damage;
    int fireRad;
    WeaponFireLine weapon;
    /// <summary>
    /// Ids of buildings already damaged in the current sweep; emptied at the start of each sweep.
    /// </summary>
    HashSet<int> targets;
    /// <summary>
    /// Probe points for the current step: the centre, then one on each side offset by marginRay.
    /// </summary>
    Vector3[] hitPositions;
    bool firing;
    Coroutine fireCoroutine;
    public Vector2 Dir;
    public FireLineProjectile(WeaponFireLine weapon, int damage, int fireRad, int tileDist) {
        this.weapon = weapon;
        targets = new HashSet<int>();
        this.ownerId = weapon.unitOwner.getID();
        this.damage = damage;
        this.tileDist = tileDist;
        this.fireRad = fireRad;
        hitPositions = new Vector3[3];
    }
    /// <summary>
    /// firing is set before StartCoroutine because Unity runs the coroutine body up to its first
    /// yield inside that call, and a line shorter than about one tile clears firing during that
    /// first run.
    /// </summary>
    public void Fire(Vector2 origin, Vector2 dir) {
        firing = true;
        fireCoroutine = weapon.unitOwner.StartCoroutine(FireCo(origin, dir));
        this.Dir = dir;
    }
    IEnumerator FireCo(Vector2 origin, Vector2 dir) {
        targets.Clear();
        Vector2 currPos = origin;
        Vector2 endPos = new Vector2();
        // The end point lies tileDist tiles along dir, scaled per axis by tile size; e.g. tileDist
        // 4 and dir (1,0) put it 3.8 tile widths to the right.
        endPos.x = currPos.x + dir.x*tileDist*TileUtils.distX*0.95f;//reduced to avoid hiting the building behind the wall
        endPos.y = currPos.y + dir.y*tileDist*TileUtils.distY*0.95f;
        // Starts at the maximum so the first step can never look like an overshoot.
        float currDistSq = float.MaxValue;

        Vector2 perpendicularToFireDir = new Vector2(-dir.y, dir.x);
        float cx = perpendicularToFireDir.x * fireRad * TileUtils.distX;
        float cy = perpendicularToFireDir.y * fireRad * TileUtils.distY;
        // The side probes sit a quarter of the fire radius, in tile units, either side of the
        // centre line, perpendicular to dir.
        Vector2 marginRay = new Vector2(cx/4, cy / 4);
        int stepCounter = 0;
        // Keeps stepping while the probe is more than one tile width from the end point.
        while(Vector2Utils.distanceSq(currPos, endPos) > TileUtils.distX * TileUtils.distX) {
            hitPositions[0] = currPos;
            hitPositions[1] = currPos - marginRay;
            hitPositions[2] = currPos + marginRay;
            for(int i = 0; i < hitPositions.Length; i++) {
                Building b = SingletonMono<BattleMap>.Instance.getBuildingAt(hitPositions[i], fireRad);
                if(b != null && !targets.Contains(b.getID())) {
                    targets.Add(b.getID());
                    DamageTarget(b);
                }
            }

            // This is the distance at the current position, compared with the distance one step
            // earlier. If it grew, the probe has passed the end point and the sweep stops.
            float nextCurrDistSq = Vector2Utils.distanceSq(currPos, endPos);
            if (nextCurrDistSq > currDistSq) {
                break;
            }
            currDistSq = nextCurrDistSq;
            // Advances a quarter of a tile width per step, so crossing one tile takes four steps.
            currPos += dir * 0.25f*TileUtils.distX;

            float animationSpeed = Singleton<DataPersistent>.Instance.getMedia().getForwardSpeed();
            // At a forward speed of exactly 1, each step gets its own frame. At any other speed,
            // four steps run per frame; e.g. 12 steps take 3 frames instead of 12.
            if(animationSpeed ==1) {
                stepCounter = 0;
                yield return null;
            } else if(++stepCounter % 4 == 0) {
                stepCounter = 0;
                yield return null;
            }
        }
        firing = false;
    }

    public bool Firing {
        get {
            return firing;
        }
    }
    public Vector2 CurrentPosition {
        get {
            return hitPositions[0];
        }
    }

    /// <summary>
    /// Multiplies the base damage by the weapon's multiplier only when isPreferedTarget returns
    /// true; otherwise the base damage is sent. The multiplier starts at 0 and is read only in the
    /// true case.
    /// </summary>
    void DamageTarget(Building b) {
        int damageTotal = damage;
        int damageMultiplier = 0;
        if(weapon.isPreferedTarget(ref damageMultiplier, b)) {
            damageTotal = damage * damageMultiplier;
        }
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, ownerId, b.getID(), MessageType.Msg_TakeHitPoints, damageTotal);
    }

    /// <summary>
    /// Stops a running sweep on the owning unit. The handle is set to null afterwards, so a second
    /// call does nothing.
    /// </summary>
    public void dispose() {
        if(fireCoroutine != null) {
            weapon.unitOwner.StopCoroutine(fireCoroutine);
            fireCoroutine = null;
        }
    }
}
