/*
 * Runs the spell-house screen: a top row of equip slots sized to the building's spell capacity,
 * and a bottom list of every spell marked for the research lab. An available element starts a drag
 * through startDragging. Slots report hover through setSpellHouseElement and unselectArmyCamp.
 * finishDragging equips the dragged spell into the hovered slot and then re-checks locks in the
 * bottom list. _availableElementBeingDragged and _spHouseElementSelected carry the drag state
 * between these calls and are cleared when the drag ends.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GUISpellHouseDialog : GUIDialogContent
{
    // ----------------------------------------------------------
    // Serialized Fields
    // ----------------------------------------------------------
    [Header("prefab")]

    public GUISpellHouseElement _prefab;

    /// <summary>
    /// Preview objects in the scene rather than list members, reused for every drag: one follows
    /// the pointer, the other sits over the hovered slot.
    /// </summary>
    [Header("draggable fake elements")]
    public GUISpellHouseElement _dragabbleSpellHElement;
    public GUISpellHouseAvailableSpellElement _dragabbleAvailableUnitElement;

    // ----------------------------------------------------------
    // Data Members
    // ----------------------------------------------------------

    private List<GUISpellHouseElement> topListSlots;
    private List<GUISpellHouseAvailableSpellElement> botListSlots;

    /// <summary>
    /// Set for the length of a drag. setSpellHouseElement ignores hovers while it is null, so a
    /// selected slot always comes with a dragged spell.
    /// </summary>
    public GUISpellHouseAvailableSpellElement _availableElementBeingDragged;
    public GUISpellHouseElement _spHouseElementSelected;

    protected override void init()
    {
        base.init();

        // init topList slots
        Transform dataParent = transform.Find("Top/List");
        Transform availableParent = transform.Find("Bot/List");


        topListSlots = new List<GUISpellHouseElement>(dataParent.childCount);
        botListSlots = new List<GUISpellHouseAvailableSpellElement>(availableParent.childCount);

        foreach (Transform child in dataParent)
        {
            topListSlots.Add(child.GetComponent<GUISpellHouseElement>());
        }

        foreach (Transform child in availableParent)
        {
            botListSlots.Add(child.GetComponent<GUISpellHouseAvailableSpellElement>());
        }

        // init botList slots
        SpellModel[] spellsLevel1 = BaseModel<SpellModel>.getAllExcelRowsFirstLevel();
        int j = 0;

        for (int i = 0; i < spellsLevel1.Length; ++i)
        {
            if (spellsLevel1[i].ShowInResearchLab)
            {
                botListSlots[j].init(this, spellsLevel1[i]);
                GUISpellHouseAvailableSpellDragabble drag = availableParent.GetChild(j).GetComponent<GUISpellHouseAvailableSpellDragabble>();
                if (drag != null)
                {
                    drag.init(this);
                }
                j++;
            }
        }

        // Unused slots are destroyed from the end: with 10 children and 6 shown spells, the last 4
        // are removed.
        int remainingAv = botListSlots.Count - j;
        while (remainingAv-- > 0)
        {
            int removeIndex = botListSlots.Count - 1;
            Destroy(botListSlots[removeIndex].gameObject);
            botListSlots.RemoveAt(removeIndex);
        }
    }

    protected override void updateData()
    {
        // The top list goes first, because each bottom element locks itself against the spells
        // currently in the top slots.
        updateTopList();
        updateBottomList();
    }

    public override void hide()
    {
        base.hide();

        finishDragging();
    }


    private void updateTopList()
    {
        SpellHouse sh = (SpellHouse)SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_SPELL_HOUSE);
        // update elements quantity
        Transform listParent = transform.Find("Top/List");

        // The slot count follows the building's NumSpells. With 5 slots and NumSpells 3, the last
        // two are destroyed; with 1 slot and NumSpells 3, two prefab copies are added under
        // Top/List.
        int q = sh.buildingModel.NumSpells;
        int i = topListSlots.Count;
        if (q!=i)
        {
            // remove extra
            while( q < i)
            {
                int index = topListSlots.Count - 1;
                Destroy(topListSlots[index].gameObject);
                topListSlots.RemoveAt(index);
                i--;
            }

            // add missing

            while (q > i)
            {
                GUISpellHouseElement p = Instantiate(_prefab, listParent) ;
                p.transform.localScale = Vector3.one;
                topListSlots.Add(p);
                i++;
            }
        }

        SpellEquipped spellHouseEquip = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
        // update elements data
        for (i=0; i<topListSlots.Count; ++i)
        {
            // Each slot position reads its equipped spell by index. Every slot gets the dialog for
            // hover events, but only an equipped slot is given data, built from the level-1 row of
            // that spell.
            TID tid = spellHouseEquip.getSpellByPos(i);
            topListSlots[i].GetComponent<GUISpellHouseSlot>().init(this);
            if (tid != TID.UNKNOWN)
            {
                topListSlots[i].init(sh, BaseModel<SpellModel>.getByTID(tid, 1));
                topListSlots[i].updateData();
            }
        }
    }

    private void updateBottomList()
    {
        for (int i = 0; i < botListSlots.Count; ++i)
        {
            botListSlots[i].updateData(topListSlots);
        }
    }

    public void clickInInfo(ICommonModel elem)
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, elem);
    }

    /// <summary>
    /// Fills the pointer-following preview with the dragged spell and starts its movement at the
    /// pointer. The source element stays highlighted until the drag ends.
    /// </summary>
    public void startDragging(GUISpellHouseAvailableSpellElement draggingElement)
    {
        _availableElementBeingDragged = draggingElement;
        _dragabbleAvailableUnitElement.init(this, _availableElementBeingDragged.getSpellModel());
        _dragabbleAvailableUnitElement.updateData(topListSlots);
        _dragabbleAvailableUnitElement.GetComponent<GUIBarrackAvailableUnitDrag>().startDragging(Input.mousePosition);
        _availableElementBeingDragged.setVisibleSelectedArea(true);
    }

    /// <summary>
    /// Also runs from hide, so every step is guarded and does nothing when no drag is active.
    /// </summary>
    public void finishDragging()
    {
        if (_dragabbleAvailableUnitElement != null)
        {
            _dragabbleAvailableUnitElement.GetComponent<GUIBarrackAvailableUnitDrag>().finishDragging();
        }

        if (_availableElementBeingDragged != null)
        {
            _availableElementBeingDragged.setVisibleSelectedArea(false);
        }

        // A spell is equipped only when a slot is hovered at release. The slot's index is found by
        // reference in topListSlots.
        if (_spHouseElementSelected != null)
        {
            // get index
            int index = 0;
            for (; index < topListSlots.Count; ++index)
            {
                if (topListSlots[index] == _spHouseElementSelected)
                {
                    break;
                }
            }

            Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
            // Saves the spell into the player's equipped set at that position, then redraws the
            // slot with the new spell while keeping its spell house.
            p.getSpellEquipped().equipSpell(_availableElementBeingDragged.getSpellModel().TID, index, true);
            _spHouseElementSelected.updateData(getSpellHouse(_spHouseElementSelected), _availableElementBeingDragged.getSpellModel());
            Locator.getEffectSys().playEffect("GUIButtonEffect");
        }

        // Every bottom element is refreshed so that the newly equipped spell now shows as locked
        // and cannot be dragged again.
        for (int i = 0; i < botListSlots.Count; ++i)
        {
            botListSlots[i].updateData(topListSlots);
        }

        // Clearing both fields ends the drag, so later hovers are ignored until startDragging runs
        // again.
        _spHouseElementSelected = null;
        _availableElementBeingDragged = null;
    }

    /// <summary>
    /// Called by a slot on pointer enter. It records the slot as the drop target and shows the slot
    /// preview with the dragged spell placed over it.
    /// </summary>
    public void setSpellHouseElement(GUISpellHouseElement spellHouseSelected)
    {
        if (_availableElementBeingDragged == null || _availableElementBeingDragged.getSpellModel() == null)
        {
            return;
        }

        _spHouseElementSelected = spellHouseSelected;

        SpellHouse spellHouse = getSpellHouse(_spHouseElementSelected);
        int armyCampLevel = spellHouse.getCommonModel().getLevel();
        SpellModel spellModelSelected = _availableElementBeingDragged.getSpellModel();

        _dragabbleSpellHElement.gameObject.SetActive(true);
        _dragabbleSpellHElement.updateData(spellHouse, spellModelSelected);
        _dragabbleSpellHElement.setVisibleSelectedArea(true);
        _dragabbleSpellHElement.transform.position = _spHouseElementSelected.transform.position;
    }

    /// <summary>
    /// Called on pointer exit from a slot; it clears the drop target, so a release there equips
    /// nothing.
    /// </summary>
    public void unselectArmyCamp()
    {
        _spHouseElementSelected = null;
        _dragabbleSpellHElement.gameObject.SetActive(false);
    }

    private SpellHouse getSpellHouse(GUISpellHouseElement element)
    {
        if (element.SpellHouse != null)
        {
            return element.SpellHouse;
        }
        return (SpellHouse)SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_SPELL_HOUSE);
    }
}
