namespace OPCHDAClientEditor
{
    public partial class OPCHDAView
    {
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
        }
    }
}
