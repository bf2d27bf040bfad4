using System;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using System.ComponentModel;
using Graphics.Objects;
using Graphics.Base;
using AvalonDock;
using Graphics.Documents;
using Graphics.Widgets;
using Microsoft.Win32;
using Logging;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void FocusEngineeringLog(object sender, RoutedEventArgs e)
        {
            // Walks five levels up the visual parents to the hosting AvalonDock ManagedContent;
            // the cast throws if the panel is placed at any other depth or in another host.
            var content = (ManagedContent)((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)Parent).Parent).Parent).Parent).Parent;

            if (content.Manager.DockableContents == null) return;

            for (var m = 0; m < content.Manager.DockableContents.Count; m++)
            {
                // Matches panes by their exact title, so renaming the "Engineering Log" pane stops
                // this from focusing it. Every pane with that title is focused, so the last one
                // found keeps focus.
                if (content.Manager.DockableContents[m].Title == "Engineering Log") content.Manager.DockableContents[m].Focus();
            }
        }

#if false // repeat of ScriptObject.12.xaml.cs
        public Visibility Validate_Script_Visibility()
        {
            var view = selectGraphicObjectHandler.Target as GView;

            // With no view or no document, the script editor stays visible by default.
            if (view == null)
            {
                return Visibility.Visible;
            }

            var document = view.Document as GDocument;

            if (document == null)
            {
                return Visibility.Visible;
            }

            var selected = view.SelectedObjects;

            // A multi-selection never shows the script editor.
            if (selected.Count > 1)
            {
                return Visibility.Hidden;
            }

            foreach (var n in selected)
            {
                if (n is AbstractGObjectWithoutAction || n is MultiTagViewer || n is GMatrixGrid || n is GMenu)
                {
                    return Visibility.Hidden;
                }

                if (n is GButton btn)
                {
                    if (btn.ButtonAction != null)
                    {
                        // A button keeps the script editor only when it has no action or its
                        // action type is the first entry.
                        if (btn.ButtonAction.ButtonType.SelectedIndex != 0)
                        {
                            return Visibility.Hidden;
                        }
                    }
                }
            }

            // With nothing selected, the script belongs to the document itself, and user-object
            // documents have none.
            if (selected.Count == 0)
            {
                if (document.IsUserObject)
                {
                    return Visibility.Hidden;
                }
            }

            return Visibility.Visible;
        }

        public Visibility Visibility_Validate
        {
            get => visibilityState;
            set
            {
                // Raises the change only when the value actually differs, so bindings are not
                // refreshed needlessly.
                if (visibilityState == value) return;
                visibilityState = value;
                RaisePropertyChanged(nameof(Visibility_Validate));
            }
        }
#endif

        #region Inotify Event Handlers
#if false // repeat of ScriptObject.12.xaml.cs
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler first so a subscriber removed between the check and the call
            // cannot cause a null invocation.
            var handler = propertyChangedHandler;

            if (handler == null) return;
            
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
#endif

        #endregion Inotify Event Handlers

#if false // repeat of ScriptObject.12.xaml.cs
        public void UpdateLogicalCompiler()
        {
            isSelectionSynced = true;
        }
#endif

    }
}
