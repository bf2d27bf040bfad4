using Graphics.Objects;
using Graphics.Server;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DynamicExpresso;
using DynamicExpresso.Exceptions;
using WPFHelpers;


namespace Graphics
{
    /// <summary>
    /// Logique d'interaction pour ScriptObject.xaml
    /// </summary>
    ///
    public partial class ScriptObject : UserControl, ITextEditor
    {
#if false // repeat of ScriptObject.7.xaml.cs
        public void DisplayGraphicObject(IGraphicObject oGraphicObject, bool setFocus = true)
        {
            changeFocusToScript = setFocus;
            AbstractGObject o = oGraphicObject as AbstractGObject;

            // Skip a redisplay of the same object unless a text change forced it; without this
            // guard, re-selecting the object would rewrite every editor and re-register the
            // handlers.
            if (!isTextChanging && selectedObject == oGraphicObject)
                return;

            // While the OnOpen tab is visible the panel is showing a view, so its tab state is
            // captured instead of clearing the object tabs.
            if (tabItemSCR_OnOpen.Visibility == Visibility.Visible)
                CaptureGraphTabState();
            else
                ResetObjectTabs();

            selectedObject = oGraphicObject;

            // Objects without actions and objects with items have no event scripts here, so only
            // the tab markers are refreshed and the editors keep their previous content.
            if (selectedObject is AbstractGObjectWithoutAction || selectedObject is AbstractObjectWithItems)
            {
                RefreshTabMarkers();
                return;
            }
            if (oGraphicObject is GViewElement)
                return;

            AbstractGObjectWithAction selection = o as AbstractGObjectWithAction;
            if (selection != null)
            {
                GButton button = selection as GButton;
                // A button whose action type is anything but index 0 uses that action instead of
                // scripts, so its tabs are cleared.
                if (button != null && button.ButtonAction != null && button.ButtonAction.ButtonType.SelectedIndex != 0)
                {
                    ResetObjectTabs();
                }
                else
                {
                    UpdateEditorState(selection, setFocus);

                    // Text is assigned only when it differs, so the editor's caret and undo
                    // history survive and no needless text-changed event fires.
                    if (textBoxtabItemOBJ_MouseDoubleClick.Text != selection.MouseDoubleClick.Code)
                        textBoxtabItemOBJ_MouseDoubleClick.Text = selection.MouseDoubleClick.Code;
                    // The tab's Tag holds the script object itself, which the tab handlers read
                    // back to know which script a tab edits.
                    tabItemOBJ_MouseDblClick.Tag = selection.MouseDoubleClick;

                    if (textBoxtabItemOBJ_MouseDown.Text != selection.MouseDown.Code)
                        textBoxtabItemOBJ_MouseDown.Text = selection.MouseDown.Code;
                    tabItemOBJ_MouseDown.Tag = selection.MouseDown;

                    if (textBoxtabItemOBJ_MouseRightDown.Text != selection.MouseRightDown.Code)
                        textBoxtabItemOBJ_MouseRightDown.Text = selection.MouseRightDown.Code;
                    tabItemOBJ_MouseRightDown.Tag = selection.MouseRightDown;

                    if (textBoxtabItemOBJ_MouseRightUp.Text != selection.MouseRightUp.Code)
                        textBoxtabItemOBJ_MouseRightUp.Text = selection.MouseRightUp.Code;
                    tabItemOBJ_MouseRightUp.Tag = selection.MouseRightUp;

                    if (textBoxtabItemOBJ_MouseUp.Text != selection.MouseUp.Code)
                        textBoxtabItemOBJ_MouseUp.Text = selection.MouseUp.Code;
                    tabItemOBJ_MouseUp.Tag = selection.MouseUp;

                    if (textBoxtabItemOBJ_MouseWhile.Text != selection.MouseWhile.Code)
                        textBoxtabItemOBJ_MouseWhile.Text = selection.MouseWhile.Code;
                    tabItemOBJ_MouseWhile.Tag = selection.MouseWhile;

                    // Only combo boxes and list boxes own a SelectionChanged script; for other
                    // objects that editor keeps whatever it last showed.
                    if (selection is GComboBox)
                    {
                        textBoxtabItemOBJ_SelectionChanged.Text = ((GComboBox)selection).SelectionChanged.Code;
                        tabItemOBJ_SelectionChanged.Tag = ((GComboBox)selection).SelectionChanged;
                    }
                    if (selection is GListBox)
                    {
                        textBoxtabItemOBJ_SelectionChanged.Text = ((GListBox)selection).SelectionChanged.Code;
                        tabItemOBJ_SelectionChanged.Tag = ((GListBox)selection).SelectionChanged;
                    }

                    // Freshly loaded scripts are shown as valid; the ScriptOkStyle brush comes
                    // from application resources, and if it is missing TryFindResource gives null
                    // and the border has no brush.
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

                    if (selection is GComboBox || selection is GListBox)
                    {
                        textBoxtabItemOBJ_SelectionChanged.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
                        textBoxtabItemOBJ_SelectionChanged.BorderThickness = new Thickness(1);
                    }

                    // Handlers are registered on every display that gets past the early return, so
                    // each script's changes reach its editor.
                    selection.MouseDoubleClick.RegisterOnPropertyChanged(MouseDoubleClick_PropertyChanged);
                    selection.MouseDown.RegisterOnPropertyChanged(MouseDown_PropertyChanged);
                    selection.MouseRightDown.RegisterOnPropertyChanged(MouseRightDown_PropertyChanged);
                    selection.MouseRightUp.RegisterOnPropertyChanged(MouseRightUp_PropertyChanged);
                    selection.MouseUp.RegisterOnPropertyChanged(MouseUp_PropertyChanged);
                    selection.MouseWhile.RegisterOnPropertyChanged(MouseWhile_PropertyChanged);

                    if (selection is GComboBox)
                        ((GComboBox)selection).SelectionChanged.RegisterOnPropertyChanged(SelectionChanged_PropertyChanged);
                    if (selection is GListBox)
                        ((GListBox)selection).SelectionChanged.RegisterOnPropertyChanged(SelectionChanged_PropertyChanged);

                    RefreshTabIcons();

                    // After a text-driven refresh the MouseUp tab is brought forward.
                    if (isTextChanging)
                        tabItemOBJ_MouseUp.IsSelected = true;
                }
            }

            // Both flags are reset on every path that reaches the end, so the next call behaves as
            // a normal selection with focus.
            changeFocusToScript = true;
            isTextChanging = false;
        }
#endif

        private void OnTabMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnScriptDrag(object sender, DragEventArgs e)
        {
            isFocusPending = true;
        }

#if false // repeat of ScriptObject.7.xaml.cs
        /// <summary>
        /// After a save, the scripts are reloaded from the current selection, whether it is a
        /// graphic object or a view, so the editors match the saved state.
        /// </summary>
        public void UpdateSave(object sender)
        {
            if (CurrentSelection is IGraphicObject)
                ReloadScripts((IGraphicObject)CurrentSelection, null);
            else if (CurrentSelection is GView)
                ReloadScripts(null, (GView)CurrentSelection);

            // Only objects with actions have script tabs whose icon reflects content, so only then
            // is the selected tab's icon updated.
            if (CurrentSelection is AbstractGObjectWithAction)
                UpdateTabIcon(tabControl1.SelectedItem as TabItem);
        }
#endif
    }
}
