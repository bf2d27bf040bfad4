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
            ptbPath.ValorChangedEvent += nhb5vJay0eg;
            cBoxSaveMode.SelectionChanged += kcB5vQ19Pet;
            btRefresh.Click += pmj5B4RSsbM;

            // RichTextBox has no ScrollChanged event of its own, so the routed event bubbling up
            // from its inner ScrollViewer is caught here.
            rtbSmartEditor.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ECu5vax7TLP));
            rtbSmartEditor.LostFocus += hkw5vtFfZqB;
            rtbSmartEditor.PreviewKeyDown += ONK5vN2aD1C;
            rtbSmartEditor.MouseDoubleClick += O9g5vwH0p9E;

            cmRichTextBox.Opened += hd55vUHr2Uw;
            // OfType skips separators and other non-MenuItem entries, so index 0 is the first
            // MenuItem, not necessarily the first item in the menu.
            var menuItems = cmRichTextBox.Items.OfType<MenuItem>().ToList();
            for (int i = 0; i < menuItems.Count; i++)
            {
                // Only the first menu item gets its own click handler. Every later item shares one
                // handler, so reordering the menu changes which action runs.
                if (i == 0)
                    menuItems[i].Click += fIQ5BiHFQsb;
                else
                    menuItems[i].Click += n6g5Bxw4KNN;
            }
        }
        #endregion
    }
}
