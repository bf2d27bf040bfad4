/*
 * Holds an empty helper class and a trigger that runs Startup.Initialize.
 */
namespace NoOpHelpers
{
	internal class FlagHolder
	{
		public FlagHolder()
		{
		}

		internal static void DoNothing()
		{
		}

		private static bool flag;
	}
}

internal sealed class StartupTrigger
{
	/// <summary>
	/// Runs once, on first use of StartupTrigger.
	/// </summary>
	static StartupTrigger()
	{
		Startup.Initialize();
	}
}
