using Kernel.Messages;

namespace Kernel.Tag
{
    /// <summary>
    /// An object that can tell which editor (and which item in it) holds it.
    /// </summary>
    public interface IReferencedObject
    {
        EditorReference GetEditorReference();
    }
}
