namespace Kernel.Helpers
{
    /// <summary>
    /// Kind of values an OPC HDA item reads (HdaURI.ItemType holds the name; Raw when empty).
    /// </summary>
    public enum eTypeValues
    {
        Raw
    }
}
