/*
 * Handles events for a script editor control. Enter in the tab area toggles a flag and refreshes
 * the selected tab's icon on every other press. PropertyChanged subscriptions are kept in a
 * lock-free delegate field. Two selection handlers pass the chosen item's component, or the
 * enclosing GView when the item has none, to focusChanged subscribers and then display it.
 * canChangeSelectedLogics is cleared only while those callbacks or a focus move run, and set back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using WPFHelpers;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// Логика взаимодействия для ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Any key other than Enter is ignored. isInitialized flips on each Enter, so the icon
        /// refreshes only when it goes from false to true: the first Enter refreshes, the second
        /// only clears the flag, and the third refreshes again.
        /// </summary>
        private void HandleTabKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            if (isInitialized)
            {
                isInitialized = false;
                return;
            }

            isInitialized = true;
            RefreshTabIcon(tabControl1.SelectedItem as TabItem);
        }

        /// <summary>
        /// Subscribing and unsubscribing go through compare-and-swap loops, so no lock is taken
        /// when several threads change the handler list.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                // The exchange succeeds only if the field still holds the delegate that was read.
                // If another thread swapped in a new list first, current differs from previous,
                // and the loop rebuilds the combined delegate from that newer list.
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                // Works like add, but removes value. Removing a handler that is not subscribed
                // leaves the list as it was.
                do
                {
                    previous = current;
                    PropertyChangedEventHandler reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, reduced, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// Allocates and raises the event only when at least one handler is subscribed.
        /// </summary>
        private void OnPropertyChanged2(string propertyName)
        {
            if (propertyChangedHandler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                propertyChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Only acts while allowEditing is set and the change added an item. The first added item
        /// must be a GraphicItem, or the cast throws.
        /// </summary>
        private void SyncComponentSelection(object sender, SelectionChangedEventArgs e)
        {
            if (allowEditing && e.AddedItems.Count > 0)
            {
                IGraphicObject component = ((GraphicItem)e.AddedItems[0]).Component;

                // With a component, focusChanged is raised and the object displayed only when
                // there are subscribers. With no subscribers, nothing is shown.
                if (((GraphicItem)e.AddedItems[0]).Component != null)
                {
                    if (focusChanged != null)
                    {
                        canChangeSelectedLogics = false;
                        focusChanged(component, new EventArgs());
                        canChangeSelectedLogics = true;

                        if (component != null)
                        {
                            DisplayGraphicObject(component, true);
                            // Objects that derive from AbstractGObjectWithAction also move
                            // keyboard focus to the object text box. The CanChangeSelectedLogics
                            // property, rather than the field, is set around that focus call.
                            if (component is AbstractGObjectWithAction)
                            {
                                CanChangeSelectedLogics = false;
                                textBoxtabItemOBJ_MouseRightUp.Focus();
                                CanChangeSelectedLogics = true;
                            }
                        }
                    }
                }
                else
                {
                    // An item with no component stands for the view itself, so the nearest GView
                    // ancestor is used. focusChanged is raised even when no ancestor is found, but
                    // the view is displayed only when one exists.
                    GView GLogic = WPFHelper.GetVisualParent<GView>(this);

                    canChangeSelectedLogics = false;
                    focusChanged?.Invoke(GLogic, new EventArgs());
                    canChangeSelectedLogics = true;

                    if (GLogic != null)
                    {
                        DisplayViewObject(GLogic);
                        InitializeGViewFocusedTextArea();
                    }
                }
            }

            // Marking the event handled, even when nothing was done, stops it from reaching parent
            // controls.
            e.Handled = true;
        }

        /// <summary>
        /// Follows the same steps as SyncComponentSelection for a second selector. Keep the two in
        /// step when changing either one.
        /// </summary>
        private void SyncViewSelection(object sender, SelectionChangedEventArgs e)
        {
            if (allowEditing && e.AddedItems.Count > 0)
            {
                IGraphicObject viewComponent = ((GraphicItem)e.AddedItems[0]).Component;

                if (((GraphicItem)e.AddedItems[0]).Component != null)
                {
                    if (focusChanged != null)
                    {
                        canChangeSelectedLogics = false;
                        focusChanged(viewComponent, new EventArgs());
                        canChangeSelectedLogics = true;

                        if (viewComponent != null)
                        {
                            DisplayGraphicObject(viewComponent, true);
                            if (viewComponent is AbstractGObjectWithAction)
                            {
                                CanChangeSelectedLogics = false;
                                textBoxtabItemOBJ_MouseRightUp.Focus();
                                CanChangeSelectedLogics = true;
                            }
                        }
                    }
                }
                else
                {
                    GView view = WPFHelper.GetVisualParent<GView>(this);

                    canChangeSelectedLogics = false;
                    focusChanged?.Invoke(view, new EventArgs());
                    canChangeSelectedLogics = true;

                    if (view != null)
                    {
                        DisplayViewObject(view);
                        InitializeGViewFocusedTextArea();
                    }
                }
            }

            e.Handled = true;
        }
    }
}
