namespace Kernel.Helpers
{
    /// <summary>
    /// The action of a document (AbstractDocument.Action): its data access (Read, Write, ReadWrite,
    /// also written READ/WRITE) or how it was opened (Normal, or as a COPY of another).
    /// </summary>
    public enum Actions
    {
        None,
        Normal,
        Read,
        Write,
        ReadWrite,
        COPY,
        READ = Read,
        WRITE = Write,
        // The database document's (001) other states: a pending initialisation, a select, no action.
        Initialize,
        Select,
        NoAction,
        // The engines' states of a document (061 VXLGroup, 042 OPCUAGroup and client engine), numbered
        // apart: the values above follow WRITE = Write, so Initialize shares ReadWrite's number.
        Execution = 20,
        Initializing,
        Delete,
        Pause,
        Stop,
    }
}
