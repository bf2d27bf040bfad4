namespace Kernel.Tag
{
    /// <summary>
    /// The name a tag is found by, "Document/.../Tag": the OPC UA client engine (042) tells the items of one tag
    /// apart by it.
    /// </summary>
    public partial interface ITag
    {
        string FullName => TagManager.GetVectorFullName(this);
    }
}
