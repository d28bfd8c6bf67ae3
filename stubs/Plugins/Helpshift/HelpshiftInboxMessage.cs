// Stand-in for the help-desk plugin's inbox message (Helpshift.HelpshiftInboxMessage), the type that the project's
// IHelpshiftInboxDelegate.InboxMessageAdded receives. No help-desk service runs here, so no message is ever made;
// nothing in the game reads a member of it.
namespace Helpshift
{
    public class HelpshiftInboxMessage
    {
    }
}
