// Stand-in for the OS local notification scheduler: nothing is scheduled with the OS here;
// cancelling all notifications logs.
using Core.Debugging;

public static class LocalPushNotification
{
    public static void CancelAllLocalNotifications()
    {
        Debugger.Log("Cancel all local notifications", Debugger.Severity.MESSAGE, (int)Debugger.Feature.NOTIFIER);
    }
}
