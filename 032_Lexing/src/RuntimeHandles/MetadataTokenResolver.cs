/*
 * Resolves metadata tokens to runtime type and field handles against a single module handle, which
 * the static constructor captures before any lookup can run.
 */
using System;
using System.Reflection;

namespace RuntimeHandles
{
	internal class MetadataTokenResolver
	{
		internal static RuntimeTypeHandle GetTypeHandle(int token)
		{
			return MetadataTokenResolver.HostModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		internal static RuntimeFieldHandle GetFieldHandle(int token)
		{
			return MetadataTokenResolver.HostModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		static MetadataTokenResolver()
		{
			// Takes the first module the assembly reports, so every token passed in must come from
			// that module.
			MetadataTokenResolver.HostModuleHandle = typeof(MetadataTokenResolver).Assembly.GetModules()[0].ModuleHandle;
		}

		internal static bool HasNoInstance()
		{
			return MetadataTokenResolver.instance == null;
		}

		internal static MetadataTokenResolver GetInstance()
		{
			// Casting null succeeds, so this returns null whenever HasNoInstance reports true.
			return (MetadataTokenResolver)MetadataTokenResolver.instance;
		}

		internal static ModuleHandle HostModuleHandle;

		private static object instance;
	}
}
