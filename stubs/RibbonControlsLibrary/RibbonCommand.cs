// Stand-in for the old ribbon library's RibbonCommand: a routed command that carries the label, tooltip and images of
// the ribbon items bound to it, and raises its own Executed/CanExecute events when it is executed or queried.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Windows.Controls.Ribbon
{
    public class RibbonCommand : RoutedUICommand
    {
        public string LabelTitle { get; set; }
        public string LabelDescription { get; set; }
        public string ToolTipTitle { get; set; }
        public string ToolTipDescription { get; set; }
        public ImageSource SmallImageSource { get; set; }
        public ImageSource LargeImageSource { get; set; }
        public ImageSource ToolTipImageSource { get; set; }
        public string ToolTipFooterTitle { get; set; }
        public string ToolTipFooterDescription { get; set; }
        public ImageSource ToolTipFooterImageSource { get; set; }

        public event ExecutedRoutedEventHandler Executed;
        public event CanExecuteRoutedEventHandler CanExecute;

        public RibbonCommand()
        {
            // A window that executes or queries this command raises its events, unless a binding on the way handled it.
            EventManager.RegisterClassHandler(typeof(Window), CommandManager.ExecutedEvent, new ExecutedRoutedEventHandler(OnExecuted));
            EventManager.RegisterClassHandler(typeof(Window), CommandManager.CanExecuteEvent, new CanExecuteRoutedEventHandler(OnCanExecute));
        }

        private void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Handled || e.Command != this || Executed == null)
                return;
            Executed(sender, e);
            e.Handled = true;
        }

        private void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Handled || e.Command != this || CanExecute == null)
                return;
            CanExecute(sender, e);
            e.Handled = true;
        }
    }
}
