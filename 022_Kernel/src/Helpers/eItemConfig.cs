namespace Kernel.Helpers
{
    /// <summary>
    /// The part of a communication address that changed (HdaURI.ChangedTypeName gives the name).
    /// </summary>
    public enum eItemConfig
    {
        Server,
        Group,
        Item
    }
}
