using System;

namespace MetadataAccess
{
    /// <summary>
    /// Resolves the metadata tokens this assembly's code names types by (VxlViewFactory.ViewType) in its own
    /// module, as 032's MetadataTokenResolver does for its assembly.
    /// </summary>
    internal static class TokenResolver
    {
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return typeof(TokenResolver).Module.ModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }
    }
}
