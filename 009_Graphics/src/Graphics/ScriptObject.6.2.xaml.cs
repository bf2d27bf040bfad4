using Graphics.Objects;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
#if false // repeat of ScriptObject.6.xaml.cs
        public void InitializeFocusedTextArea()
        {
            // Any selected tab other than MouseUp clears this flag, so the MouseUp fallback at the
            // end runs only when none of those tabs is selected.
            bool bloaded = true;

            #region RightMouseUp
            if (tabItemOBJ_MouseRightUp.IsSelected)
            {
                if (textBoxtabItemOBJ_MouseRightUp.IsLoaded)
                {
                    textBoxtabItemOBJ_MouseRightUp.Focus();
                }
                else
                {
                    // The editor cannot take focus before it is loaded, so focusing waits for its
                    // Loaded event.
                    textBoxtabItemOBJ_MouseRightUp.Loaded += textBoxtabItemOBJ_MouseRightUp_Loaded;
                }
                bloaded = false;
            }

            #endregion
            #region RightMouseDown
            if (tabItemOBJ_MouseRightDown.IsSelected)
            {
                if (textBoxtabItemOBJ_MouseRightDown.IsLoaded)
                {
                    textBoxtabItemOBJ_MouseRightDown.Focus();
                }
                else
                {
                    textBoxtabItemOBJ_MouseRightDown.Loaded += textBoxtabItemOBJ_MouseRightDown_Loaded;
                }
                bloaded = false;
            }

            #endregion
            #region MouseDown
            // This starts an else-if chain, so at most one of MouseDown, MouseWhile and
            // MouseDoubleClick is checked after the first match. The two right-button checks above
            // stand on their own.
            if (tabItemOBJ_MouseDown.IsSelected)
            {
                if (textBoxtabItemOBJ_MouseDown.IsLoaded)
                {
                    textBoxtabItemOBJ_MouseDown.Focus();
                }
                else
                {
                    textBoxtabItemOBJ_MouseDown.Loaded += textBoxtabItemOBJ_MouseDown_Loaded;
                }
                bloaded = false;
            }
            #endregion
            #region MouseWhile
            else if (tabItemOBJ_MouseWhile.IsSelected)
            {
                if (textBoxtabItemOBJ_MouseWhile.IsLoaded)
                    textBoxtabItemOBJ_MouseWhile.Focus();
                else
                {
                    textBoxtabItemOBJ_MouseWhile.Loaded += textBoxtabItemOBJ_MouseWhile_Loaded;
                }
                bloaded = false;
            }
            #endregion
            #region MouseDoubleClick
            else if (tabItemOBJ_MouseDblClick.IsSelected)
            {
                if (textBoxtabItemOBJ_MouseDoubleClick.IsLoaded)
                {
                    textBoxtabItemOBJ_MouseDoubleClick.Focus();
                }
                else
                {
                    textBoxtabItemOBJ_MouseDoubleClick.Loaded += textBoxtabItemOBJ_MouseDoubleClick_Loaded;
                }
                bloaded = false;
            }

            #endregion

            var javascript = WPFHelper.GetVisualParent<GView>(this);
            // A tab-specific editor has already been focused or queued, so the MouseUp editor must
            // not take focus from it.
            if (!bloaded)
            {
                return;
            }
            // In design mode keyboard focus is left where it is, not moved into a script editor.
            if (javascript.IsDesignChecked())
            {
                return;
            }
            // While highlighting is in progress the MouseUp editor is not given focus.
            if (isHighLighting)
            {
                return;
            }

            #region MouseUp
            if (textBoxtabItemOBJ_MouseUp.IsLoaded)
            {
                textBoxtabItemOBJ_MouseUp.Focus();
            }
            else
            {
                // Removing before adding keeps the MouseUp editor at a single Loaded subscription
                // however often this runs before it loads.
                textBoxtabItemOBJ_MouseUp.Loaded -= textBoxtabItemOBJ_MouseUp_Loaded;
                textBoxtabItemOBJ_MouseUp.Loaded += textBoxtabItemOBJ_MouseUp_Loaded;
            }

            #endregion
        }
#endif

        /// <summary>
        /// Restores the last chosen tab, shows every mouse-event script tab, shows the
        /// selection-changed tab for combo and list boxes, then optionally moves focus and hooks
        /// focus-loss handling on each editor.
        /// </summary>
        private void UpdateEditorState(Objects.IGraphicObject graphicObject, bool visibility)
        {
            // Tab changes made here are restoring a previous choice, so selection-changed handling
            // is held off until the tab is settled.
            this.CanFireSelectionChanged = false;

            if (this.tabControl1.SelectedItem != this.LastObjTabItem)
            {
                this.tabControl1.SelectedItem = this.LastObjTabItem;
            }

            // The selection-changed script applies only to combo and list boxes. For any other
            // object the MouseUp tab is selected instead.
            if (this.tabControl1.SelectedItem == this.tabItemOBJ_SelectionChanged
                && !(this.selectedObject is GComboBox)
                && !(this.selectedObject is GListBox))
            {
                this.tabControl1.SelectedItem = this.tabItemOBJ_MouseUp;
            }

            this.CanFireSelectionChanged = true;

            #region MouseUp
            this.textBoxtabItemOBJ_MouseUp.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseUp.Visibility = Visibility.Visible;
            // NaN is WPF's Auto width, so the tab sizes to its header again.
            this.tabItemOBJ_MouseUp.Width = double.NaN;
            #endregion
            #region MouseDown
            this.textBoxtabItemOBJ_MouseDown.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseDown.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseDown.Width = Double.NaN;
            #endregion
            #region MouseDoubleClick
            this.textBoxtabItemOBJ_MouseDoubleClick.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseDblClick.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseDblClick.Width = Double.NaN;
            #endregion
            #region MouseWhile
            this.textBoxtabItemOBJ_MouseWhile.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseWhile.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseWhile.Width = Double.NaN;
            #endregion
            #region RightMouseUp
            this.textBoxtabItemOBJ_MouseRightUp.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseRightUp.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseRightUp.Width = Double.NaN;
            #endregion
            #region RightMouseDown
            this.textBoxtabItemOBJ_MouseRightDown.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseRightDown.Visibility = Visibility.Visible;
            this.tabItemOBJ_MouseRightDown.Width = Double.NaN;
            #endregion
            #region SelectionChanged
            // The selection-changed tab is only ever made visible here and is never hidden, so it
            // keeps whatever visibility it had for other object types.
            if (graphicObject is GComboBox || graphicObject is GListBox)
            {
                this.textBoxtabItemOBJ_SelectionChanged.Visibility = Visibility.Visible;
                this.tabItemOBJ_SelectionChanged.Visibility = Visibility.Visible;
                this.tabItemOBJ_SelectionChanged.Width = Double.NaN;
                this.textBoxtabItemOBJ_SelectionChanged.BorderBrush = Brushes.Green;
            }
            #endregion

            // Focusing an editor can raise handlers that change the selected logic. This flag
            // holds them off until the focus call returns.
            this.CanChangeSelectedLogics = false;
            if (this.ChangeFocusToScript)
            {
                this.InitializeFocusedTextArea();
            }
            this.CanChangeSelectedLogics = true;

            // The event line is refreshed for the MouseUp editor only.
            this.UpdateEventLine(this.textBoxtabItemOBJ_MouseUp, true);

            // Every script editor shares one preview focus-loss handler, so each must be hooked
            // here. It is removed first, so repeated calls keep a single subscription.
            this.textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus += ValidateOnFocusChange;
        }
    }
}
