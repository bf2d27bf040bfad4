using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects;
using ICSharpCode.AvalonEdit;

namespace Graphics
{
    /// <summary>
    /// The script editor's members its pieces use and none declares, written from those pieces and the
    /// members beside them: an object's scripts loaded into the editor tabs, the handlers
    /// that follow a script changed elsewhere (undo, the property grid) as MouseWhile_PropertyChanged
    /// and GView.15's screen-script handlers do.
    /// </summary>
    public partial class ScriptObject
    {
        // Set when the script that lost the focus did not validate.
        private bool hasScriptErrors;

        /// <summary>
        /// The tabs the Tab key moves through: those shown.
        /// </summary>
        private static class TabVisibilityFilter
        {
            internal static readonly Func<TabItem, bool> IsVisibleTab = tab => tab.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Loads the mouse scripts of an object (and the selection script of a combo or list box) into
        /// their tabs, each tab holding its script as Tag, then shows the object's tabs.
        /// </summary>
        private void LoadObjectScripts(AbstractGObjectWithAction graphicObject, bool setFocus)
        {
            LoadScript(tabItemOBJ_MouseUp, textBoxtabItemOBJ_MouseUp, graphicObject.MouseUp);
            LoadScript(tabItemOBJ_MouseDown, textBoxtabItemOBJ_MouseDown, graphicObject.MouseDown);
            LoadScript(tabItemOBJ_MouseWhile, textBoxtabItemOBJ_MouseWhile, graphicObject.MouseWhile);
            LoadScript(tabItemOBJ_MouseRightUp, textBoxtabItemOBJ_MouseRightUp, graphicObject.MouseRightUp);
            LoadScript(tabItemOBJ_MouseRightDown, textBoxtabItemOBJ_MouseRightDown, graphicObject.MouseRightDown);
            tabItemOBJ_MouseDblClick.Tag = graphicObject.MouseDoubleClick;
            if (graphicObject is GComboBox comboBox)
                LoadScript(tabItemOBJ_SelectionChanged, textBoxtabItemOBJ_SelectionChanged, comboBox.SelectionChanged);
            else if (graphicObject is GListBox listBox)
                LoadScript(tabItemOBJ_SelectionChanged, textBoxtabItemOBJ_SelectionChanged, listBox.SelectionChanged);

            selectedObject = graphicObject;
            UpdateEditorState(graphicObject, setFocus);
        }

        private static void LoadScript(TabItem tab, TextEditor editor, GLogic logic)
        {
            tab.Tag = logic;
            if (logic == null)
                return;
            if (editor.Text != logic.Code)
                editor.Text = logic.Code;
            editor.BorderBrush = (Brush)Application.Current?.TryFindResource("ScriptOkStyle");
            editor.BorderThickness = new Thickness(1);
        }

        /// <summary>
        /// A script changed outside its editor: the editor shows its code, the tab its error marker,
        /// and the tab comes to the front (a change of HasError alone does nothing).
        /// </summary>
        private void ShowChangedScript(object sender, PropertyChangedEventArgs e, TabItem tab, TextEditor editor)
        {
            if (e.PropertyName == "HasError")
                return;
            GLogic logic = sender as GLogic;
            if (logic == null)
                return;
            if (editor.Text != logic.Code)
                editor.Text = logic.Code;
            if (logic.CanCompile)
                SetTabErrorIcon(tab, logic.HasError);
            tabControl1.SelectedItem = tab;
        }

        public void MouseUp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemOBJ_MouseUp, textBoxtabItemOBJ_MouseUp);
        }

        public void MouseDown_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemOBJ_MouseDown, textBoxtabItemOBJ_MouseDown);
        }

        public void MouseRightUp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemOBJ_MouseRightUp, textBoxtabItemOBJ_MouseRightUp);
        }

        public void MouseRightDown_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemOBJ_MouseRightDown, textBoxtabItemOBJ_MouseRightDown);
        }

        public void MouseDblClick_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemOBJ_MouseDblClick, textBoxtabItemOBJ_MouseDoubleClick);
        }

        public void SelectionChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemOBJ_SelectionChanged, textBoxtabItemOBJ_SelectionChanged);
        }

        private void OnOpenScriptPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemSCR_OnOpen, textBoxtabItemSCR_OnOpen);
        }

        private void OnWhileScriptPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemSCR_OnWhile, textBoxtabItemSCR_OnWhile);
        }

        private void OnCloseScriptPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowChangedScript(sender, e, tabItemSCR_OnClose, textBoxtabItemSCR_OnClose);
        }

        public void textBoxtabItemOBJ_SelectionChanged_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemOBJ_SelectionChanged.Focus();
        }
    }
}
