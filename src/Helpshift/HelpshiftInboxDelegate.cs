/*
 * Declares the action types an inbox message can carry and the callbacks Helpshift uses to report
 * inbox changes and inbox push-notification clicks. Only InboxMessageAdded passes the full
 * message; the other callbacks identify a message by its identifier string.
 */
namespace Helpshift
{
    /* Represents the InboxMessageActionType values. */
    public enum HelpshiftInboxMessageActionType
    {
        /// <summary>
        /// Values are explicit, so they stay stable as numbers. UNKNOWN = 0 is what an unassigned
        /// field of this enum holds.
        /// </summary>
        UNKNOWN = 0,
        OPEN_DEEP_LINK = 1,
        SHOW_FAQS = 2,
        SHOW_FAQ_SECTION = 3,
        SHOW_CONVERSATION = 4,
        SHOW_SINGLE_FAQ = 5,
        SHOW_ALERT_TO_RATE_APP = 6
    }

    /* Interface for inbox delegate callbacks. */
    public interface IHelpshiftInboxDelegate
    {
        /* Callback for when an inbox message is added */
        void InboxMessageAdded(HelpshiftInboxMessage message);

        /* Callback for when an inbox message icon image is downloaded */
        void IconImageDownloaded(string messageIdentifier);

        /* Callback for when an inbox message cover image is downloaded */
        void CoverImageDownloaded(string messageIdentifier);

        /* Callback for when an inbox messages is deleted */
        void InboxMessageDeleted(string messageIdentifier);

        /* Callback for when an inbox message is marked as seen */
        void InboxMessageMarkedAsSeen(string messageIdentifier);

        /* Callback for when an inbox message is marked as read */
        void InboxMessageMarkedAsRead(string messageIdentifier);
    }

    /* Interface for inbox push notification delegate callbacks. */
    public interface IHelpshiftInboxPushNotificationDelegate
    {
        /* Callback for when an inbox push notification is clicked. */
        void OnInboxMessagePushNotificationClicked(string messageIdentifier);
    }
}
