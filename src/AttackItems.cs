/*
 * Holds the attack bar's items, a single selection index and the attacker's current and total
 * mana. Selection, drag and cancel calls are forwarded to items by list index. Any drag still
 * running is cancelled when the app pauses or the battle ends. spawnOne and abilityOne replay
 * recorded commands by finding the first item that matches by TID, level and camp level. The pause
 * subscription made in the constructor is released in dispose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Prot2D.Game;
using Daldevo.CompactVersion;

public class AttackItems
{
    /// <summary>
    /// Index meaning that no item is selected; it is also passed to onDrag to skip updating an
    /// item.
    /// </summary>
    public const int NO_SELECTION = -1;

    protected List<AttackItem> items;
    protected int selected;
    /// <summary>
    /// Mana is held in the anti-cheat obscured type and converted to and from int implicitly.
    /// </summary>
    protected ObscuredInt _curMana;
    protected ObscuredInt _totalMana;

    public AttackItems()
    {
        items = new List<AttackItem>(5);
        SingletonMono<GameApplication>.Instance.OnAppPauseEvent += GameApplication_Instance_OnAppPauseEvent;
        selected = NO_SELECTION;
    }

    public void endBattle()
    {
        AttackItem item = getItemDragging();
        if (item != null)
        {
            item.cancelDrag();
            // -1 equals NO_SELECTION, so this call only clears the global drag pause.
            onDrag(-1, -1, false, default(Vector2));
        }
    }

    private void GameApplication_Instance_OnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
    {
        AttackItem item = getItemDragging();
        if (item != null)
        {
            item.cancelDrag();
            onDrag(-1, -1, false, default(Vector2));
        }
    }

    public void sort()
    {
    }

    class CompareAttackItem : IComparer<AttackItem>
    {
        public int Compare(AttackItem x, AttackItem y)
        {
            return 0;
        }
    }

    private int sortByTIDOrder(AttackItem x, AttackItem y)
    {
        return ((int)x.getTID()).CompareTo((int)y.getTID());
    }

    public void addItem(AttackItem item)
    {
        items.Add(item);
    }

    public void add(List<AttackItem> list)
    {
        // Replaces the list reference, so the caller's list is used directly; selected is left
        // unchanged.
        items = list;
    }

    public int getNumItems()
    {
        return items.Count;
    }

    public List<AttackItem> getItems()
    {
        return items;
    }

    public AttackItem getItem(int sel)
    {
        return items[sel];
    }

    public AttackItem getItemSelected()
    {
        // Requires a selection: with NO_SELECTION the index -1 makes the list indexer throw.
        return items[selected];
    }

    public AttackItem getItemDragging()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].isDragging())
            {
                return items[i];
            }
        }
        return null;
    }

    public int getSelectedIndx()
    {
        return selected;
    }

    public void beginDrag(int atkItemId, int fingerId)
    {
        items[atkItemId].onBeginDrag(fingerId);
        // Dragging clears the selection after the item has already become the global drag item.
        unselect();
    }

    public void onDrag(int atkItemId, int fingerId, bool pause, Vector2 pos)
    {
        if (atkItemId != NO_SELECTION)
            items[atkItemId].onDrag(pos);
        GlobalAttackState.Instance.setDragPause(pause);
    }

    public void endDrag(int atkItemId, Vector2 pos)
    {
        items[atkItemId].onEndDrag(pos);
    }

    public void cancelDrag(int atkItemId)
    {
        items[atkItemId].cancelDrag();
    }

    public void click(int sel)
    {
        // Clicking the selected item again toggles it off; otherwise the old item is unselected
        // before the new one is selected.
        if (sel == selected)
        {
            unselect();
        }
        else
        {
            if (selected != NO_SELECTION)
                items[selected].unselect();
            selected = sel;
            items[selected].select();
        }
    }

    public void unselect()
    {
        if (selected != NO_SELECTION)
            items[selected].unselect();
        selected = NO_SELECTION;
    }

    public void clear()
    {
        items.Clear();
        selected = NO_SELECTION;
    }

    public void setTotalMana(int mana)
    {
        _totalMana = mana;
    }

    public void setCurrentMana(int mana)
    {
        _curMana = mana;
    }

    public void addMana(int mana)
    {
        _curMana += mana;
    }

    public int getCurrentMana()
    {
        return _curMana;
    }

    public int getTotalMana()
    {
        return _totalMana;
    }

    public bool allSpawn()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (!items[i].hasSpawn())
            {
                return false;
            }
        }
        return true;
    }

    public bool spawnOne(TID tid, int level, Point cell, int armyCampLvl)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (!items[i].hasSpawn())
            {
                // Only items not yet spawned can match, and spawning with isReplay true keeps the
                // command from being recorded a second time.
                if (items[i].getTID() == tid && items[i].getLevel() == level && items[i].getBuildingLevel() == armyCampLvl)
                {
                    items[i].spawn(cell, true);
                    return true;
                }
            }
        }
        return false;
    }

    public bool abilityOne(TID tid, int level, Point cell, int armyCampLvl)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Abilities apply only to items that have already spawned, and the matching item must
            // be a UnitItem or the cast throws.
            if (items[i].hasSpawn())
            {
                if (items[i].getTID() == tid && items[i].getLevel() == level && items[i].getBuildingLevel() == armyCampLvl)
                {
                    UnitItem aux = (UnitItem)items[i];
                    aux.ApplyAbility();
                    return true;
                }
            }
        }
        return false;
    }

    public void setAttackItemsInteractuable(bool interactuable)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].setInteractuable(interactuable);
        }
    }

    public void dispose()
    {
        for (int i = 0; i < items.Count; i++)
            items[i].dispose();

        // The pause handler is removed only while the application singleton still exists.
        if (SingletonMono<GameApplication>.Instance != null)
        {
            SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= GameApplication_Instance_OnAppPauseEvent;
        }
    }
}
