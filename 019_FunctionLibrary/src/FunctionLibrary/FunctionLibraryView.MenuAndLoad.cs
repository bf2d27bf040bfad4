/*
 * Backs a WPF grid view that edits a function library document in an AvalonEdit text editor. It
 * copies editor text into the current document and offers a right-click menu for copy, cut and
 * paste. It lists function signatures in a combo box and moves the caret to the chosen function.
 * Dispose detaches the event handlers and releases the document. It also removes the view from
 * FunctionLibraryManager's registry, which is keyed by hash code. A timer tick hides the
 * validation result display.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Editors;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using System.ComponentModel;
using FunctionLibrary;
using Kernel.Exceptions;

namespace FunctionLibrary
{
    /// <summary>
    /// Interaktionslogik für FunctionLibraryView.xaml
    /// </summary>
    public partial class FunctionLibraryView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Pushes the editor text into currentDocument.SourceCode, comparing the two strings first
        /// so an unchanged text is never reassigned.
        /// </summary>
        private void SyncDocumentSource(object sender, RoutedEventArgs e)
        {
            // update Document data only if there was an actual change
            if (currentDocument.SourceCode.CompareTo(textEditor.Text) != 0)
            {
                currentDocument.SourceCode = textEditor.Text;
            }
        }

        /// <summary>
        /// Builds a fresh menu on every call, because CreateMenuItem only appends; reusing the old
        /// menu would pile up duplicate copy, cut and paste entries.
        /// </summary>
        private void BuildContextMenu(object sender, MouseButtonEventArgs e)
        {
            TextViewPosition? line;
            if (e != null)
            {
                line = textEditor.GetPositionFromPoint(e.GetPosition(textEditor));
                if (line.HasValue)
                {
                    // Moving the caret to the clicked point makes paste insert where the user
                    // right-clicked.
                    this.textEditor.TextArea.Caret.Position = line.Value;
                    ContextMenu = new ContextMenu();
                }
                else
                {
                    // When no position is found, the menu is replaced as well, so the items below
                    // always form a single copy, cut and paste set.
                    ContextMenu = new ContextMenu();
                }
            }
            else
            {
                ContextMenu = new ContextMenu();
            }

            this.CreateMenuItem(StringTable.GView_ContextMenuItem_Copy);
            this.CreateMenuItem(StringTable.GView_ContextMenuItem_Cut);
            this.CreateMenuItem(StringTable.GView_ContextMenuItem_Paste);
        }

        /// <summary>
        /// Adds a MenuItem with the given string as label to the context menu.
        /// </summary>
        /// <param name="label">The label of the MenuItem.</param>
        /// <returns>The MenuItem in the ContextMenu at the target.</returns>
        private MenuItem CreateMenuItem(string label)
        {
            MenuItem newContextMenuItem = null;
            newContextMenuItem = new MenuItem();
            // Spaces are stripped because a WPF element Name cannot contain them, so a label like
            // "Copy Text" becomes "CopyText".
            newContextMenuItem.Name = label.Replace(" ", "");
            newContextMenuItem.Header = label;
            newContextMenuItem.Click += this.OnContextMenuItemClick;

            // Guard for calls made when no menu has been built yet.
            if (ContextMenu == null)
            {
                ContextMenu = new ContextMenu();
            }

            ContextMenu.Items.Add(newContextMenuItem);
            return newContextMenuItem;
        }

        /// <summary>
        /// EventHandler when an item in the context menu was clicked.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The routed event args.</param>
        private void OnContextMenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem senderAsMenuItem = sender as MenuItem;
            if (senderAsMenuItem == null)
            {
                return;
            }

            // Clicks are dispatched by comparing the item header with the localized labels used
            // when building the menu, so the header must stay exactly that string.
            if (senderAsMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Copy) == 0)
            {
                this.textEditor.Copy();
            }
            else if (senderAsMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Paste) == 0)
            {
                this.textEditor.Paste();
                // Paste and cut change the text, so the document is flagged dirty; copy leaves it
                // untouched.
                currentDocument.IsDirty = true;
            }
            else if (senderAsMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Cut) == 0)
            {
                this.textEditor.Cut();
                currentDocument.IsDirty = true;
            }
        }
        
        private void LoadFunctionLibrary(FunctionLibraryDocument functionLibraryDocument)
        {
            try
            {
                functionLibraryDocument.LoadFunctionLibraryElements();
                // The previous selection index is kept so it can be restored after the list is
                // rebuilt.
                int x = m_oFunctionCombo.SelectedIndex;
                // The handler is detached while items are cleared and re-added, so the resulting
                // selection changes do not jump the caret.
                m_oFunctionCombo.SelectionChanged -= new SelectionChangedEventHandler(OnFunctionSelectionChanged);
                m_oFunctionCombo.Items.Clear();
                foreach (FunctionLibraryElement element in functionLibraryDocument.FunctionLibraryElements)
                {
                    m_oFunctionCombo.Items.Add(prepareSignature(element.Signature));
                }
                // Restoring the index and reattaching the handler happen in this order, so the
                // restore itself does not move the caret.
                m_oFunctionCombo.SelectedIndex = x;
                m_oFunctionCombo.SelectionChanged += new SelectionChangedEventHandler(OnFunctionSelectionChanged);
            }
            catch (UserFunctionParseException)
            {
            }
        }

        /// <summary>
        /// Strips modifiers for display; for example, "public static int Add(int a)" becomes "int
        /// Add(int a)", and with removeReturnType it becomes " Add(int a)" with a leading space.
        /// </summary>
        protected static string prepareSignature(string signature, bool removeReturnType=false)
        {
            if (string.IsNullOrEmpty(signature))
            {
                return "";
            }
            string result = signature;
            result = result.Replace("public ", "");
            result = result.Replace("extern ", "");
            result = result.Replace("static ", "");
            if (removeReturnType)
            {
                // Cuts everything before the first space, which after the modifier removal is the
                // return type.
                result = result.Remove(0, result.IndexOf(' ')); // remove return type
            }
            return result;
        }

        private void OnFunctionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A set flag consumes exactly one selection change and then resets, so that change
            // leaves the caret where it is.
            if(skipCaretSync)
            {
                skipCaretSync = false;
                return;
            }

            if (m_oFunctionCombo.SelectedValue != null)
            {
                textEditor.Focus();
                string function = (String)m_oFunctionCombo.SelectedValue;
                // The name is the part before "(", and the caret goes to its first occurrence
                // anywhere in the editor text.
                int position = textEditor.Text.IndexOf(function.Split('(')[0]);
                if (position >= 0)
                {
                    textEditor.CaretOffset = position;
                    textEditor.TextArea.Caret.BringCaretToView();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// isDisposed makes repeated calls harmless, and managed cleanup runs only when disposing
        /// is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {

                if (disposing)
                {
                    // Removal with new delegate instances works because delegates compare equal by
                    // target and method.
                    textEditor.TextArea.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnKeyUpHandler);
                    textEditor.TextArea.PreviewMouseUp -= new MouseButtonEventHandler(this.OnMouseUpHandler);
                    textEditor.TextArea.TextEntered -= new TextCompositionEventHandler(this.textEditor_TextEntered);
                    textEditor.TextArea.TextEntering -= new TextCompositionEventHandler(this.textEditor_TextEntering);
                    this.PreviewMouseDown -= new MouseButtonEventHandler(this.Grid_RightClick);
                    m_oFunctionCombo.SelectionChanged -= new SelectionChangedEventHandler(this.OnFunctionSelectionChanged);

                    if (currentDocument != null)
                    {
                        // The handler is unregistered before the document is disposed and cleared,
                        // so the document no longer calls back into this view.
                        currentDocument.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnUpdateEditorHandler));
                        currentDocument.Dispose();
                        currentDocument = null;
                    }
                    foldingManager = null;
                    foldingStrategy = null;
                    textEditor = null;

                    // The view is registered under its hash code, and removing it lets the manager
                    // stop tracking a disposed view.
                    if (FunctionLibraryManager.m_oViews.ContainsKey(this.GetHashCode()))
                    {
                        FunctionLibraryManager.m_oViews.Remove(this.GetHashCode());
                    }
                }
                isDisposed = true;
            }
        }

        /// <summary>
        /// Stopping the sender makes the timer fire once per start, then the validation icon and
        /// message are hidden and cleared.
        /// </summary>
        public void timer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();

            ScriptValidationResult.Visibility = Visibility.Hidden;
            txtValidationResult.Visibility = Visibility.Hidden;
            txtValidationResult.Text = "";
        }
    }
}
