// Stand-in for the help-desk plugin's manager (HelpshiftManager, the component that the settings screens ask for FAQs,
// conversations and the unread-message count). No help-desk service is reachable here: it initializes at once, has no
// conversations (the unread count is always 0) and opening the FAQs or a conversation only writes to the log.
using System;
using UnityEngine;

public class HelpshiftManager : MonoBehaviour
{
    /// <summary>Raised with the number of unread help-desk messages after each check.</summary>
    public event Action<int> OnNumberUnreadMessages;

    /// <summary>Raised once the help desk has been set up.</summary>
    public event Action OnInitHelpshift;

    int unreadMessages;

    void Start()
    {
        if (OnInitHelpshift != null)
            OnInitHelpshift();
    }

    public void checkAmountUnreadMessages()
    {
        if (OnNumberUnreadMessages != null)
            OnNumberUnreadMessages(unreadMessages);
    }

    public void showFAQs()
    {
        Debug.Log("HelpshiftManager: the FAQs cannot be shown, no help-desk service is reachable");
    }

    public void showConversation()
    {
        Debug.Log("HelpshiftManager: no conversation can be opened, no help-desk service is reachable");
    }
}
