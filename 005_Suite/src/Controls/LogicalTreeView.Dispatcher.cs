using System.Windows.Threading;

namespace Suite.Controls
{
    public partial class LogicalTreeView
    {
        /// <summary>The dispatcher of the view's thread, which rebuilds its nodes (LogicalTreeView.InitDocProject.cs); declared in no piece.</summary>
        private Dispatcher _mainDispatcher
        {
            get { return Dispatcher; }
        }
    }
}
