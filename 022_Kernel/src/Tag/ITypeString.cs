using System;

namespace Kernel.Tag
{
    /// <summary>
    /// An element of the tag tree that has a name and a parent folder: tags, vectors, tag folders
    /// (TagManager) and script tag wrappers.
    /// </summary>
    public interface ITypeString : IDisposable
    {
        string StringType { get; }

        string AtomicName { get; }

        TagManager GetParent();

        void SetName(TagManager parent, string name);
    }
}
