/*
 * Holds compile-time string constants for app package names, a content host, a share page and
 * per-platform service keys. Being const, each value is copied into calling assemblies when they
 * are built, so callers must be rebuilt to see a change.
 */
namespace Core.Utils
{
	public static class EmbededCoreConfig
	{
        /// <summary>
        /// ANDROID_PACKAGE_NAME holds the same string, but editing one does not change the other.
        /// </summary>
        public const string IOS_PACKAGE_NAME = "com.ellavio.tens";
        public const string CLOUDFRONT_URL = "cdn.example";
        public const string ITUNES_APP_ID = "YOUR_ITUNES_APP_ID";
        public const string ANDROID_PACKAGE_NAME = "com.ellavio.tens";
        public const string SUPERSONIC_APP_KEY_ANDROID = "YOUR_SUPERSONIC_APP_KEY_ANDROID";
        public const string SUPERSONIC_APP_KEY_AMAZON = "YOUR_SUPERSONIC_APP_KEY_AMAZON";
        public const string SOOMLA_APP_KEY = "YOUR_SOOMLA_APP_KEY";
        public const string NATIVE_SHARE_LINK = "https://share.example/index.html";
        public const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
        public const string SUPERSONIC_APP_KEY_IOS = "YOUR_SUPERSONIC_APP_KEY_IOS";
    }
}
