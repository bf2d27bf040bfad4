/*
 * Hosts a FunctionLibraryView inside a dockable pane and exposes it through IView and ISelectable,
 * forwarding most calls (update, undo, redo, highlight, document access) to that inner view.
 * CreateView must run before the other members, because it creates the view they use. Selection
 * raised inside the view comes back out through this pane's Selected event. Menu commands pass
 * through to the view, and afterwards the editor's focus and caret are put back when this document
 * is the active one.
 */
#region Using Directives

using Editors;
using Kernel.Messages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using DockableContent = AvalonDock.DockableContent;
#endregion

namespace FunctionLibrary.DockableWindows
{
    /// <summary>
    /// Interaction logic for FunctionLibraryDock.xaml
    /// </summary>
    public partial class FunctionLibraryDock : DockableContent, IView, ISelectable
    {
        #region Fields

        /// <summary>
        /// Null until CreateView runs and again after Dispose; only the Document getter checks it
        /// for null.
        /// </summary>
        private FunctionLibraryView view;
        #endregion

        #region Constructors

        public FunctionLibraryDock()
        {
            InitializeComponent();
        }
        #endregion

        #region IView Members

        /// <summary>
        /// Builds the view for the given document, subscribes to its selection events, places it in
        /// gridFuncLib and returns this pane as the IView.
        /// </summary>
        public IView CreateView(FunctionLibraryDocument oDocument)
        {
            view = new FunctionLibraryView(oDocument);
            view.Selected += OnViewSelected;
            view.SelectDocPropertiesEvent += OnSelectDocProperties;
            gridFuncLib.Children.Add(view);

            return this;
        }

        private void OnViewSelected(object sender, MouseButtonEventArgs e)
        {
            Selected?.Invoke(sender, e);
        }

        public FrameworkElement Container
        {
            get { return this; }
        }

        public void UpdateData()
        {
            view.UpdateData();
        }

        public void MenuCommand(string cmd)
        {
            // The caret position is taken before the command runs so it can be put back
            // afterwards, since the command may move focus away from the editor.
            int offset = view.textEditor.CaretOffset;
            switch (cmd)
            {
                case "Save":
                    // Save and SaveAs push the pending editor state with UpdateData before the
                    // view handles the command; every other command is passed straight through.
                    UpdateData();
                    view.MenuCommand(cmd);
                    break;
                case "SaveAs":
                    UpdateData();
                    view.MenuCommand(cmd);
                    break;
                default:
                    view.MenuCommand(cmd);
                    break;
            }

            string currentFileName = WPFHelper.GetActiveView();

            // Focus is restored only when this pane's document name equals the active view's name,
            // so a command on a background pane does not pull focus to it.
            if (view.Document.Name == currentFileName)
            {
                this.SetFunctionLibraryFocusToTextArea(offset);
            }
        }

        /// <summary>
        /// The offset of the cursor will be set to the specified offset
        /// </summary>
        /// <param name="offset">Offset of the cursor to set</param>
        public void SetFunctionLibraryFocusToTextArea(int offset)
        {
            this.view.textEditor.TextArea.Focus();
            // The text may have become shorter during the command; an offset past its end is not
            // applied and the caret stays where it is.
            if (offset <= this.view.textEditor.Text.Length)
            {
                this.view.textEditor.CaretOffset = offset;
            }

            // Also records the text area as the focused element within this pane's focus scope.
            FocusManager.SetFocusedElement(this, this.view.textEditor.TextArea);
        }

        public int UndoCount
        {
            get { return view.UndoCount; }
        }

        public int RedoCount
        {
            get { return view.RedoCount; }
        }

        public IDocument Document
        {
            get { return view == null ? null : view.Document; }
            set { view.Document = value; }
        }

        public void Undo()
        {
            view.Undo();
        }

        public void Redo()
        {
            view.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            view.Highlight(reference);
        }

        public EditorReference LateHighlight
        {
            get { return view.LateHighlight; }
            set { view.LateHighlight = value; }
        }

        public event System.EventHandler Saved
        {
            add { }
            remove { }
        }

        public void OnSelected()
        {
            // With no Selected subscribers, GotFocusEvent is not raised either.
            if (Selected != null)
            {
                // The sender is the document's property container, not this pane, and the event
                // arguments are null.
                Selected(getPropertyForDoc(), null);
                GotFocusEvent?.Invoke(view);
            }
        }

        public void OnSelected(BoolEventArgs e)
        {
            Selected?.Invoke(getPropertyForDoc(), null);
            view.OnSelected(e);
        }

        public event MouseButtonEventHandler Selected;

        public void OnSelected(object obj)
        {
            if (this.Selected != null)
            {
                Selected(obj, null);
            }
        }

        public IPropertyContainer getPropertyForDoc()
        {
            return view.getPropertyForDoc();
        }

        /// <summary>
        /// Static, so one handler list is shared by every instance of this pane.
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;

        /// <summary>
        /// Makes later calls to Dispose(bool) do nothing after the first one.
        /// </summary>
        bool isDisposed_b = false;
        protected override void Dispose(bool disposing)
        {
            if (!isDisposed_b)
            {
                if (disposing)
                {
                    // Detaches from the view and disposes it before the base class cleans up.
                    Dispose();
                }

                base.Dispose(disposing);
                isDisposed_b = true;
            }
        }

        public override void Dispose()
        {
            if (view != null)
            {
                view.Selected -= Selected;
                view.SelectDocPropertiesEvent -= OnSelectDocProperties;
                view.Dispose();
                view = null;
            }

            base.Dispose(true);
        }

        /// <summary>
        /// Relays the view's request to show document properties as a normal selection of this
        /// pane.
        /// </summary>
        private void OnSelectDocProperties()
        {
            OnSelected();
        }

        #endregion
    }
}
