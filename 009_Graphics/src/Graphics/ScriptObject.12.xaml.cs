/*
 * Part of a script editor control that decides whether its editor should be shown for the current
 * graphics selection, exposes that choice as a bindable property with change notification, and can
 * move focus to a docked pane. Validate_Script_Visibility computes a visibility value, and
 * Visibility_Validate stores it and raises PropertyChanged only when it changes.
 */
using Graphics.Objects;
using ICSharpCode.AvalonEdit;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Graphics
{
    public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, INotifyPropertyChanged, System.IDisposable
    {
        #region Event handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void FocusDockableContents(object sender, RoutedEventArgs e)
        {
            // Requires the control to sit exactly five parent levels below an AvalonDock
            // ManagedContent; a different tree shape makes a cast or a null Parent throw here.
            AvalonDock.DockingManager manager = ((AvalonDock.ManagedContent)((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)this.Parent).Parent).Parent).Parent).Parent).Manager;

            if (manager.DockableContents != null)
            {
                // Every pane titled "Engineering Log" receives Focus in turn, so if several match,
                // the last one focused wins.
                for (int i = 0; i < manager.DockableContents.Count; i++)
                {
                    if (manager.DockableContents[i].Title != "Engineering Log") continue;
                    manager.DockableContents[i].Focus();
                }
            }
        }

        #endregion

        #region Functions

        public Visibility Validate_Script_Visibility()
        {

            // If the target is not a GView, or its document is not a GDocument, the method falls
            // through and returns Visible.
            GView gView = focusChanged.Target as GView;

            if (gView != null)
            {
                GDocument gDocument = gView.Document as GDocument;

                if (gDocument != null)
                {
                    // A multi-selection hides the editor, as does any single selected item of the
                    // listed types or a button whose action type index is not 0.
                    if (gView.SelectedObjects.Count > 1)
                    {
                        return Visibility.Hidden;
                    }

                    foreach (IGraphicObject item in gView.SelectedObjects)
                    {
                        if (item is AbstractGObjectWithoutAction)
                        {
                            return Visibility.Hidden;
                        }

                        if (item is MultiTagViewer)
                        {
                            return Visibility.Hidden;
                        }

                        if (item is GMatrixGrid) return Visibility.Hidden;

                        if (item is GMenu)
                        {
                            return Visibility.Hidden;
                        }

                        GButton button = item as GButton;

                        if (button != null && button.ButtonAction != null)
                        {
                            if (button.ButtonAction.ButtonType.SelectedIndex != 0)
                            {
                                return Visibility.Hidden;
                            }
                        }
                    }

                    // An empty selection hides the editor only for a user-object document;
                    // otherwise it stays visible.
                    if (gView.SelectedObjects.Count == 0)
                    {
                        if (gDocument.IsUserObject) return Visibility.Hidden;
                    }

                    return Visibility.Visible;
                }

            }

            return Visibility.Visible;
        }

        #endregion

        #region Properties

        public Visibility Visibility_Validate
        {
            set 
            {
                // Equal values are ignored, so bindings are notified only on a real change.
                if (editorVisibility != value)
                {
                    this.editorVisibility = value;

                    OnPropertyChanged(nameof(Visibility_Validate));
                }
            }
            get { return editorVisibility; }
        }
        #endregion

        #region INotifyPropertyChanged

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = propertyChangedHandler;

            if (handler == null) return;

            handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public void UpdateLogicalCompiler()
        {
            // Only marks the state as dirty; no compilation happens here.
            isDirty = true;
        }
    }
}
