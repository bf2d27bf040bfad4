namespace Suite.Dialogs
{
    public partial class RemoteToolsDialog
    {
    }
}
