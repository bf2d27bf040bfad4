/*
 * Keeps the script tabs of this editor control in step with the logic they hold. Each tab's header
 * image switches between a script marker, an error marker or hidden, and the tab's event border is
 * validated to match. UpdateAllTabMarkers and ApplyTabMarkers walk the tabs, filter them by name
 * and by the type of currentObject, and pass each chosen tab to UpdateTabIcon or UpdateTabMarker,
 * which read the GLogic stored in the tab's Tag. SetTabErrorIcon instead judges a tab by its
 * TextEditor text and an explicit error flag. All of these overwrite the shared border field
 * before validating it, and BindProperty wires the two-way bindings.
 */
using Editors.Controls.Validation;

using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using ConfigSuite;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using System;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// Logica di interazione per ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor
    {

        #region Private Methods  

        private void UpdateAllTabMarkers()
        {  
            foreach (TabItem tab in tabControl1.Items)
            {              
                // With a GView as current object, only tabs whose name contains OnOpen, OnWhile or
                // OnClose are updated; with any other object, only tabs whose name contains none
                // of the three. For example, a tab named tabItemOnOpen is refreshed for a GView
                // and skipped otherwise.
                if ((currentObject is GView && (tab.Name.Contains("OnOpen") || tab.Name.Contains("OnWhile") || tab.Name.Contains("OnClose")))
                    || (!(currentObject is GView) && !tab.Name.Contains("OnOpen") && !tab.Name.Contains("OnWhile") && !tab.Name.Contains("OnClose")))
                {   
                    UpdateTabIcon(tab);                
                }
            }
        }     

        private void UpdateTabIcon(TabItem tabItem)
        {
            if (tabItem == null)
                return;

            GLogic logic = tabItem.Tag as GLogic;
            ContentPresenter presenter = WPFHelper.FindVisualChild<ContentPresenter>(tabItem);

            // An error counts only when the logic has code, so a HasError flag left on empty logic
            // never shows the error marker.
            bool hasError = false;
            if (logic != null && logic.HasCode)
                hasError = logic.HasError;

            if (presenter == null)
                return;

            Image image = WPFHelper.FindVisualChild<Image>(presenter);
            if (image == null)
                return;

            // The border field is shared and overwritten per tab. SetTabErrorIcon assigns the
            // border of its own tab before validating it.
            this.border = GetEventBorder(tabItem.Name);

            // A tab with no GLogic attached is treated as having no script: its border is marked
            // valid and its icon is cleared.
            if (logic == null)
            {
                if (this.border != null)
                    TagsValidationRules.ValidateBorderScript(this.border, true);

                // An empty relative Uri gives an image with no picture, and collapsing the Image
                // frees the header space.
                image.Source = new BitmapImage(new Uri("", UriKind.Relative));
                image.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            if (logic.HasCode)
            {
                if (hasError)
                    image.Source = new BitmapImage(new Uri("Icons/ScriptErrorMarker.png", UriKind.Relative));
                else
                    image.Source = new BitmapImage(new Uri("Icons/ScriptMarker.png", UriKind.Relative));

                if (this.border != null)
                    TagsValidationRules.ValidateBorderScript(this.border, !hasError);

                image.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                image.Source = new BitmapImage(new Uri("", UriKind.Relative));
                image.Visibility = System.Windows.Visibility.Collapsed;

                if (this.border != null)
                    TagsValidationRules.ValidateBorderScript(this.border, true);
            }
        }

        private void SetTabErrorIcon(TabItem tabItem, bool? error = null)
        {
            if (tabItem == null)
                return;

            // Without an explicit error value, the icon is refreshed only when a context menu
            // exists and is closed. If no context menu is set, the call does nothing, which
            // applies to every call from RefreshTabIcon.
            if ((this.ContextMenu != null && this.ContextMenu.IsOpen == false) || error.HasValue == true)
            {
                Image image = WPFHelper.FindVisualChild<Image>(tabItem);
                if (image == null)
                    return;

                this.border = GetEventBorder(tabItem.Name);

                TextEditor textBox = WPFHelper.FindVisualChild<TextEditor>(tabItem.Content as Visual);
                if (textBox != null)
                {
                    if (image != null)
                    {
                        // Empty text means no script, so the icon is hidden and the border is
                        // marked valid, whatever the error flag says.
                        if (textBox.Text == "")
                        {
                            image.Source = new BitmapImage(new Uri("", UriKind.Relative));
                            image.Visibility = System.Windows.Visibility.Collapsed;
                            if (this.border != null)
                                TagsValidationRules.ValidateBorderScript(this.border, true);
                        }
                        else
                        {
                            // A null error flag counts as no error and shows the normal marker.
                            if (error.GetValueOrDefault() == true)
                            {
                                image.Source = new BitmapImage(new Uri("Icons/ScriptErrorMarker.png", UriKind.Relative));
                                if (this.border != null)
                                    TagsValidationRules.ValidateBorderScript(this.border, false);
                            }
                            else
                            {
                                image.Source = new BitmapImage(new Uri("Icons/ScriptMarker.png", UriKind.Relative));

                                if(this.border != null)
                                     TagsValidationRules.ValidateBorderScript(this.border, true);
                            }

                            image.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                else
                {   
                    // When the tab holds no TextEditor, only the icon is hidden and the border is
                    // left as it was.
                    if (image != null)
                    {
                        image.Source = new BitmapImage(new Uri("", UriKind.Relative));
                        image.Visibility = System.Windows.Visibility.Collapsed;

                    }
                }
            }
        }

        private void RefreshTabIcon(TabItem tab)
        {
            if (tab != null)
            {
                SetTabErrorIcon(tab);
            }
        }

        private void ApplyTabMarkers()
        {
            foreach (TabItem tab in tabControl1.Items)
            {
                if ((currentObject is GView && (tab.Name.Contains("OnOpen") || tab.Name.Contains("OnWhile") || tab.Name.Contains("OnClose")))
                    || (!(currentObject is GView) && !tab.Name.Contains("OnOpen") && !tab.Name.Contains("OnWhile") && !tab.Name.Contains("OnClose")))
                {
                    UpdateTabMarker(tab);
                }
            }
        }

        private void UpdateTabMarker(TabItem tabItem)
        {
            if (tabItem == null)
                return;

            GLogic logic = tabItem.Tag as GLogic;
            ContentPresenter presenter = WPFHelper.FindVisualChild<ContentPresenter>(tabItem);
            if (presenter == null)
                return;

            Image image = WPFHelper.FindVisualChild<Image>(presenter);
            if (image == null)
                return;

            this.border = GetEventBorder(tabItem.Name);

            // The border is already reassigned when this returns, but it is not validated for a
            // tab without logic.
            if (logic == null)
                return;

            // Unlike UpdateTabIcon, this never shows the error marker or hides the image. A tab
            // without code keeps its current image.
            if (logic.HasCode)
                image.Source = new BitmapImage(new Uri("Icons/ScriptMarker.png", UriKind.Relative));

            // The border is always marked valid here, even when the logic reports an error.
            if (this.border != null)
                TagsValidationRules.ValidateBorderScript(this.border, true);
        }

        #endregion 

        #region Binding Methods 

        public void MouseWhile_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to HasError alone are ignored. The icon is refreshed from HasError when some
            // other property changes.
            if (e.PropertyName == "HasError")
                return;

            GLogic field = sender as GLogic;

            // The text is compared first so that the editor is not reassigned the same code.
            if (textBoxtabItemOBJ_MouseWhile.Text != field.Code)
                textBoxtabItemOBJ_MouseWhile.Text = field.Code;

            if (field.CanCompile)
                SetTabErrorIcon(tabItemOBJ_MouseWhile, field.HasError);

            // Selecting the tab brings the changed script into view after every handled change.
            tabControl1.SelectedItem = tabItemOBJ_MouseWhile;
        }

        private void BindProperty(DependencyObject textBox, DependencyProperty property, string path, object source)
        {
            Binding myBinding;

            // Any earlier binding on the property is removed before the new source and path are
            // bound.
            BindingOperations.ClearBinding(textBox, property);
            myBinding = new Binding(path);
            myBinding.Source = source;
            // LostFocus pushes edits to the source only when the control loses focus, not on each
            // keystroke.
            myBinding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            myBinding.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(textBox, property, myBinding);
        }

        #endregion

    }
}
