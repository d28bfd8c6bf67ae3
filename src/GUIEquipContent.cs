/*
 * Base for an equip tab that shows equipped slots in one row and choices split over two rows.
 * Active caches the layout and player, lets the subclass fill or reuse slot objects, then destroys
 * children beyond EquippedCount and ChoicesCount. If a drag is in progress, Inactive stops it on
 * every choice in both rows, clears Parent.DraggingId and unselects every equipped slot.
 */
using UnityEngine;

public abstract class GUIEquipContent : SummaryTabContent
{



    protected GUIEquipLayout equiplayout;
    protected Player p;
    GUIAttackSummaryDialog.SummaryTab tab;


    /// <summary>
    /// Set only at the end of Active, so Inactive skips the drag cleanup when equiplayout was never
    /// fetched.
    /// </summary>
    bool _didActive;
    public override void Active()
    {
        base.Active();
        equiplayout = GetComponent<GUIEquipLayout>();
        p = Singleton<DataPersistent>.Instance.getMainPlayer();

        LoadEquippedItems();
        LoadChoices();
        // Must run after both loads. The loaders only reuse children by index or add missing ones
        // and never remove any, so surplus children from an earlier, larger load are trimmed here.
        RemoveUselessEquiped(EquippedCount);
        RemoveUselessChoices(ChoicesCount);
        _didActive = true;
    }

    public override void Inactive()
    {
        base.Inactive();

        if(!_didActive)
        {
            return;
        }

        // int.MaxValue is the value that means no drag is in progress.
        if (Parent.DraggingId != int.MaxValue)
        {
            // Walks the children from last to first. An exception from any child is ignored and
            // the loop goes on to the next one.
            for (int i = equiplayout.Row1Transform.childCount; i-- > 0; )
            {
                try
                {
                    Transform t = equiplayout.Row1Transform.GetChild(i);

                    DragOutAttackInfoElment d = t.GetComponent<DragOutAttackInfoElment>();
                    d.StopDrag(Parent.DraggingId);
                }catch(System.Exception)
                {
                }
            }

            for (int i = equiplayout.Row2Transform.childCount; i-- > 0; )
            {
                try
                {
                    Transform t = equiplayout.Row2Transform.GetChild(i);

                    DragOutAttackInfoElment d = t.GetComponent<DragOutAttackInfoElment>();
                    d.StopDrag(Parent.DraggingId);
                }
                catch (System.Exception)
                {
                }
            }
            // Cleared only after both rows have been handled, because StopDrag is passed the
            // current id.
            Parent.DraggingId = int.MaxValue;

            for (int i = equiplayout.EquippedTransform.childCount; i-- > 0; )
            {
                Transform t = equiplayout.EquippedTransform.GetChild(i);
                DragInAttackInfoElment d = t.GetComponent<DragInAttackInfoElment>();

                d.Unselect();
            }
        }
    }

    private void RemoveUselessChoices(int count)
    {
        // Row 1 keeps count / 2 children and row 2 keeps the rest, the same split the loaders use.
        // For example, a count of 7 keeps 3 in row 1 and 4 in row 2. Destroy is deferred to the
        // end of the frame, so childCount stays fixed while these loops run.
        int i = count / 2;

        //row1
        for (int u = i; u < equiplayout.Row1Transform.childCount; u++)
        {
            GameObject o = equiplayout.Row1Transform.GetChild(u).gameObject;
            Destroy(o);
        }

        //row2
        if (count % 2 != 0)
        {
            i++;
        }

        for (int u = i; u < equiplayout.Row2Transform.childCount; u++)
        {
            GameObject o = equiplayout.Row2Transform.GetChild(u).gameObject;
            Destroy(o);
        }
    }

    private void RemoveUselessEquiped(int count)
    {
        // Children at index count and above have no equipped entry left to show.
        for (int u = count; u < equiplayout.EquippedTransform.childCount; u++)
        {
            GameObject o = equiplayout.EquippedTransform.GetChild(u).gameObject;
            Destroy(o);
        }
    }

    protected abstract void LoadEquippedItems();

    protected abstract void LoadChoices();

    protected abstract int ChoicesCount
    {
        get;
    }

    protected abstract int EquippedCount
    {
        get;
    }

    public abstract void Equip(ICommonModel model, int position);
}
