/*
 * Hosts a TunView inside a dockable pane and presents it through IView, passing most members
 * straight to that view. CreateView must run first: it builds the view for a document, adds it to
 * gridTunneling and hooks the view's Loaded and document-properties events, which come back out as
 * this dock's own Loaded and Selected events. Save commands save the document, pass the command on
 * and then raise Saved. Dispose unhooks those handlers and releases the view.
 */
namespace TunnelingEditor.DockableWindows {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using Editors;
    using AvalonDock;
    using Kernel.Messages;

    public partial class TunnelingDock: DockableContent, IView, ISelectable {
        /// <summary>
        /// The hosted view is null until CreateView runs and again after Dispose; Document checks
        /// for that, but the other members that use it do not.
        /// </summary>
        TunnelingEditor.TunView t;
        bool disposed;


        public TunnelingDock() {
            InitializeComponent();
        }
        public IView CreateView(TunDocument oDocument) {
            // Define caller and add reference
            t = new TunnelingEditor.TunView(oDocument);
            // The view's routed Loaded event is sent through the private handler below to this
            // dock's own Loaded event.
            t.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);

            // Set Events 
            this.t.SelectDocPropertiesEvent += new TunnelingEditor.TunView.SelectDocPropertiesHandler(this.m_oTunView_SelectDocPropertiesEvent);

            // Add reference to Grid's Children
            this.gridTunneling.Children.Add(t);
            return this;
        }
        void OnLoaded(object sender, RoutedEventArgs e) {
            // The cast to EventArgs picks the public overload rather than this one, and this dock
            // is passed as the sender.
            OnLoaded(this, (EventArgs)e);
        }
        void t_Selected(object obj, MouseButtonEventArgs e) {
            if (Selected != null)
                Selected(obj, e);
        }
        public FrameworkElement Container {
            get { return t.Container; }
        }
        public void UpdateData() {
            Keyboard.Focus(t);
        }
        public void MenuCommand(string cmd) {
            // Save and SaveAll both save only this dock's Document; the view gets the command
            // after the save, and Saved fires last.
            if (cmd == "Save" || cmd == "SaveAll") {
                Document.Save();
                t.MenuCommand(cmd);
                if (Saved != null)
                    Saved(this, new EventArgs());
            }
            else if (cmd == "SaveAs") {
                Document.SaveAs();
                t.MenuCommand(cmd);
                if (Saved != null)
                    Saved(this, new EventArgs());
            }
            else if (cmd == "Undo") {
                // Undo and Redo reach the view twice: first as a menu command, then through its
                // Undo or Redo method.
                t.MenuCommand(cmd);
                t.Undo();
            }
            else if (cmd == "Redo") {
                t.MenuCommand(cmd);
                t.Redo();
            }
            else {
                t.MenuCommand(cmd);
            }
        }
        public int UndoCount {
            get { return t.UndoCount; }
        }
        public int RedoCount {
            get { return t.RedoCount; }
        }
        public IDocument Document {
            get {
                if (t != null)
                    return t.Document;
                return null;
            }
            set { t.Document = value; }
        }
        /// <summary>
        /// Hides the base Selected event, so only code that holds this dock's own type can
        /// subscribe to it.
        /// </summary>
        public new event MouseButtonEventHandler Selected;
        public void updateFromTo(string p, string newName) {
            t.updateFromTo(p, newName);
        }
        public void Undo() {
            t.Undo();
        }
        public void Redo() {
            t.Redo();
        }
        public void Highlight(EditorReference reference) {
            FocusManager.SetFocusedElement(this, t);
            t.Highlight(reference);
        }
        public new event EventHandler Loaded;
        public void OnLoaded(object sender, EventArgs e) {
            if (Loaded != null)
                Loaded(sender, e);
        }
        public EditorReference LateHighlight {
            get { return t.LateHighlight; }
            set { t.LateHighlight = value; }
        }
        public event EventHandler Saved;
        public void OnSelected() {
            if (Selected != null)
                Selected(getPropertyForDoc(), null);
        }
        /// <summary>
        /// The argument is not used.
        /// </summary>
        public void OnSelected(BoolEventArgs e) {
            OnSelected();
        }
        public IPropertyContainer getPropertyForDoc() {
            return t.getPropertyForDoc();
        }
        public void m_oTunView_SelectDocPropertiesEvent() {
            OnSelected();
        }
        protected override void Dispose(bool disposing) {
            // The disposed flag stops this override from running its cleanup twice; when disposing
            // is true, the public Dispose releases the view.
            if (!disposed) {
                if (disposing)
                    Dispose();
                base.Dispose(disposing);
                disposed = true;
            }
        }
        public override void Dispose() {
            if (t != null) {
                // Removing a new delegate with the same target and method detaches the original
                // handler, because delegates are removed by equality.
                t.Loaded -= new System.Windows.RoutedEventHandler(this.OnLoaded);
                t.SelectDocPropertiesEvent -= new TunnelingEditor.TunView.SelectDocPropertiesHandler(this.m_oTunView_SelectDocPropertiesEvent);
                t.Dispose();
                t = null;
            }
            base.Dispose(true);
        }
    }
}
