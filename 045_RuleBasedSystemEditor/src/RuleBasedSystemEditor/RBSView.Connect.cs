namespace RuleBasedSystemEditor
{
    public partial class RBSView
    {
        /// <summary>
        /// RBSView.CaptureStates.cs names IComponentConnector; the view is built in code (InitializeComponent,
        /// RBSView.LayoutZoom.cs), so no markup element is connected.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }
    }
}
