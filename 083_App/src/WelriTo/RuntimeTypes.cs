namespace WelriTo
{
    /// <summary>
    /// Raised for each item of a group's data change: the item's client handle (the second number
    /// AddItems gives), its value, OPC quality (192 good), time stamp (a UTC file time) and error.
    /// The runtime's OPC DA client engine binds its DataChangedHandler method to it by reflection.
    /// </summary>
    public delegate void DataChangedHandler(int handleClient, object value, short quality, long timeStamp, int error);

    /// <summary>
    /// Raised when a write ends: the item's client handle, the error (0 when written) and its text.
    /// </summary>
    public delegate void FinishWriteHandler(int handleClient, int error, string message);

    /// <summary>
    /// One element of a browse, as the studio's OPC DA browser reads it by property name.
    /// </summary>
    public class SvBrowseItem
    {
        public string Name { get; set; }

        public string ItemID { get; set; }

        public bool HasChildren { get; set; }

        public bool IsItem { get; set; }
    }
}
