// Stand-in for the framework's Facebook helper over the sign-in SDK: sign-in is never available
// here (the SDK is not started), so it is neither initialised nor logged in.
namespace Core.Facebook
{
    public static class FacebookHelper
    {
        public static bool IsInitialized()
        {
            return global::Facebook.Unity.FB.IsInitialized;
        }

        public static bool IsLoggedIn()
        {
            // Nobody can sign in without the SDK.
            return false;
        }
    }
}
