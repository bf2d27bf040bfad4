/*
 * Turns metadata tokens into runtime type and field handles, resolving each token against the
 * first module of the assembly that declares MetadataResolver.
 */
using System;

namespace MetadataHandles
{
	internal class MetadataResolver
	{
		public MetadataResolver()
		{
		}

		internal static bool HasNoInstance()
		{
			return MetadataResolver.instance == null;
		}

		internal static MetadataResolver GetInstance()
		{
			return MetadataResolver.instance as MetadataResolver;
		}

		static MetadataResolver()
		{
			// Runs before any static member is used, so both token lookups always find this handle
			// already set.
			MetadataResolver.AssemblyModuleHandle = typeof(MetadataResolver).Assembly.GetModules()[0].ModuleHandle;
		}

		internal static RuntimeTypeHandle GetRuntimeTypeHandle(int token)
		{
			return MetadataResolver.AssemblyModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		internal static RuntimeFieldHandle GetRuntimeFieldHandle(int token)
		{
			return MetadataResolver.AssemblyModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		internal static ModuleHandle AssemblyModuleHandle;

		private static object instance;
	}
}
