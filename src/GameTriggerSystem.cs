/*
 * Keeps every registered trigger in the All list and also in one list per target group. Each
 * update tests the group lists against the matching entity lists, then updates the triggers.
 * register files a trigger into groups based on its TriggerInfo team and target flags. A trigger
 * flagged for removal is unlinked lazily: each group list drops it the next time that list is
 * scanned, and updateTriggers destroys its GameObject and removes it from All. Dead characters of
 * both sides share one group list, so that list is scanned twice per update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameTriggerSystem
{
    //divissions of game trigger vector,reduce computation time when asking for a group
    public enum TriggerGroup
    {
        All = 0,
        DefernderUnits = 1,
        DefenderBuildings = 2,
        AttackerUnits = 3,
        DeadCharacters = 4,
        Traps = 5,
        Len = 6
    }

    /// <summary>
    /// Linked lists let nodes be removed during iteration while keeping insertion order.
    /// </summary>
    public LinkedList<GameTrigger>[] triggers;

    public GameTriggerSystem()
    {
        int numListas = (int)(TriggerGroup.Len);
        triggers = new LinkedList<GameTrigger>[numListas];
        for(int i = 0 ; i < numListas ; i ++)
        {
            triggers[i] = new LinkedList<GameTrigger>();
        }
    }

    public void update (List<Unit> defUnits, List<Building> defBuildings, List<DeadCharacter> defDeadChar, List<Trap> defTraps, List<Unit> atkUnits, List<DeadCharacter> atkDeadChar, float dt)
    {
        // Group scans run before updateTriggers. A trigger that expires during updateTriggers is
        // therefore still tested in this update and pruned from the group lists in the next one.
        tryGameTriggers(defUnits, triggers[(int)(TriggerGroup.DefernderUnits)]);
        tryGameTriggers(defBuildings, triggers[(int)(TriggerGroup.DefenderBuildings)]);
        tryGameTriggers(defTraps, triggers[(int)TriggerGroup.Traps]);
        tryGameTriggers(defDeadChar, triggers[(int)TriggerGroup.DeadCharacters]);
        tryGameTriggers(atkUnits, triggers[(int)(TriggerGroup.AttackerUnits)]);
        // Both dead-character lists use the same DeadCharacters group, so each trigger in it is
        // tried against defender corpses and then against attacker corpses.
        tryGameTriggers(atkDeadChar, triggers[(int)TriggerGroup.DeadCharacters]);

        updateTriggers(dt);
    }

    private void updateTriggers(float dt)
    {
        LinkedList<GameTrigger> allTriggers = triggers[(int)(TriggerGroup.All)];
        LinkedListNode<GameTrigger> next;
        // next is read before a possible Remove, so the walk can continue after the current node
        // is unlinked.
        for(LinkedListNode<GameTrigger> node = allTriggers.First; node != null; node = next)
        {
            next = node.Next;
            GameTrigger ent = node.Value;
            if (ent.isToBeRemoved())
            {
                // Only this loop over All destroys the GameObject; the group scans only unlink
                // nodes.
                UnityEngine.Object.Destroy(ent.gameObject);
                allTriggers.Remove(node);
            }
            else
            {
                ent.update(dt);
            }
        }
    }

    public void register(GameTrigger trigger)
    {
        // LinkedList.AddLast does not check for duplicates, so registering the same trigger twice
        // adds it twice.
        addOrRemove(trigger, true);
    }

    private void addOrRemove (GameTrigger trigger, bool add)
    {
        bool targetsAttacker = trigger.Info.targetsAttacker;

        bool targetsDefender = trigger.Info.targetsDefender;

        // A stack of group indices; Len is only its initial capacity.
        Stack<int> triggerGroupsToAddRemove = new Stack<int>((int)(TriggerGroup.Len));

        // Defender-side groups are units, buildings and traps, each chosen by its own flag.
        if(targetsDefender)
        {
            if(trigger.Info.targetUnits)
            {
                triggerGroupsToAddRemove.Push((int)TriggerGroup.DefernderUnits);
            }
            if(trigger.Info.targetBuildings)
            {
                triggerGroupsToAddRemove.Push((int)TriggerGroup.DefenderBuildings);
            }
            if(trigger.Info.targetsTraps)
            {
                triggerGroupsToAddRemove.Push((int)TriggerGroup.Traps);
            }
        }

        if(targetsAttacker)
        {
            if(trigger.Info.targetUnits)
            {
                triggerGroupsToAddRemove.Push((int)TriggerGroup.AttackerUnits);
            }
            // The dead-character group is added only when the trigger targets both teams and has
            // targetsDeadCharacters set. An attacker-only trigger with targetsDeadCharacters gets
            // no dead-character group.
            if(targetsDefender)
            {
                if(trigger.Info.targetsDeadCharacters)
                {
                    triggerGroupsToAddRemove.Push((int)TriggerGroup.DeadCharacters);
                }
            }
        }

        // A trigger that matches no group is not added to All either; only an error is logged.
        // This system then never updates, renders or destroys it.
        if(triggerGroupsToAddRemove.Count > 0)
        {
            if(add)
            {
                //	Add to group lists
                while(triggerGroupsToAddRemove.Count > 0)
                {
                    triggers[triggerGroupsToAddRemove.Pop()].AddLast(trigger);
                }
                //	Add to all list
                triggers[(int)(TriggerGroup.All)].AddLast(trigger);
            }
            else
            {
                // This path calls destroy and unlinks the trigger from the group lists computed
                // above. The All list is not changed here.
                trigger.destroy();
                //	remove from group lists
                while(triggerGroupsToAddRemove.Count > 0)
                {
                    triggers[triggerGroupsToAddRemove.Pop()].Remove(trigger);
                }
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Hey, you are tryng to"+(add?" ADD ":" REMOVE ")+"a trigger that doesnt belong to any group!");
        }
    }

    /// <summary>
    /// Unit scan. Triggers flagged for removal are unlinked from this group list. Each active
    /// trigger is tried against units that are live, ready and visible, whose flying state matches
    /// the trigger's air and ground flags, and that pass their own readiness check for that
    /// trigger.
    /// </summary>
    private void tryGameTriggers(IList<Unit> units, LinkedList<GameTrigger> typeTriggers)
    {
        LinkedListNode<GameTrigger> next;
        for(LinkedListNode<GameTrigger> node = typeTriggers.First; node != null; node = next)
        {
            next = node.Next;
            GameTrigger trigger = node.Value;

            if(trigger.isToBeRemoved())
            {
                typeTriggers.Remove(node);
                continue;
            }

            if(trigger.isActive())
            {
                for(int j = 0; j < units.Count; j ++)
                {
                    Unit entity = units[j];

                    // Units that are spawning, dead, not ready for battle or invisible are never
                    // tried.
                    if (entity.isSpawning() || entity.isDead() || !entity.readyForBattle || entity.affectPropsApplier.ap.invisible)
                    {
                        continue;
                    }

                    // For example, a ground-only trigger (groundTargets true, airTargets false)
                    // skips flying units.
                    if ((!entity.unitModel.IsFlying && trigger.Info.groundTargets) || (entity.unitModel.IsFlying && trigger.Info.airTargets))
                    {
                        // Whether the unit takes this trigger now is decided by the unit, given
                        // the trigger ID, the shared flag and name, and targetPerSec.
                        bool ready = entity.isReadyForGameTriggerUpdate(trigger.getID(), trigger.Info.shared,trigger.Info.sharedName ,trigger.Info.targetPerSec);
                        if (ready)
                        {
                            trigger.tryTrigger(entity);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Buildings only need to be alive; there is no air, ground or visibility filter. The call
    /// below binds to the tryTrigger(Building) overload.
    /// </summary>
    private void tryGameTriggers(IList<Building> buildings, LinkedList<GameTrigger> typeTriggers)
    {
        LinkedListNode<GameTrigger> next;
        for(LinkedListNode<GameTrigger> node = typeTriggers.First; node != null; node = next)
        {
            next = node.Next;
            GameTrigger trigger = node.Value;

            if(trigger.isToBeRemoved())
            {
                typeTriggers.Remove(node);
                continue;
            }

            if(trigger.isActive())
            {
                for(int j = 0; j < buildings.Count; j ++)
                {
                    Building entity = buildings[j];

                    if (!entity.isAlive())
                    {
                        continue;
                    }

                    bool ready = entity.isReadyForGameTriggerUpdate(trigger.getID(), trigger.Info.shared,trigger.Info.sharedName ,trigger.Info.targetPerSec);
                    if (ready)
                    {
                        trigger.tryTrigger(entity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Traps follow the same pattern as buildings and are filtered only by isAlive.
    /// </summary>
    private void tryGameTriggers(IList<Trap> traps, LinkedList<GameTrigger> typeTriggers)
    {
        LinkedListNode<GameTrigger> next;
        for(LinkedListNode<GameTrigger> node = typeTriggers.First; node != null; node = next)
        {
            next = node.Next;
            GameTrigger trigger = node.Value;

            if(trigger.isToBeRemoved())
            {
                typeTriggers.Remove(node);
                continue;
            }

            if(trigger.isActive())
            {
                for(int j = 0; j < traps.Count; j ++)
                {
                    Trap entity = traps[j];

                    if (!entity.isAlive())
                    {
                        continue;
                    }

                    bool ready = entity.isReadyForGameTriggerUpdate(trigger.getID(), trigger.Info.shared,trigger.Info.sharedName ,trigger.Info.targetPerSec);
                    if (ready)
                    {
                        trigger.tryTrigger(entity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dead characters are filtered by isAlive before the readiness check, like the other entity
    /// kinds.
    /// </summary>
    private void tryGameTriggers(IList<DeadCharacter> deadCharacters, LinkedList<GameTrigger> typeTriggers)
    {
        LinkedListNode<GameTrigger> next;
        for(LinkedListNode<GameTrigger> node = typeTriggers.First; node != null; node = next)
        {
            next = node.Next;
            GameTrigger trigger = node.Value;

            if(trigger.isToBeRemoved())
            {
                typeTriggers.Remove(node);
                continue;
            }

            if(trigger.isActive())
            {
                for(int j = 0; j < deadCharacters.Count; j ++)
                {
                    DeadCharacter entity = deadCharacters[j];

                    if (!entity.isAlive())
                    {
                        continue;
                    }

                    bool ready = entity.isReadyForGameTriggerUpdate(trigger.getID(), trigger.Info.shared,trigger.Info.sharedName ,trigger.Info.targetPerSec);
                    if (ready)
                    {
                        trigger.tryTrigger(deadCharacters[j]);
                    }
                }
            }
        }
    }

    public void clear()
    {
        LinkedList<GameTrigger> allTriggers = triggers[(int)(TriggerGroup.All)];
        // Destroys the GameObject of every trigger in All, then empties every list, including
        // group lists that may still hold nodes flagged for removal.
        for(LinkedListNode<GameTrigger> node = allTriggers.First; node != null; node = node.Next)
        {
            UnityEngine.Object.Destroy(node.Value.gameObject);
        }
        int triggerGroups = (int)(TriggerGroup.Len);
        for(int i = 0 ; i < triggerGroups; i ++)
        {
            triggers[i].Clear();
        }
    }

    public void render()
    {
        //	should render all triggers
        LinkedList<GameTrigger> allTriggers = triggers[(int)(TriggerGroup.All)];
        // Draws each trigger's region through its own render. Triggers flagged for removal are
        // included until updateTriggers drops them from All.
        for(LinkedListNode<GameTrigger> node = allTriggers.First; node != null; node = node.Next)
        {
            node.Value.render();
        }
    }
}
