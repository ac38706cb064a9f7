// Stand-in for the Facebook sign-in SDK: the SDK is never initialised on this machine, so sign-in
// is never available; the calls only log what the SDK would have been asked to do.
using Core.Debugging;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>
        /// No SDK is started here, so it is never initialised.
        /// </summary>
        public static bool IsInitialized
        {
            get { return false; }
        }

        public static void ActivateApp()
        {
            Debugger.Log("FB ActivateApp (SDK not initialised: nothing sent)", Debugger.Severity.MESSAGE, (int)Debugger.Feature.SOCIAL);
        }

        public static void LogOut()
        {
            Debugger.Log("FB LogOut (no account signed in)", Debugger.Severity.MESSAGE, (int)Debugger.Feature.SOCIAL);
        }
    }
}
