namespace Kernel.Tag
{
    /// <summary>
    /// Called when a tag property changes: the property, its index in the tag and the new value.
    /// </summary>
    public delegate bool PropertyChangingHandler(ITagProperty sender, int index, object newValue);

    /// <summary>
    /// Asked before a tag property changes; false refuses the change.
    /// </summary>
    public delegate bool CanChangingHandler();
}
