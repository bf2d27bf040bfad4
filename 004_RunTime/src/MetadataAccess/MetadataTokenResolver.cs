using System;

namespace MetadataAccess
{
    /// <summary>
    /// Resolves the metadata tokens the runtime's code names types by (App.cs FailoverApplicationStartup) in its own
    /// module, as 032's MetadataTokenResolver and 060's TokenResolver do for theirs.
    /// </summary>
    internal static class MetadataTokenResolver
    {
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return typeof(MetadataTokenResolver).Module.ModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }
    }
}
