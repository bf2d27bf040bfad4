// Stands in for AvalonDock 1.x (AvalonDock35): the base of every content a DockingManager shows in
// its panes (DockableContent, DocumentContent). A ContentControl that holds its content and knows
// its pane and its manager.
using System;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public abstract class ManagedContent : ContentControl, IDisposable
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ManagedContent), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(ManagedContent), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EditorIconProperty =
            DependencyProperty.Register("EditorIcon", typeof(Uri), typeof(ManagedContent), new FrameworkPropertyMetadata(null));

        static ManagedContent()
        {
            FocusableProperty.OverrideMetadata(typeof(ManagedContent), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Text of the tab that shows this content.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Tooltip of the tab that shows this content.
        /// </summary>
        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }

        /// <summary>
        /// Icon of the editor of the shown document, drawn in the tab.
        /// </summary>
        public Uri EditorIcon
        {
            get { return (Uri)GetValue(EditorIconProperty); }
            set { SetValue(EditorIconProperty, value); }
        }

        /// <summary>
        /// The manager this content was last shown in; null before the first show.
        /// </summary>
        public DockingManager Manager { get; internal set; }

        /// <summary>
        /// The pane that shows this content now; null while hidden, auto-hidden or closed.
        /// </summary>
        public Pane ContainerPane { get; internal set; }

        public bool IsActiveContent { get; internal set; }

        public bool IsActiveDocument { get; internal set; }

        /// <summary>
        /// Makes this content the active content of its manager and brings it to the front of its
        /// pane.
        /// </summary>
        public virtual void Activate()
        {
            if (ContainerPane != null)
                ContainerPane.Select(this);
            else if (Manager != null && this is DockableContent dockable && dockable.State == DockableContentState.AutoHide)
                Manager.ShowFlyout(dockable);
            if (Manager != null)
                Manager.ActiveContent = this;
            Window window = Window.GetWindow(this);
            if (window is FloatingWindow && !window.IsActive)
                window.Activate();
            Focus();
        }

        /// <summary>
        /// Takes this content out of its manager. The close notification runs first; a handler that
        /// throws stops the close.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Takes the content out of its pane and out of its manager's lists.
        /// </summary>
        internal void Detach()
        {
            if (ContainerPane != null)
                ContainerPane.Detach(this);
            if (Manager != null)
                Manager.Forget(this);
        }

        public virtual void Dispose()
        {
            Release();
        }

        /// <summary>
        /// Releases what the base holds. It does not call back into the overridable Dispose
        /// members, so a subclass may call either base member from its own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Release();
        }

        private void Release()
        {
            Detach();
            Manager = null;
        }
    }
}
