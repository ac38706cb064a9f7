// Stand-in for the Facebook account flow (profile refresh, re-login, account swap popup) over the
// sign-in SDK: sign-in is never available here, so the calls log and no popup is ever shown.
using Core.Debugging;

public static class FacebookAuth
{
    /// <summary>
    /// The account swap popup needs a signed-in account, so it is never present here.
    /// </summary>
    public static bool IsSwapAccountPopupPresent
    {
        get { return false; }
    }

    public static void UpdateFacebookData()
    {
        Debugger.Log("Facebook data update skipped: not signed in", Debugger.Severity.MESSAGE, (int)Debugger.Feature.SOCIAL);
    }

    public static void TryReLogin()
    {
        Debugger.Log("Facebook re-login skipped: sign-in not available", Debugger.Severity.MESSAGE, (int)Debugger.Feature.SOCIAL);
    }
}
