/*
 * Manages the per-event script editors of the ScriptObject control, with one tab and text box per
 * mouse event plus a selection-changed tab for combo boxes and list boxes. DonotAlwaysHighlightTab
 * restores the previously chosen tab and makes the mouse-event tabs visible and auto-sized. It
 * reveals the selection-changed tab only for GComboBox or GListBox, then can move keyboard focus
 * through InitializeFocusedTextArea. When no text box is loaded yet, the selected tab's box gets a
 * Loaded handler instead. Two flags, CanFireSelectionChanged and CanChangeSelectedLogics, are
 * lowered around the tab and focus changes made from code and raised again afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, INotifyPropertyChanged, WPFHelpers.ITextEditor, IDisposable
    {
        #region LogicManipulation

        /// <summary>
        /// Calls Focus on every loaded text box in a fixed order, so when several are loaded the
        /// last one in that order ends up holding focus; firstInit stays true only if none of the
        /// seven boxes is loaded yet.
        /// </summary>
        public void InitializeFocusedTextArea()
        {
            bool firstInit = true;
            if (textBoxtabItemOBJ_MouseUp.IsLoaded)
            {
                textBoxtabItemOBJ_MouseUp.Focus();
                firstInit = false;
            }
            if (textBoxtabItemOBJ_MouseDown.IsLoaded)
            {
                textBoxtabItemOBJ_MouseDown.Focus();
                firstInit = false;
            }
            if (textBoxtabItemOBJ_MouseRightUp.IsLoaded)
            {
                textBoxtabItemOBJ_MouseRightUp.Focus();
                firstInit = false;
            }
            if (textBoxtabItemOBJ_MouseRightDown.IsLoaded)
            {
                textBoxtabItemOBJ_MouseRightDown.Focus();
                firstInit = false;
            }
            if (textBoxtabItemOBJ_MouseDoubleClick.IsLoaded)
            {
                textBoxtabItemOBJ_MouseDoubleClick.Focus();
                firstInit = false;
            }
            if (textBoxtabItemOBJ_MouseWhile.IsLoaded)
            {
                textBoxtabItemOBJ_MouseWhile.Focus();
                firstInit = false;
            }
            if (textBoxtabItemOBJ_SelectionChanged.IsLoaded)
            {
                textBoxtabItemOBJ_SelectionChanged.Focus();
                firstInit = false;
            }
            // With no box loaded, the work is deferred to the Loaded event of the selected tab's
            // box; nothing is attached when LastObjTabItem is null or none of the listed tabs is
            // selected.
            if (LastObjTabItem != null && firstInit)
            {
                if (tabItemOBJ_MouseUp.IsSelected)
                {
                    textBoxtabItemOBJ_MouseUp.Loaded += textBoxtabItemOBJ_MouseUp_Loaded;
                }
                else if (tabItemOBJ_MouseDown.IsSelected)
                {
                    textBoxtabItemOBJ_MouseDown.Loaded += textBoxtabItemOBJ_MouseDown_Loaded;
                }
                else if (tabItemOBJ_MouseRightUp.IsSelected)
                {
                    textBoxtabItemOBJ_MouseRightUp.Loaded += textBoxtabItemOBJ_MouseRightUp_Loaded;
                }
                else if (tabItemOBJ_MouseRightDown.IsSelected)
                {
                    textBoxtabItemOBJ_MouseRightDown.Loaded += textBoxtabItemOBJ_MouseRightDown_Loaded;
                }
                else if (tabItemOBJ_MouseDblClick.IsSelected)
                {
                    textBoxtabItemOBJ_MouseDoubleClick.Loaded += textBoxtabItemOBJ_MouseDoubleClick_Loaded;
                }
                else if (tabItemOBJ_MouseWhile.IsSelected)
                {
                    textBoxtabItemOBJ_MouseWhile.Loaded += textBoxtabItemOBJ_MouseWhile_Loaded;
                }
                else if (tabItemOBJ_SelectionChanged.IsSelected)
                {
                    textBoxtabItemOBJ_SelectionChanged.Loaded += textBoxtabItemOBJ_SelectionChanged_Loaded;
                }
            }
        }

        void DonotAlwaysHighlightTab(IGraphicObject graphicObject, bool showTheNewTab)
        {
            // Held false while the selected tab is set from code below, and set back to true once
            // the selection is settled.
            CanFireSelectionChanged = false;

            if (tabControl1.SelectedItem != LastObjTabItem)
            {
                tabControl1.SelectedItem = LastObjTabItem;
            }
            // The selection-changed tab only applies to combo and list boxes, so for any other
            // current object the MouseUp tab is chosen instead.
            if (tabControl1.SelectedItem == tabItemOBJ_SelectionChanged)
            {
                if (!(currentObject is GComboBox) && !(currentObject is GListBox))
                {
                    tabControl1.SelectedItem = tabItemOBJ_MouseUp;
                }
            }

            CanFireSelectionChanged = true;

            textBoxtabItemOBJ_MouseDoubleClick.Visibility = Visibility.Visible;
            tabItemOBJ_MouseDblClick.Visibility = Visibility.Visible;
            // A Width of NaN is WPF's Auto, so each tab header sizes to its content again.
            tabItemOBJ_MouseDblClick.Width = double.NaN;
            textBoxtabItemOBJ_MouseDown.Visibility = Visibility.Visible;
            tabItemOBJ_MouseDown.Visibility = Visibility.Visible;
            tabItemOBJ_MouseDown.Width = double.NaN;
            textBoxtabItemOBJ_MouseRightDown.Visibility = Visibility.Visible;
            tabItemOBJ_MouseRightDown.Visibility = Visibility.Visible;
            tabItemOBJ_MouseRightDown.Width = double.NaN;
            textBoxtabItemOBJ_MouseRightUp.Visibility = Visibility.Visible;
            tabItemOBJ_MouseRightUp.Visibility = Visibility.Visible;
            tabItemOBJ_MouseRightUp.Width = double.NaN;
            textBoxtabItemOBJ_MouseUp.Visibility = Visibility.Visible;
            tabItemOBJ_MouseUp.Visibility = Visibility.Visible;
            tabItemOBJ_MouseUp.Width = double.NaN;
            textBoxtabItemOBJ_MouseWhile.Visibility = Visibility.Visible;
            tabItemOBJ_MouseWhile.Visibility = Visibility.Visible;
            tabItemOBJ_MouseWhile.Width = double.NaN;

            // Only combo and list boxes get the selection-changed tab shown, with a green border
            // on its text box; for other objects this method leaves that tab's visibility
            // unchanged.
            if (graphicObject is GComboBox || graphicObject is GListBox)
            {
                textBoxtabItemOBJ_SelectionChanged.Visibility = Visibility.Visible;
                tabItemOBJ_SelectionChanged.Visibility = Visibility.Visible;
                tabItemOBJ_SelectionChanged.Width = double.NaN;
                textBoxtabItemOBJ_SelectionChanged.BorderBrush = Brushes.Green;
            }

            // Lowered for the duration of the focus changes, which only run when the caller asked
            // for the new tab and ChangeFocusToScript is set.
            CanChangeSelectedLogics = false;

            if (showTheNewTab && ChangeFocusToScript)
            {
                InitializeFocusedTextArea();
            }

            CanChangeSelectedLogics = true;

            // Runs for the MouseUp box with true, whichever tab ended up selected.
            UpdateLineText(textBoxtabItemOBJ_MouseUp, true);

            // Removing before adding keeps exactly one ValidateOnFocusChange subscription per box
            // however often this method runs, since removing a handler that is not attached does
            // nothing.
            textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus += ValidateOnFocusChange;
        }
        #endregion
    }
}
