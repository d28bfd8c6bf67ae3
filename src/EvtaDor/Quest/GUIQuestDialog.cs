/*
 * Quest dialog page that adds nothing beyond the base dialog's init and data update.
 */
namespace EvtaDor.Quest
{
    public class GUIQuestDialog : GUIDialogContent
    {
        protected override void init()
        {
            base.init();
        }

        protected override void updateData()
        {
            base.updateData();
        }
    }
}
