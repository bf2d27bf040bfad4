/*
 * Switches a script-editing panel between two sets of tabs when a view is chosen: seven object
 * mouse/selection script editors and three view scripts (open, while, close). DisplayViewObject
 * drives the switch, and the three helper methods above it hide or show each set. To hide a tab,
 * the code stops focus-loss validation on its editor, hides it and zeroes the tab header's width;
 * to show it, the code reverses those steps. The view scripts' code is copied into the editors,
 * their script objects are kept in each tab's Tag, and change handlers are registered before the
 * tab markers are refreshed.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Editing;
using WPFHelpers;

namespace Graphics
{
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Hide the object script tabs.
        /// </summary>
        void ResetObjectTabs()
        {
            // The tab that was selected before hiding is remembered in LastObjTabItem.
            LastObjTabItem = tabControl1.SelectedItem as TabItem;

            // Detaching validation first keeps the hidden editors from validating when they lose
            // keyboard focus.
            textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus -= ValidateOnFocusChange;

            textBoxtabItemOBJ_MouseUp.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseUp.Visibility = Visibility.Hidden;
            // Hidden still reserves layout space, so a width of 0 also collapses the tab header in
            // the strip.
            tabItemOBJ_MouseUp.Width = 0;

            textBoxtabItemOBJ_MouseDown.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseDown.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseDown.Width = 0;

            textBoxtabItemOBJ_MouseWhile.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseWhile.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseWhile.Width = 0;

            textBoxtabItemOBJ_MouseRightUp.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseRightUp.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseRightUp.Width = 0;

            textBoxtabItemOBJ_MouseRightDown.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseRightDown.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseRightDown.Width = 0;

            textBoxtabItemOBJ_MouseDoubleClick.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseDblClick.Visibility = Visibility.Hidden;
            tabItemOBJ_MouseDblClick.Width = 0;

            textBoxtabItemOBJ_SelectionChanged.Visibility = Visibility.Hidden;
            tabItemOBJ_SelectionChanged.Visibility = Visibility.Hidden;
            tabItemOBJ_SelectionChanged.Width = 0;
        }
        /// <summary>
        /// Hide the grap script tabs.
        /// </summary>
        void ShowScriptTabs()
        {
            // Despite the name, this hides the three view-script tabs; the tab selected before
            // hiding is kept in LastGrapTabItem, which RefreshScriptTabs reads back.
            LastGrapTabItem = tabControl1.SelectedItem as TabItem;

            // With the handlers detached, the hidden view-script editors no longer validate on
            // focus loss.
            textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus -= ValidateOnFocusChange;

            textBoxtabItemSCR_OnOpen.Visibility = Visibility.Hidden;
            tabItemSCR_OnOpen.Visibility = Visibility.Hidden;
            tabItemSCR_OnOpen.Width = 0;

            textBoxtabItemSCR_OnWhile.Visibility = Visibility.Hidden;
            tabItemSCR_OnWhile.Visibility = Visibility.Hidden;
            tabItemSCR_OnWhile.Width = 0;

            textBoxtabItemSCR_OnClose.Visibility = Visibility.Hidden;
            tabItemSCR_OnClose.Visibility = Visibility.Hidden;
            tabItemSCR_OnClose.Width = 0;
        }

        /// <summary>
        /// Make the grap script tabs visible.
        /// </summary>
        void RefreshScriptTabs()
        {
            CanFireSelectionChanged = false;
            CanFireSelectionChanged = true;

            textBoxtabItemSCR_OnOpen.Visibility = Visibility.Visible;
            tabItemSCR_OnOpen.Visibility = Visibility.Visible;
            // NaN resets the width that the hiding code set to 0 back to automatic sizing.
            tabItemSCR_OnOpen.Width = double.NaN;

            textBoxtabItemSCR_OnWhile.Visibility = Visibility.Visible;
            tabItemSCR_OnWhile.Visibility = Visibility.Visible;
            tabItemSCR_OnWhile.Width = double.NaN;

            textBoxtabItemSCR_OnClose.Visibility = Visibility.Visible;
            tabItemSCR_OnClose.Visibility = Visibility.Visible;
            tabItemSCR_OnClose.Width = double.NaN;

            // If no editor is selected or a view-script editor is selected, the line text is
            // updated for it; otherwise another tab is active, so the last view-script tab is
            // selected again.
            if (SelectedTextEditor == null
                || SelectedTextEditor == textBoxtabItemSCR_OnClose
                || SelectedTextEditor == textBoxtabItemSCR_OnWhile
                || SelectedTextEditor == textBoxtabItemSCR_OnOpen)
            {
                UpdateLineText(SelectedTextEditor, true);
            }
            else
            {
                tabControl1.SelectedItem = LastGrapTabItem;
            }

            // Removing before adding keeps exactly one ValidateOnFocusChange subscription per
            // editor, however often the tabs are shown; removing a handler that isn't attached
            // does nothing.
            textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus += ValidateOnFocusChange;
        }

        public void DisplayViewObject(GView oView)
        {
            // Choosing the same view again changes nothing, so the editors keep their text and
            // handlers.
            if (currentObject == oView) return;

            currentObject = oView;

            // The MouseUp tab's visibility stands for the whole set of object tabs, which are
            // hidden together.
            if (tabItemOBJ_MouseUp.Visibility == Visibility.Visible)
            {
                ResetObjectTabs();
            }

            // Views whose document is a user object get no view-script tabs; every other case,
            // including a null view, shows them.
            if (oView != null && oView.Document is GDocument oDoc && oDoc.IsUserObject)
            {
                ShowScriptTabs();
            }
            else
            {
                RefreshScriptTabs();
            }

            // For a null view the tabs are shown, but no script is loaded and no handlers are
            // registered.
            if (oView == null) return;

            // Each editor gets the script's code, and its tab's Tag keeps the script object
            // itself.
            textBoxtabItemSCR_OnClose.Text = oView.m_oViewElement.OnClose.Code;
            tabItemSCR_OnClose.Tag = oView.m_oViewElement.OnClose;

            textBoxtabItemSCR_OnOpen.Text = oView.m_oViewElement.OnOpen.Code;
            tabItemSCR_OnOpen.Tag = oView.m_oViewElement.OnOpen;

            textBoxtabItemSCR_OnWhile.Text = oView.m_oViewElement.OnWhile.Code;
            tabItemSCR_OnWhile.Tag = oView.m_oViewElement.OnWhile;

            // Freshly loaded scripts get the ScriptOkStyle border brush with a thickness of 1.
            textBoxtabItemSCR_OnWhile.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
            textBoxtabItemSCR_OnWhile.BorderThickness = new Thickness(1);

            textBoxtabItemSCR_OnOpen.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
            textBoxtabItemSCR_OnOpen.BorderThickness = new Thickness(1);

            textBoxtabItemSCR_OnClose.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
            textBoxtabItemSCR_OnClose.BorderThickness = new Thickness(1);

            // Each script gets its own handler, so a change can be routed to the matching editor.
            oView.m_oViewElement.OnClose.RegisterOnPropertyChanged(OnCloseScriptPropertyChanged);
            oView.m_oViewElement.OnOpen.RegisterOnPropertyChanged(OnOpenScriptPropertyChanged);
            oView.m_oViewElement.OnWhile.RegisterOnPropertyChanged(OnWhileScriptPropertyChanged);

            // Runs last, once every tab has its script and editor text in place.
            UpdateAllTabMarkers();
        }
    }
}
