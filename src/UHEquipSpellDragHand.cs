using Cocos2D;
using UnityEngine;

/// <summary>
/// A helper state that animates a hand dragging a spell icon to the first battle spell slot in the
/// attack station dialog. The hand starts while the dialog has no running actions and stops when
/// the dialog starts animating.
/// </summary>
public class UHEquipSpellDragHand : UserHelperState
{
    GUIHandSpell _hand;
    Transform _spellsDialog;
    public UHEquipSpellDragHand(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        _spellsDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackStationDialog).getDialog().transform;
        _hand = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.HandSpell).GetComponent<GUIHandSpell>();
    }

    public void setHand()
    {
        string spellToFind = "Spell " + getSpellNameUnlock();
        GameObject go = GameObject.Find(spellToFind);
        if (go == null) return;
        RectTransform rt = go.GetComponent<RectTransform>();
        Vector3 pos = rt.position;
        // Starts 10% of the icon's scaled size right of and below its position. For example, x 100
        // with width 200 at scale 1 gives 120.
        float x = pos.x + rt.sizeDelta.x * rt.lossyScale.x * 0.1f;
        float y = pos.y - rt.sizeDelta.y * rt.lossyScale.y * 0.1f;
        float z = pos.z;
        pos = new Vector3(x, y, z);

        rt = GameObject.Find("SpellForBattle01").GetComponent<RectTransform>();
        Vector3 pos2 = rt.position;
        // Ends at the slot's top-left corner. For example, x 500 with width 100 at scale 1 gives
        // 450.
        x = pos2.x - rt.sizeDelta.x * rt.lossyScale.x / 2;
        y = pos2.y + rt.sizeDelta.y * rt.lossyScale.y / 2;
        z = pos2.z;
        pos2 = new Vector3(x, y, z);

        _hand.setFirstPos(pos);
        _hand.setLastPos(pos2);
        
        _hand.startAnimation();
    }

    public string getSpellNameUnlock()
    {
        // Returns the level-1 name of the first spell TID found in the research dictionary's
        // enumeration, or empty if there is none.
        foreach (var pair in Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getAllResearch())
        {
            if (TIDExtensions.isSpellTid(pair.Key))
            {
                return BaseModel<SpellModel>.getByTID(pair.Key, 1).getName();
            }
        }
        return string.Empty;
    }

    public override void update(float time)
    {
        base.update(time);
        if (!_hand.isAnimating())
        {
            // setHand runs again on every frame while the hand is idle, so a missing icon is
            // simply retried later.
            if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog) <= 0)
            {
               setHand();
            }
        }
        else
        {
            if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog) > 0)
            {
                _hand.finishAnimation();
            }
        }
    }

    public override void finish()
    {
        _hand.finishAnimation();
    }

}
