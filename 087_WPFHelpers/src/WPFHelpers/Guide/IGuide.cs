namespace WPFHelpers.Guide
{
    /// <summary>
    /// Something the help guide can open a page for: getIndex gives the page (a name, ".htm"
    /// added when it has no extension).
    /// </summary>
    public interface IGuide
    {
        string getIndex();
    }
}
