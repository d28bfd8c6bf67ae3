/// <summary>
/// Holds at most one spell affecting a unit and decides which spell wins when another arrives.
/// addSpell ignores a spell with the same id and replaces the current one with a same-type spell on
/// the same target. Otherwise it keeps whichever spell's centre cell is nearer the unit, with ties
/// going to the current spell. A missing or dead current spell is always replaced. The other
/// members expose and toggle the active and paused flags and query the held spell.
/// </summary>
public class UnitSpellSystem {
    protected Spell curSpell;
    protected bool active;
    protected Unit owner;
    bool moveToAreaSpellTriggered = false;
    bool spellPaused = false;
    public UnitSpellSystem(Unit owner) {
        this.owner = owner;
        active = false;
    }

    public bool isSpellPressent() {
        // A spell counts as present only while it is alive; a dead one left in curSpell counts as
        // absent.
        return curSpell != null && curSpell.isAlive();
    }

    public void clearSpell() {
        curSpell = null;
    }

    public void addSpell(Spell otherSpell) {
        if(curSpell != null && curSpell.isAlive()) {
            if(curSpell.getID() == otherSpell.getID()) {
                //do nothing
                return;
            } else if(curSpell.spellModel.TID == otherSpell.spellModel.TID && curSpell.getTarget().getID() == otherSpell.getTarget().getID()) {
                // Same spell type aimed at the same target: the newer spell object replaces the
                // current one.
                curSpell = otherSpell;
                return;
            } else {
                // Compares squared cell distances from the unit to each spell's centre; e.g. 9
                // against 16 keeps the current spell, which is 3 cells away against 4.
                int distSqur = owner.cell.distSq(curSpell.getBlockingCenterCell());
                int distSqur2 = owner.cell.distSq(otherSpell.getBlockingCenterCell());
                if(distSqur <= distSqur2) {
                    return; //we keep the current one
                }
            }
        }
        curSpell = otherSpell;
        // Every spell accepted here also marks the system active.
        active = true;
    }

    public void pauseSpellEffect() {
        spellPaused = true;
    }

    public void resumeSpellEffect() {
        spellPaused = false;
        if(moveToAreaSpellTriggered) {
            moveToAreaSpellTriggered = false;
        }
    }

    public bool isSpellEffectPaused() {
        return spellPaused;
    }

    public bool isActive() {
        return active;
    }

    public void setActive(bool active) {
        this.active = active;
    }

    public bool hasValidTarget() {
        // Needs curSpell to be set, or the call throws; isSpellPressent can be checked first.
        return curSpell.getTarget() != null && !curSpell.getTarget().isDisabled();
    }

    bool validSpell(Spell spell) {
        return spell != null && spell.isValidSpellForEntity(owner);
    }

    public bool isAffectedBySpell(TID TID) {
        // Matches on spell type only, whether or not the spell is still alive.
        return curSpell != null && curSpell.spellModel.TID == TID;
    }

    public Spell getCurSpell() {
        return curSpell;
    }
}
