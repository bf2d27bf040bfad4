using System;

namespace ModuleTokens
{
    /// <summary>
    /// Resolves a type's metadata token in this program's own module (DataWatcher.3.cs compares the type of
    /// a row with the type a token names), as 016's MetadataHandles.MetadataResolver does in its module.
    /// </summary>
    internal static class MetadataResolver
    {
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return typeof(MetadataResolver).Module.ModuleHandle.ResolveTypeHandle(token);
        }
    }
}
