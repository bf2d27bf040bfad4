namespace Kernel.Logic
{
    /// <summary>
    /// What the item expression of a list item refers to: a tag or a screen tag.
    /// </summary>
    public enum EnumLogicalExprItemReferenceType
    {
        Tag,
        ScreenTag
    }
}
