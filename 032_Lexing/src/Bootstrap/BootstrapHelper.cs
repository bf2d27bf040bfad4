/*
 * Declares a helper whose Initialize method has an empty body, so calling it changes nothing.
 */
namespace Bootstrap
{
	internal class BootstrapHelper
	{
		internal static void Initialize()
		{
		}

		private static bool initialized;
	}
}
