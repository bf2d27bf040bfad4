namespace WebAppServerApi.Classes
{
    /// <summary>
    /// A viewer tag's value kept per web viewer (WebViewer.InitViewerTagList), written from its callers:
    /// the name, the tag type number sent with each changed item, and the current value.
    /// </summary>
    public class ViewerTagItem
    {
        public ViewerTagItem(string tagName, int type, object value)
        {
            TagName = tagName;
            Type = type;
            Value = value;
        }

        public string TagName { get; set; }
        public int Type { get; set; }
        public object Value { get; set; }
    }
}
