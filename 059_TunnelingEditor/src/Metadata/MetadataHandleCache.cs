using System;

namespace Metadata
{
    /// <summary>
    /// Resolves the metadata tokens this assembly's code names types by (TunnelingViewFactory.ViewType)
    /// in its own module, as 032's MetadataTokenResolver does for its assembly.
    /// </summary>
    internal static class MetadataHandleCache
    {
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return typeof(MetadataHandleCache).Module.ModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }
    }
}
