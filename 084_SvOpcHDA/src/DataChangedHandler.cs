namespace SvOpcHDA
{
    /// <summary>
    /// Raised when an asynchronous read completes: the transaction ID the caller gave and one row an
    /// item, { values, qualities, timestamps, aggregate, client handle } (Runtime.ConvertItemToObject).
    /// The runtime's OPC HDA client engine binds its DataChangedHandler method to it by reflection.
    /// </summary>
    public delegate void DataChangedHandler(int transactionID, object[] values);
}
