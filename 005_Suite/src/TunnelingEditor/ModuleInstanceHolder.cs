/*
 * Holds an optional static module instance, with a null test and a typed accessor; Initialize does
 * nothing.
 */
namespace TunnelingEditor
{
	internal class ModuleInstanceHolder
	{
		private static object instance;
		internal static void Initialize()
		{
		}

		internal static bool HasNoInstance()
		{
			return instance == null;
		}

		internal static ModuleInstanceHolder GetInstance()
		{
			return (ModuleInstanceHolder)instance;
		}
	}
}
