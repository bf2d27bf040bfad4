namespace WPFHelpers.Controls.Videos;

public partial class VideosItem
{
    /// <summary>
    /// Asks the owner of the list for the item's position (ItemIndex).
    /// </summary>
    public delegate int GetItemIndexHandler(VideosItem item);
}
