namespace Kernel.Helpers
{
    /// <summary>
    /// How an OPC HDA item is read (HdaURI.Sync holds the name; HdaURI.SyncIndex gives 0 for
    /// Synchronous, 1 otherwise).
    /// </summary>
    public enum eSync
    {
        Synchronous,
        Asynchronous,
        SYNCHRONOUS = Synchronous
    }
}
