/*
 * Swaps the globally located effects system for an editing wrapper around it while the level
 * editor is in edit mode. The original is kept so finishEdit can restore it, and the saved flag
 * makes finishEdit do nothing without a matching startEdit.
 */
using EvtaDor.Effects;

public class LevelEditorEffectsSwap
{
    private IEffectSys effSys;
    private bool saved;

    public LevelEditorEffectsSwap(LevelEditorManager levelMan)
    {

    }

    public void startEdit()
    {
        if (LevelEditorManager.isInEditMode())
        {
            IEffectSys sys = Locator.getEffectSys();
            effSys = sys;
            BaseEdittingEffectSys editingSys = new BaseEdittingEffectSys(sys);
            Locator.provideEffectsM(editingSys);
            saved = true;
        }
    }

    public void finishEdit()
    {
        if (saved)
        {
            Locator.provideEffectsM(effSys);
            effSys = null;
            saved = false;
        }
    }

    public void dispose()
    {
        // Unlike finishEdit, clears the saved state without giving the original effects system
        // back to Locator.
        this.effSys = null;
        this.saved = false;
    }
}
