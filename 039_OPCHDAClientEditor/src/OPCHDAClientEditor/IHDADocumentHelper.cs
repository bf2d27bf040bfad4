namespace OPCHDAClientEditor
{
    /// <summary>
    /// What an OPC HDA client document tells of its header: the action it runs and the server it
    /// reads from (OPCHDADocument).
    /// </summary>
    public interface IHDADocumentHelper
    {
        string GetHDADocAction();

        string GetServer();

        string GetRemotePC();
    }
}
