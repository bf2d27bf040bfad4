namespace RuleBasedSystemEditor
{
    public partial class RBSView
    {
        /// <summary>
        /// RBSView.4.cs names IComponentConnector; the view is built in code (InitializeComponent,
        /// RBSView.4.xaml.cs), so no markup element is connected.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }
    }
}
