/*
 * Builds the spell book, with one item per research-lab spell, and the equip slots, then handles
 * drag-and-drop between them. init must run before updateData, which stores the spell house and
 * the player's SpellEquipped and refreshes both views. startDragging records whether the drag
 * began on an equip slot (its index and TID) or on a book item. GUISpellSlot pointer events call
 * setSelectedSlot while dragging. finishDragging then swaps, unequips or equips depending on the
 * source and target, and always ends the drag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prot2D;
using SimpleJSON;

public class GUISpellSelection : MonoBehaviour
{
    public GUIAttackStationItem _prefab;
    private GUISpellTab _spellDialog;
    private UIList _list;

    private SpellModel[] spells;
    private SpellHouse _spellHouse;
    private SpellEquipped _spellEquiped;
    Dictionary<TID, GUIAttackStationItem> _spellElemnts;
    /// <summary>
    /// Equip slot components in the order found; indexed by slot position when refreshing.
    /// </summary>
    List<GUISpellEquipElemnt> _equipElements;
    bool _dragging;
    GameObject _dragGraphics;
    GUISpellSlot _currSelected;
    GUISpellDrag _spellDrag;
    /// <summary>
    /// Drag state set by startDragging and read by finishDragging: source kind, dragged TID and,
    /// for equip sources, the slot index.
    /// </summary>
    bool _movingOneEquipped;
    TID _TIDMoving;
    int _indexMoving;

    // Use this for initialization
    public void init(GUISpellTab spellDialog)
    {
        _spellDialog = spellDialog;
        _spellElemnts = new Dictionary<TID, GUIAttackStationItem>();
        _list = transform.Find("SpellPages").GetComponent<UIList>();
        _equipElements = new List<GUISpellEquipElemnt>();
        generateSpellsEquipped();
        generateSpells();
        _dragGraphics = transform.Find("Draggable").gameObject;
        _dragGraphics.SetActive(false);
        _spellDrag = transform.Find("DragSpell").GetComponent<GUISpellDrag>();
        _spellDrag.init(this);
        _spellDrag.gameObject.SetActive(false);
    }

    public void generateSpells()
    {
        // The set keeps a spell TID from producing two book items when several first-level rows
        // share it.
        HashSet<TID> setSpells = new HashSet<TID>();
        foreach (SpellModel model in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
        {
            if (model.ShowInResearchLab)
                setSpells.Add(model.TID);
        }

        foreach (TID tid in setSpells)
        {
            // Book items are created from the level-1 model; updateDataSpell later applies
            // research and equip state.
            SpellModel model = BaseModel<SpellModel>.getByTID(tid, 1);
            generateSingleSpell(model);
        }
        _list.Reposition(false);
    }

    void generateSingleSpell(SpellModel model)
    {
        GUIAttackStationItem item = GameObject.Instantiate(_prefab);
        item.transform.SetParent(_list.transform);
        item.transform.localScale = Vector3.one;
        item.init(model, _spellDialog.clickInInfo, null);
        item.setDraggrable(this);
        item.name = "Spell " + model.getName();
        _spellElemnts.Add(model.TID, item);
    }

    void generateSpellsEquipped()
    {
        GUISpellEquipElemnt equipElement;
        for (int i=0;i < 4; ++i)
        {
            // Looks up children named with suffix 01 to 04; missing ones are skipped.
            Transform t = transform.Find("SpellForBattle/Spells/SpellForBattle0" + (i + 1));
            if (t != null)
            {
                equipElement = t.GetComponent<GUISpellEquipElemnt>();
                _equipElements.Add(equipElement);
                equipElement.init(this, i);
            }
        }
    }

    public void updateData(SpellHouse _spellBuilding)
    {
        _spellHouse = _spellBuilding;
        _spellEquiped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
        updateAllSpells();
        updateSpellsEquipped();
    }

    void updateAllSpells()
    {
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();

        foreach (KeyValuePair<TID, GUIAttackStationItem> item in _spellElemnts)
        {
            item.Value.updateDataSpell(researchInfo, 
                _spellDialog.getGUIAttackStationDialog().getEntity() as Building, 
                _spellEquiped.isEquipped(item.Key));
        }
    }


    void updateSpellsEquipped()
    {
        // Indexes _equipElements by position, so it needs at least as many slot components as
        // equipped entries or it throws.
        List<TID> modelIds = _spellEquiped.getSpells();
        for (int i=0; i < modelIds.Count; ++i)
        {
            SpellModel model;
            if (modelIds[i] != TID.NONE)
            {
                int level = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(modelIds[i]);
               // A research level of 0 still loads the level-1 model for display.
               model = BaseModel<SpellModel>.getByTID(modelIds[i], Mathf.Max(1, level));
            } else
            {
                // An empty position (TID.NONE) clears the slot.
                model = null;
            }

            _equipElements[i].updateData(_spellHouse, model);
        }    
    }

    void updateSpell(TID tid)
    {
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
        _spellElemnts[tid].updateDataSpell(researchInfo, _spellDialog.getGUIAttackStationDialog().getEntity() as Building,
           _spellEquiped.isEquipped(tid));
    }

    void updateEquippedSpell(int pos, SpellModel model)
    {
        _equipElements[pos].updateData(_spellHouse, model);
    }

    public bool isDragging()
    {
        return _dragging;
    }

    public void startDragging(GameObject gameObject)
    {
        GUISpellEquipElemnt spellEquip = gameObject.GetComponent<GUISpellEquipElemnt>();
        if (spellEquip != null)
        {
            _movingOneEquipped = true;
            _indexMoving = spellEquip.getIndex();
            // Equip-slot drags take the TID from the equipped list at that slot's index; book
            // drags take it from the item's model.
            _TIDMoving = _spellEquiped.getSpells()[_indexMoving];
        } else
        {
            _movingOneEquipped = false;
            _TIDMoving = gameObject.GetComponent<GUIAttackStationItem>().getModel().getTID(); 
        }
        _dragging = true;
        _dragGraphics.SetActive(true);
        int level = (int)(Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_TIDMoving));
        SpellModel model = BaseModel<SpellModel>.getByTID(_TIDMoving, level);
        _spellDrag.updateData(model);
        _spellDrag.startDragging(gameObject.transform.position);

        Locator.getEffectSys().playEffect("GUIButtonEffect");
    }

    public void setSelectedSlot(GUISpellSlot guiSpellSlot)
    {
        // Acts only when the target changes, first removing the highlight from a previously
        // selected equip slot.
        if (guiSpellSlot != _currSelected)
        {
            if (_currSelected != null && _currSelected.getSlot() == GUISpellSlot.SlotType.SLOT)
            {
                _equipElements[_currSelected.getIndex()].setSelection(false);
            }
            if (guiSpellSlot != null)
            {
                if (guiSpellSlot.getSlot() == GUISpellSlot.SlotType.SLOT)
                {
                    // Slots at or beyond the building's NumSpells are rejected. With NumSpells 2,
                    // slots 0 and 1 accept and 2 and 3 clear the selection.
                    bool allowed = guiSpellSlot.getIndex() < _spellHouse.buildingModel.NumSpells;
                    if (!allowed)
                    {
                        _currSelected = null;
                        return;
                    }
                }
                _currSelected = guiSpellSlot;
                if (_currSelected.getSlot() == GUISpellSlot.SlotType.SLOT)
                {
                    _equipElements[_currSelected.getIndex()].setSelection(true);
                }
            } else
            {
                _currSelected = null;
            }
        }
    }

    public void finishDragging()
    {
        // With no selected target the drag just ends and nothing changes.
        if (_currSelected != null)
        {
            ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
            Locator.getEffectSys().playEffect("GUIButtonEffect");

            if (_movingOneEquipped)
            {
                if (_currSelected.getSlot() == GUISpellSlot.SlotType.SLOT)
                {
                    int slotIndex = _currSelected.getIndex();
                    TID replacedTID = _spellEquiped.getSpells()[slotIndex];
                    // Equip to equip swaps the two positions, then redraws both slots. Dropping on
                    // the source slot swaps it with itself and redraws it unchanged.
                    _spellEquiped.swapSpellPos(slotIndex, _indexMoving);
                    int level = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_TIDMoving);
                    SpellModel model = BaseModel<SpellModel>.getByTID(_TIDMoving, level);
                    _equipElements[slotIndex].updateData(_spellHouse, model);
                    _equipElements[slotIndex].setSelection(false);

                    level = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(replacedTID);
                    model = BaseModel<SpellModel>.getByTID(replacedTID, level);
                    _equipElements[_indexMoving].updateData(_spellHouse,model);
                    _equipElements[_indexMoving].setSelection(false);
                } else if (_currSelected.getSlot() == GUISpellSlot.SlotType.SPELL_BOOK)
                {
                    // Equip to book empties the slot and refreshes that spell's book item so it
                    // shows as not equipped.
                    _spellEquiped.unEquipSpell(_indexMoving);
                    // Update data model
                    _equipElements[_indexMoving].updateData(_spellHouse, null);
                    // Update models list
                    _spellElemnts[_TIDMoving].updateDataSpell(researchInfo, _spellDialog.getGUIAttackStationDialog().getEntity() as Building,
                        _spellEquiped.isEquipped(_TIDMoving));

                }
            } else
            {
                if (_currSelected.getSlot() == GUISpellSlot.SlotType.SLOT)
                {
                    int slotIndex = _currSelected.getIndex();
                    // Book to equip keeps the spell that was in the target slot so its book item
                    // can be refreshed after it is displaced.
                    TID replacedTID = _spellEquiped.getSpellByPos( slotIndex);
                    _spellEquiped.equipSpell(_TIDMoving, slotIndex,true);
                    // Update data model
                    int level = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_TIDMoving);
                    SpellModel model = BaseModel<SpellModel>.getByTID(_TIDMoving, level);
                    _equipElements[slotIndex].updateData(_spellHouse,model);
                    _equipElements[slotIndex].setSelection(false);
                    // Update models list
                    _spellElemnts[_TIDMoving].updateDataSpell(researchInfo, _spellDialog.getGUIAttackStationDialog().getEntity() as Building,
                        _spellEquiped.isEquipped(_TIDMoving));
                    // An empty target slot has no book item to refresh.
                    if (replacedTID != TID.NONE)
                    {
                        _spellElemnts[replacedTID].updateDataSpell(researchInfo, _spellDialog.getGUIAttackStationDialog().getEntity() as Building,
                        _spellEquiped.isEquipped(replacedTID));
                    }
                }
            }
        }
        // The drag ends whatever the outcome, hiding both drag visuals.
        _dragging = false;
        _dragGraphics.SetActive(false);
        _spellDrag.finishDragging();
    }

    public void clickInInfo(ICommonModel model)
    {
        _spellDialog.clickInInfo(model);
    }
}
