/*
 * Static hub for notification events, where subscribers attach to the static events and senders
 * call the matching method. Each method checks for at least one subscriber, logs a message under
 * the notifier feature, then raises its event with the given arguments. With no subscribers
 * nothing is logged or raised. Handlers stay attached until they unsubscribe, because the events
 * are static.
 */
using Core.Debugging;

namespace Core.Notifications
{
    public class NotificationEvents
    {

        #region Delegates

        /// <summary>
        /// Passes a location together with the number of unseen messages for it.
        /// </summary>
        public delegate void UnseenMessagesDelegate(string location, int num);
        public delegate void GotNotificationsDelegate();
        public delegate void RefreshingNotificationsDelegate();
        /// <summary>
        /// Takes item before location, the same order as the Notification(string, string)
        /// constructor.
        /// </summary>
        public delegate void AddLocalNotificationDelegate(string item, string location);
        public delegate void ClearNotificationsLocationDelegate(string location);
        #endregion

        #region Defined Events

        public static event UnseenMessagesDelegate SendUnseenMessages;
        public static event GotNotificationsDelegate GotNotifications;
        public static event RefreshingNotificationsDelegate RefreshingNotifications;
        public static event AddLocalNotificationDelegate AddLocalNotification;

        #region IGM Broadcasts

        public static void SendUnseenMessagesEvent(string location, int num)
        {
            // Raising an event with no handlers would throw, so the check comes first.
            if (SendUnseenMessages != null)
            {
                Debugger.Log("Event Unseen Messages Sent " + location + ", " + num, Debugger.Severity.MESSAGE, (int)Debugger.Feature.NOTIFIER);
                SendUnseenMessages(location, num);
            }
        }

        #endregion

        #region Push Notification Broadcasts

        /// <summary>
        /// Carries no data and only signals that notifications were received.
        /// </summary>
        public static void SendGotNotificationsEvent()
        {
            if (GotNotifications != null)
            {
                Debugger.Log("Got notifications", Debugger.Severity.MESSAGE, (int)Debugger.Feature.NOTIFIER);
                GotNotifications();
            }
        }

        public static void RefreshingNotificationsEvent()
        {
            if (RefreshingNotifications != null)
            {
                Debugger.Log("Refreshing notifications", Debugger.Severity.MESSAGE, (int)Debugger.Feature.NOTIFIER);
                RefreshingNotifications();
            }
        }

        /// <summary>
        /// Arguments are forwarded unchanged in item, location order.
        /// </summary>
        public static void SendAddLocalNotificationEvent(string item, string location)
        {
            if (AddLocalNotification != null)
            {
                Debugger.Log("AddLocalNotification", Debugger.Severity.MESSAGE, (int)Debugger.Feature.NOTIFIER);
                AddLocalNotification(item, location);
            }
        }

        /// <summary>
        /// Declared apart from the other events but raised the same way by the method below.
        /// </summary>
        public static event ClearNotificationsLocationDelegate ClearNotificationsLocation;

        public static void SendClearNotificationsLocationDelegateEvent(string location)
        {
            if (ClearNotificationsLocation != null)
            {
                Debugger.Log("SendClearNotificationsLocationDelegateEvent", Debugger.Severity.MESSAGE, (int)Debugger.Feature.NOTIFIER);
                ClearNotificationsLocation(location);
            }
        }
        #endregion
        #endregion
    }
}
