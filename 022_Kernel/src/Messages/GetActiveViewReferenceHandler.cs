namespace Kernel.Messages
{
    /// <summary>Returns the editor reference of the view active in the studio.</summary>
    public delegate EditorReference GetActiveViewReferenceHandler();
}
