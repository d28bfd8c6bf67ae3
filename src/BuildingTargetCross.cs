/*
 * Shows a pooled, pulsing target cross over an entity, with at most one per entity ID, kept in a
 * static dictionary. create reuses a cross that is still playing for that ID, and otherwise takes
 * one from the pool, registers it, places it and starts its scale sequence. The cross cleans up
 * once, when the sequence finishes or the battle ends, whichever comes first.
 */
using UnityEngine;
using Cocos2D;
using System.Collections.Generic;
using Warlanders;

public class BuildingTargetCross : BaseGameEntity
{
    static IDictionary<int, BuildingTargetCross> idToBuildingCross = new Dictionary<int, BuildingTargetCross>(20);
    public SpriteRenderer spRenderer;

    private bool actionsFinish;
    private int idKey;
    private CCScaleTo[] scaleTo;
    private CCSequence seq;
    public static void create(BattleMapGameEntity entity)
    {
        BuildingTargetCross prefab = null;

        // A cross that is still playing is only re-initialised, so no second pool object,
        // dictionary entry or subscription is made.
        bool isStillPlaying = idToBuildingCross.TryGetValue(entity.getID(), out prefab);
        if (!isStillPlaying)
        {
            prefab = PoolSystem.newObject("buildingTargetCrossPool").GetComponent<BuildingTargetCross>();
            idToBuildingCross.Add(entity.getID(), prefab);
        }
        prefab.init(entity, isStillPlaying);
    }

    protected override void Awake()
    {
        base.Awake();
        // Six steps alternating between 0.7 and 1 scale, then the cleanup callback. At 0.12
        // seconds each the pulse lasts 0.72 seconds.
        scaleTo = new[]{new CCScaleTo(0.12f,.7f),
            new CCScaleTo(0.12f,1f),
            new CCScaleTo(0.12f,.7f),
            new CCScaleTo(0.12f,1f),
            new CCScaleTo(0.12f,.7f),
            new CCScaleTo(0.12f,1f)};
        CCCallFunc finishCallBack = new CCCallFunc(onCompleteOrEndBattle);
        seq = new CCSequence(scaleTo[0], scaleTo[1],scaleTo[2],scaleTo[3],scaleTo[4],scaleTo[5], finishCallBack);
    }

    public bool init(BattleMapGameEntity entity, bool isStillPlaying)
    {
        if (isStillPlaying)
        {
            for (int i = 0; i < scaleTo.Length; i++)
            {
                // A repeated target only shortens the existing steps to 0.1 seconds each, without
                // adding the sequence again.
                scaleTo[i].InitWithDuration(0.1f);
            }
        }
        else
        {
            idKey = entity.getID();
            for (int i = 0; i < scaleTo.Length; i++)
            {
                scaleTo[i].InitWithDuration(0.12f);
            }
            setPos(entity.getBlockingCenter());
            // Subscribing to OnEndBattle makes the cross clean up even if the battle ends
            // mid-sequence.
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle += onCompleteOrEndBattle;
            Singleton<CCActionManager>.Instance.AddAction(seq, transform, false);
        }
        actionsFinish = false;
        return true;
    }

    void onCompleteOrEndBattle()
    {
        // The flag makes cleanup run only once, whichever of the two triggers fires first, and
        // init clears it again.
        if (!actionsFinish)
        {
            actionsFinish = true;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle -= onCompleteOrEndBattle;
            PoolSystem.free("buildingTargetCrossPool", gameObject);
            idToBuildingCross.Remove(idKey);
            // The cross is moved far off the map after it goes back to the pool.
            setPos(-1000, -1000);
        }
    }
}
