/*
 * Subscribes the view's controls, the smart editor and its context menu to their handlers; the
 * first context menu item reuses the double-click handler, and the other menu items share one
 * click handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Editors;

namespace RecipeEditor
{
    public partial class RecipeView : ScrollViewer, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region Private Methods
        /// <summary> Hooks the event handlers of the view's controls. </summary>
        private void HookControlEvents()
        {
            // Handlers are added, not replaced, so each further call to this method attaches every
            // handler again.
            ptbPath.ValorChangedEvent += AddRemoveNewTag;
            cBoxSaveMode.SelectionChanged += cBoxSaveMode_SelectionChanged;
            btRefresh.Click += rv_SmartConfigUpdate;

            // AddHandler catches scroll changes that bubble up from inside the rich text box.
            rtbSmartEditor.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(rtbSmartEditor_ScrollChanged));
            rtbSmartEditor.LostFocus += rtbSmartEditor_SelectionChanged;
            rtbSmartEditor.PreviewKeyDown += SmartEditor_KeyDown;
            rtbSmartEditor.MouseDoubleClick += rtbSmartEditor_MouseDoubleClick;

            cmRichTextBox.Opened += UpdateAnchors;
            // OfType skips separators and any other non-MenuItem entries, so index 0 is the first
            // MenuItem rather than the first menu entry.
            var menuItems = cmRichTextBox.Items.OfType<MenuItem>().ToList();
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (i == 0)
                    menuItems[i].Click += rtbSmartEditor_MouseDoubleClick;
                else
                    menuItems[i].Click += SmartEditor_MouseMenuItemClick;
            }
        }
        #endregion
    }
}
