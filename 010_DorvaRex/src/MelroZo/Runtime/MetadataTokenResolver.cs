/*
 * Resolves metadata tokens to runtime type and field handles within this assembly's first module,
 * and keeps one shared object slot that callers can test and read.
 */
using System;

namespace MelroZo.Runtime
{
	internal class MetadataTokenResolver
	{
		static MetadataTokenResolver()
		{
			// Runs once before any static member is used, so both resolvers always see this
			// handle.
			Module = typeof(MetadataTokenResolver).Assembly.GetModules()[0].ModuleHandle;
		}

		internal static RuntimeTypeHandle ResolveTypeHandle(int token)
		{
			return MetadataTokenResolver.Module.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		internal static RuntimeFieldHandle ResolveFieldHandle(int token)
		{
			return MetadataTokenResolver.Module.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		internal static bool IsInstanceNull()
		{
			return MetadataTokenResolver.Instance == null;
		}

		internal static MetadataTokenResolver GetInstance()
		{
			// A null slot returns null, while any object of another type makes the cast throw
			// InvalidCastException.
			return (MetadataTokenResolver)MetadataTokenResolver.Instance;
		}

		internal static ModuleHandle Module;

		internal static object Instance;
	}
}
