/*
 * Shows and tracks the event scripts of the selected graphic object in the script editor's tabs.
 * DisplayGraphicObject uses the object's type to choose which tabs to show. It then copies each
 * mouse and selection script's code into its text box, keeps the script object in the tab's Tag,
 * resets the borders to the ScriptOkStyle brush and subscribes change handlers before refreshing
 * the tab markers. It shares focusRequested and isFocusPending with the rest of the class.
 * focusRequested takes the caller's setFocus at the start and goes back to true at the end, and
 * isFocusPending is cleared only when the method runs to its last lines. UpdateSave reloads
 * scripts for the current selection, and the drag-enter handler sets a shared drag flag.
 */
using Graphics.Objects;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// Logique d'interaction pour ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Shows the scripts of oGraphicObject. setFocus is stored in focusRequested and passed to
        /// LoadObjectScripts, and it is restored to true only if the method reaches its final
        /// lines.
        /// </summary>
        public void DisplayGraphicObject(IGraphicObject oGraphicObject, bool setFocus = true)
        {
            focusRequested = setFocus;
            AbstractGObject gObject = oGraphicObject as AbstractGObject;

            // Selecting the same object again does nothing unless a focus is pending. This return,
            // like the returns for objects without actions and for GViewElement, leaves
            // isFocusPending and focusRequested as they are.
            if (!isFocusPending && currentObject == oGraphicObject)
            {
                return;
            }

            // While the OnOpen tab is visible the script tabs are shown; otherwise the per-object
            // tabs are reset before the new object is loaded.
            if (tabItemSCR_OnOpen.Visibility == Visibility.Visible)
            {
                ShowScriptTabs();
            }
            else
            {
                ResetObjectTabs();
            }

            currentObject = oGraphicObject;

            // Objects without actions and objects with items only get their tab markers refreshed,
            // and no mouse scripts are loaded for them.
            if (currentObject is AbstractGObjectWithoutAction || currentObject is AbstractObjectWithItems)
            {
                ApplyTabMarkers();
                return;
            }

            if (oGraphicObject is GViewElement)
            {
                return;
            }

            // nObject is null when the object is not an AbstractGObjectWithAction, and then only
            // the trailing flag reset runs.
            AbstractGObjectWithAction nObject = gObject as AbstractGObjectWithAction;

            if (nObject != null)
            {
                GButton nButton = nObject as GButton;
                // A button whose ButtonAction type has any selected index other than 0 gets its
                // object tabs reset instead of loaded.
                if (null != nButton && null != nButton.ButtonAction && nButton.ButtonAction.ButtonType.SelectedIndex != 0)
                {
                    ResetObjectTabs();
                }
                else
                {
                    LoadObjectScripts(nObject, setFocus);

                    // The text is assigned only when it differs, so a box that already holds the
                    // code is not rewritten. The Tag keeps the script object itself so the tab can
                    // be matched to it later.
                    if (textBoxtabItemOBJ_MouseDoubleClick.Text != nObject.MouseDoubleClick.Code)
                    {
                        textBoxtabItemOBJ_MouseDoubleClick.Text = nObject.MouseDoubleClick.Code;
                    }
                    tabItemOBJ_MouseDblClick.Tag = nObject.MouseDoubleClick;

                    if (textBoxtabItemOBJ_MouseDown.Text != nObject.MouseDown.Code)
                    {
                        textBoxtabItemOBJ_MouseDown.Text = nObject.MouseDown.Code;
                    }
                    tabItemOBJ_MouseDown.Tag = nObject.MouseDown;

                    if (textBoxtabItemOBJ_MouseRightDown.Text != nObject.MouseRightDown.Code)
                    {
                        textBoxtabItemOBJ_MouseRightDown.Text = nObject.MouseRightDown.Code;
                    }
                    tabItemOBJ_MouseRightDown.Tag = nObject.MouseRightDown;

                    if (textBoxtabItemOBJ_MouseRightUp.Text != nObject.MouseRightUp.Code)
                    {
                        textBoxtabItemOBJ_MouseRightUp.Text = nObject.MouseRightUp.Code;
                    }
                    tabItemOBJ_MouseRightUp.Tag = nObject.MouseRightUp;

                    if (textBoxtabItemOBJ_MouseUp.Text != nObject.MouseUp.Code)
                    {
                        textBoxtabItemOBJ_MouseUp.Text = nObject.MouseUp.Code;
                    }
                    tabItemOBJ_MouseUp.Tag = nObject.MouseUp;

                    if (textBoxtabItemOBJ_MouseWhile.Text != nObject.MouseWhile.Code)
                    {
                        textBoxtabItemOBJ_MouseWhile.Text = nObject.MouseWhile.Code;
                    }
                    tabItemOBJ_MouseWhile.Tag = nObject.MouseWhile;

                    // Combo boxes and list boxes also carry a SelectionChanged script, which
                    // shares one text box and tab.
                    if (nObject is GComboBox)
                    {
                        textBoxtabItemOBJ_SelectionChanged.Text = (nObject as GComboBox).SelectionChanged.Code;
                        tabItemOBJ_SelectionChanged.Tag = (nObject as GComboBox).SelectionChanged;
                    }

                    if (nObject is GListBox)
                    {
                        textBoxtabItemOBJ_SelectionChanged.Text = (nObject as GListBox).SelectionChanged.Code;
                        tabItemOBJ_SelectionChanged.Tag = (nObject as GListBox).SelectionChanged;
                    }

                    // Borders go back to the ScriptOkStyle brush with thickness 1, replacing
                    // whatever border the previous object left. TryFindResource returns null if
                    // the resource is absent.
                    textBoxtabItemOBJ_MouseWhile.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                    textBoxtabItemOBJ_MouseWhile.BorderThickness = new Thickness(1);
                    textBoxtabItemOBJ_MouseUp.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                    textBoxtabItemOBJ_MouseUp.BorderThickness = new Thickness(1);
                    textBoxtabItemOBJ_MouseRightUp.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                    textBoxtabItemOBJ_MouseRightUp.BorderThickness = new Thickness(1);
                    textBoxtabItemOBJ_MouseRightDown.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                    textBoxtabItemOBJ_MouseRightDown.BorderThickness = new Thickness(1);
                    textBoxtabItemOBJ_MouseDown.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                    textBoxtabItemOBJ_MouseDown.BorderThickness = new Thickness(1);
                    textBoxtabItemOBJ_MouseDoubleClick.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                    textBoxtabItemOBJ_MouseDoubleClick.BorderThickness = new Thickness(1);

                    if (nObject is GComboBox || nObject is GListBox)
                    {
                        textBoxtabItemOBJ_SelectionChanged.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                        textBoxtabItemOBJ_SelectionChanged.BorderThickness = new Thickness(1);
                    }

                    // Routes each script's property changes to the handler for its own tab.
                    nObject.MouseDoubleClick.RegisterOnPropertyChanged(MouseDblClick_PropertyChanged);
                    nObject.MouseDown.RegisterOnPropertyChanged(MouseDown_PropertyChanged);
                    nObject.MouseRightDown.RegisterOnPropertyChanged(MouseRightDown_PropertyChanged);
                    nObject.MouseRightUp.RegisterOnPropertyChanged(MouseRightUp_PropertyChanged);
                    nObject.MouseUp.RegisterOnPropertyChanged(MouseUp_PropertyChanged);
                    nObject.MouseWhile.RegisterOnPropertyChanged(MouseWhile_PropertyChanged);

                    if (nObject is GComboBox)
                    {
                        (nObject as GComboBox).SelectionChanged.RegisterOnPropertyChanged(SelectionChanged_PropertyChanged);
                    }

                    if (nObject is GListBox)
                    {
                        (nObject as GListBox).SelectionChanged.RegisterOnPropertyChanged(SelectionChanged_PropertyChanged);
                    }

                    // Markers are refreshed only after all scripts and handlers are in place, so
                    // they reflect the newly loaded code.
                    UpdateAllTabMarkers();

                    // A pending focus request is answered by selecting the MouseUp tab.
                    if (isFocusPending)
                    {
                        tabItemOBJ_MouseUp.IsSelected = true;
                    }
                }
            }

            // Restores the default focus request and clears the pending focus for the next call.
            focusRequested = true;
            isFocusPending = false;
        }

        private void OnEditorMouseButton(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnScriptDragEnter(object sender, DragEventArgs e)
        {
            // Records in the shared dragActive flag that a drag has entered the editor.
            dragActive = true;
        }

        public void UpdateSave(object sender)
        {
            // IGraphicObject is tested first, so a selection matching both types reloads as a
            // graphic object. A selection of neither type reloads nothing.
            if (CurrentSelection is IGraphicObject)
            {
                ReloadScripts((IGraphicObject)CurrentSelection, null);
            }
            else if (CurrentSelection is GView)
            {
                ReloadScripts(null, (GView)CurrentSelection);
            }

            // Only action objects get the selected tab's icon refreshed. The as-cast yields null
            // if the selected item is not a TabItem.
            if (CurrentSelection is AbstractGObjectWithAction)
            {
                UpdateTabIcon(tabControl1.SelectedItem as TabItem);
            }
        }
    }
}
