/*
 * Exposes the version string as a compile-time constant for other code.
 */
namespace Utils
{
	public static class EmbededVersion
	{
        public const string Version = "1.7.7.4767";
    }
}
