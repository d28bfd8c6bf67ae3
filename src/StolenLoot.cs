/*
 * Tracks how much of one resource storage can be stolen in a battle and pays it out in proportion
 * to damage dealt. calculateLootyCanBeStolen must run first: in PVP it shrinks the storage to the
 * stealable amount, and it sets the loot per hit point that takeResourceStolen uses.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class StolenLoot
{
    private ObscuredInt _lootyStolen;
    private float _lootyPerHitPoint;
    private float _stolenPrecisionLost;
    private StorageType storage;
    private float effectiveStolen;

    public StolenLoot(StorageType storage)
    {
        this.storage = storage;
        effectiveStolen = 1.0f;
    }

    public float EffectiveStolen
    {
        get { return effectiveStolen; }
    }

    public void calculateLootyCanBeStolen(float effectiveStolen, bool isPVP, int totalHitPoints)
    {
        if (isPVP)
        {
            // The given fraction is scaled by bounty level 1's steal rate and the storage is cut
            // to that share: 1000 stored, fraction 0.5 and rate 0.4 give 200.
            float stealRate = BountyModel.findByBountyLevel(1).LootStealRate;
            effectiveStolen *= stealRate;
            storage.set(Mathf.CeilToInt(storage.get() * effectiveStolen));
            this.effectiveStolen = effectiveStolen;
        }

        _lootyPerHitPoint = storage.get() / (float) totalHitPoints;
    }

    public int takeResourceStolen(int val, int hitPoints)
    {
        int stolen = 0;

        if (getLootCanBeStolen() > 0)
        {
            if (val > hitPoints)
            {
                val = hitPoints;
            }

            // Loot is proportional to damage; fractions lost to flooring build up and are paid out
            // once they reach 1, so at 0.5 per hit point two hits of 3 pay 1, then 2.
            float lootBefore = _lootyPerHitPoint * hitPoints;
            float lootAfter = _lootyPerHitPoint * (hitPoints - val);
            float lootTaken = lootBefore - lootAfter;

            stolen = Mathf.FloorToInt(lootTaken);
            _stolenPrecisionLost += lootTaken - stolen;

            if (_stolenPrecisionLost >= 1.0f)
            {
                int recovered = Mathf.FloorToInt(_stolenPrecisionLost);
                _stolenPrecisionLost -= recovered;
                stolen += recovered;
            }

            _lootyStolen = (int) _lootyStolen + stolen;

            // On the hit that uses up the remaining hit points, whatever is still owed is added,
            // so the total stolen matches the storage amount.
            if (val >= hitPoints)
            {
                int remaining = getLootCanBeStolen() - getLootyStolen();
                stolen += remaining;
                _lootyStolen = (int) _lootyStolen + remaining;
            }
        }

        return stolen;
    }

    public int getLootCanBeStolen()
    {
        return storage.get();
    }

    public int getLootyStolen()
    {
        return (int) _lootyStolen;
    }

    public EResource getResType()
    {
        return storage.getResType();
    }
}
