using System;

namespace ModuleTokens
{
    /// <summary>
    /// Resolves a metadata token the code names a type by (ReportView.CollectTagNames) in this assembly's
    /// own module, as 060's MetadataAccess.TokenResolver does for its assembly.
    /// </summary>
    internal static class TokenResolver
    {
        internal static RuntimeTypeHandle GetTypeHandleFromToken(int token)
        {
            return typeof(TokenResolver).Module.ModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }
    }
}
