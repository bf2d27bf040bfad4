namespace DorvaRex
{
    /// <summary>
    /// Stages of the driver's connection, in the order Connect climbs them and Disconnect steps
    /// back down; a new connection starts at NotInit.
    /// </summary>
    public enum ConnectionState
    {
        NotInit,
        DevOpened,
        InitAdapter,
        Connected
    }
}
