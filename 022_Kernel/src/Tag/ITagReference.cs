namespace Kernel.Tag
{
    /// <summary>
    /// A tag held by its name and looked up again when the saved tag set changes.
    /// </summary>
    public interface ITagReference
    {
        string TagName { get; set; }

        ITag Tag { get; }

        bool NeedsSubscription { get; set; }

        bool NeedsReload { get; }
    }
}
