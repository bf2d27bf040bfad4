using System;

namespace TagsEditor.Metadata
{
    /// <summary>
    /// The type handle of a metadata token of this module (AlarmsObject names the tag types whose
    /// properties it offers by their tokens), as 016's MetadataHandles.MetadataResolver resolves
    /// tokens in its module.
    /// </summary>
    internal static class MetadataResolver
    {
        internal static RuntimeTypeHandle GetRuntimeTypeHandle(int token)
        {
            return typeof(MetadataResolver).Module.ModuleHandle.ResolveTypeHandle(token);
        }
    }
}
