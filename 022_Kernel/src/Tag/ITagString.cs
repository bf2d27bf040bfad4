namespace Kernel.Tag
{
    /// <summary>
    /// A tag whose value is a string.
    /// </summary>
    public interface ITagString : ITag
    {
    }
}
