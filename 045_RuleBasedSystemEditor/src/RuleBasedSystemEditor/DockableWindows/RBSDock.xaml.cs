/*
 * Hosts one RBSView inside a dockable panel and forwards editing, undo, highlight and property
 * requests to it. The view is attached by SetContent, which stores it and adds it to the gridRbs
 * panel; until then most members return null or do nothing. Ctrl+A and Ctrl+V are tied to static
 * routed commands whose handlers pass a command name string to the view, and key presses are
 * previewed and forwarded before child controls see them. Dispose detaches the key handler, clears
 * the static commands and disposes the view.
 */
namespace RuleBasedSystemEditor.DockableWindows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using AvalonDock;

    using Editors;
    using Kernel;
    using Kernel.Messages;


    /// <summary>
    /// Interaction logic for RBSDock.xaml
    /// </summary>
    public partial class RBSDock :
        DockableContent,
        IView,
        ISelectable
    {
        /// <summary>
        /// Set only by SetContent and cleared by Dispose; most members copy it to a local and
        /// return null or do nothing when it is null.
        /// </summary>
        private RBSView spreadsheetView;

        /// <summary>
        /// Shared by every instance; the constructor creates a new command when Dispose has set one
        /// to null.
        /// </summary>
        public static RoutedCommand SelectAll = new RoutedCommand();
        public static RoutedCommand Paste = new RoutedCommand();

        public RBSDock()
        {
            this.InitializeComponent();

            // Preview key events tunnel down from this dock before the hosted view's controls
            // handle them, so ExecuteKeyDown sees each key press first.
            this.PreviewKeyDown += this.RBSDock_PreviewKeyDown;
            {
                if (RBSDock.SelectAll == null)
                {
                    RBSDock.SelectAll = new RoutedCommand();
                }

                if (RBSDock.Paste == null)
                {
                    RBSDock.Paste = new RoutedCommand();
                }

                // These gestures let Ctrl+A and Ctrl+V raise the commands that the bindings below
                // route to this instance's handlers.
                RBSDock.SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
                RBSDock.Paste.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));

                this.CommandBindings.Add(new CommandBinding(
                            RBSDock.SelectAll,
                            this.SelectAllHandler,
                            this.SelectAllCanExecuteHandler));

                this.CommandBindings.Add(new CommandBinding(
                            RBSDock.Paste,
                            this.PasteHandler,
                            this.PasteCanExecuteHandler));
            }
        }

        private void SelectAllCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Select all is always offered; the handler itself returns early when no view is
            // attached.
            e.CanExecute = true;
        }

        private void SelectAllHandler(object sender, ExecutedRoutedEventArgs e)
        {
            RBSView targetView = this.spreadsheetView;

            if (targetView == null)
            {
                return;
            }

            // The view receives the command as a name string rather than a routed command.
            targetView.ExecuteCommand("SelectAll");
        }

        private void PasteCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only while the clipboard holds data in the XAML format, so the
            // command is disabled when the clipboard has only other formats such as plain text.
            e.CanExecute = Clipboard.ContainsData(DataFormats.Xaml);
        }

        private void PasteHandler(object sender, ExecutedRoutedEventArgs e)
        {
            RBSView targetView = this.spreadsheetView;

            if (targetView == null)
            {
                return;
            }

            targetView.ExecuteCommand("Paste");
        }

        private void RBSDock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RBSView scheduletargetView = this.spreadsheetView;

            if (scheduletargetView != null)
            {
                scheduletargetView.ExecuteKeyDown(e);
            }
        }

        public FrameworkElement Container
        {
            get
            {
                RBSView scheduleView = this.spreadsheetView;

                if (scheduleView == null)
                {
                    return null;
                }

                return scheduleView.Container;
            }
        }

        public IDocument Document
        {
            get
            {
                RBSView scheduleView = this.spreadsheetView;

                if (scheduleView == null)
                {
                    return null;
                }

                return scheduleView.Document;
            }

            set
            {
                this.spreadsheetView.Document = value;
            }
        }

        public int UndoCount => this.spreadsheetView.UndoCount;

        public int RedoCount => this.spreadsheetView.RedoCount;

        public EditorReference LateHighlight
        {
            get
            {
                RBSView scheduleView = this.spreadsheetView;

                if (scheduleView == null)
                {
                    return null;
                }

                return scheduleView.LateHighlight;
            }

            set
            {
                this.spreadsheetView.LateHighlight = value;
            }
        }

        public event EventHandler Saved;

        public event MouseButtonEventHandler Selected;

        public IPropertyContainer getPropertyForDoc()
        {
            RBSView scheduleView = this.spreadsheetView;

            if (scheduleView == null)
            {
                return null;
            }

            return scheduleView.getPropertyForDoc();
        }

        public void Highlight(EditorReference reference)
        {
            RBSView scheduleView = this.spreadsheetView;

            if (scheduleView == null)
            {
                return;
            }

            scheduleView.Highlight(reference);
        }

        public void MenuCommand(string cmd)
        {
            RBSView scheduleView = this.spreadsheetView;

            if (scheduleView == null)
            {
                return;
            }

            scheduleView.MenuCommand(cmd);
        }

        public void OnSelected()
        {
            if (this.Selected != null)
            {
                // Listeners get the view's property container as the sender, or null when no view
                // is attached, and no mouse event arguments.
                this.Selected(this.getPropertyForDoc(), null);
            }
        }

        public void OnSelected(BoolEventArgs e)
        {
        }

        public void Redo()
        {
            RBSView scheduleView = this.spreadsheetView;

            if (scheduleView == null)
            {
                return;
            }

            scheduleView.Redo();
        }

        public void Undo()
        {
            RBSView scheduleView = this.spreadsheetView;

            if (scheduleView == null)
            {
                return;
            }

            scheduleView.Undo();
        }

        public void UpdateData()
        {
            // Moves keyboard focus onto the hosted view; this is the method's only effect.
            Keyboard.Focus(this.spreadsheetView);
        }

        public void SetContent(RBSView view)
        {
            this.spreadsheetView = view;

            // The view becomes a child of the gridRbs panel from the XAML, and the field keeps
            // this view as the target for every forwarded call.
            this.gridRbs.Children.Add(this.spreadsheetView);
        }

        private bool disposed;

        /// <summary>
        /// The disposed flag makes later calls skip the base calls; when disposing is true, both
        /// the parameterless and the boolean base Dispose run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    base.Dispose();
                }

                base.Dispose(disposing);
            }

            this.disposed = true;
        }

        public override void Dispose()
        {
            // Cleanup runs only while a view is attached; the field is then set to null, so a
            // second call skips this block.
            if (this.spreadsheetView != null)
            {
                this.PreviewKeyDown -= this.RBSDock_PreviewKeyDown;

                // Clearing the static commands affects every instance; the next constructor
                // creates fresh ones.
                SelectAll = null;
                Paste = null;

                this.spreadsheetView.Dispose();
                this.spreadsheetView = null;
            }

            // The base cleanup runs with disposing true whether or not a view was attached.
            base.Dispose(true);
        }
    }
}
