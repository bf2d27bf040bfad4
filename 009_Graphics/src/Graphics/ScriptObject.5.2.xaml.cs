using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Graphics.Objects;
using System.Linq;
using ICSharpCode.AvalonEdit;
using WPFHelpers;
namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
        void UpdateEventLine(TextEditor editor, bool resetToFirstLine)
        {
            if (editor != null)
            {
                // The event name is the part of the editor's name after the first underscore. If
                // the name has no underscore, IndexOf returns -1 and the whole name is used, which
                // matches no branch.
                string eventName = editor.Name.Substring(editor.Name.IndexOf('_') + 1);
                int line;

                // A reset shows line 1 whatever the caret position is.
                if (resetToFirstLine)
                    line = 1;
                else
                    line = GetCaretLineNumber(editor);

                string lineString = line.ToString();

                if (eventName == "OnOpen")
                {
                    m_oTextLine_OnOpen.Text = lineString;
                }
                else if (eventName == "OnClose")
                {
                    m_oTextLine_OnClose.Text = lineString;
                }
                else if (eventName == "OnWhile")
                {
                    m_oTextLine_OnWhile.Text = lineString;
                }
                else if (eventName == "MouseUp")
                {
                    m_oTextLine_MouseUp.Text = lineString;
                }
                else if (eventName == "MouseDown")
                {
                    m_oTextLine_MouseDown.Text = lineString;
                }
                else if (eventName == "MouseWhile")
                {
                    m_oTextLine_MouseWhile.Text = lineString;
                }
                else if (eventName == "MouseRightUp")
                {
                    m_oTextLine_MouseRightUp.Text = lineString;
                }
                else if (eventName == "MouseRightDown")
                {
                    m_oTextLine_MouseRightDown.Text = lineString;
                }
                else if (eventName == "MouseDoubleClick")
                {
                    m_oTextLine_MouseDoubleClick.Text = lineString;
                }
                else if (eventName == "SelectionChanged")
                {
                    m_oTextLine_SelectionChenged.Text = lineString;
                }
            }
        }

#if false // repeat of ScriptObject.5.xaml.cs
        private int GetCaretLineNumber(TextEditor editor)
        {
            // CaretOffset is a character offset, so it is turned into the one-based number of the
            // line that holds it.
            return editor.Document.GetLineByOffset(editor.CaretOffset).LineNumber;
        }
#endif

        /// <summary>
        /// One-shot check. It returns true at most once for each pending request and clears the
        /// flag, so a second call returns false until a new request is made.
        /// </summary>
        private bool ConsumeFocusRequest()
        {
            if (!focusPending)
                return false;

            focusPending = false;
            return true;
        }

#if false // repeat of ScriptObject.5.xaml.cs
        public void textBoxtabItemOBJ_MouseUp_Loaded(object sender, RoutedEventArgs e)
        {
            // One load is skipped while highlighting is in progress, and the flag is cleared
            // there, so focus does not move away from the highlighted text.
            if (!isHighLighting)
            {
                textBoxtabItemOBJ_MouseUp.Focus();
            }
            else
            {
                isHighLighting = false;
            }
        }
        public void textBoxtabItemOBJ_MouseRightUp_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemOBJ_MouseRightUp.Focus();
        }
        public void textBoxtabItemOBJ_MouseRightDown_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemOBJ_MouseRightDown.Focus();
        }
        public void textBoxtabItemOBJ_MouseDown_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemOBJ_MouseDown.Focus();
        }
        public void textBoxtabItemOBJ_MouseDoubleClick_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemOBJ_MouseDoubleClick.Focus();
        }
        public void textBoxtabItemOBJ_MouseWhile_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemOBJ_MouseWhile.Focus();
        }
        public void textBoxtabItemSCR_OnOpen_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemSCR_OnOpen.Focus();
        }
        public void textBoxtabItemSCR_OnClose_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemSCR_OnClose.Focus();
        }
        public void textBoxtabItemSCR_OnWhile_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxtabItemSCR_OnWhile.Focus();
        }
        /// <summary>
        /// The selected close or cyclic tab gets focus; otherwise the open script does. An editor
        /// that is not loaded yet cannot take focus, so focus waits for its Loaded event.
        /// </summary>
        public void InitializeGViewFocusedTextArea()
        {
        bool focusOnOpen = true;
        if (tabItemSCR_OnClose.IsSelected)
        {
            if (!textBoxtabItemSCR_OnClose.IsLoaded)
            {
                // The handler is added each time this runs before the editor loads, so repeated
                // calls attach it more than once.
                textBoxtabItemSCR_OnClose.Loaded += textBoxtabItemSCR_OnClose_Loaded;
            }
            else
            {
                textBoxtabItemSCR_OnClose.Focus();
            }
            focusOnOpen = false;
        }
        else if (tabItemSCR_OnWhile.IsSelected)
        {
            if (!textBoxtabItemSCR_OnWhile.IsLoaded)
            {
                textBoxtabItemSCR_OnWhile.Loaded += textBoxtabItemSCR_OnWhile_Loaded;
            }
            else
            {
                textBoxtabItemSCR_OnWhile.Focus();
            }
            focusOnOpen = false;
        }
        if (focusOnOpen)
        {
            if (textBoxtabItemSCR_OnOpen.IsLoaded)
            {
                textBoxtabItemSCR_OnOpen.Focus();
            }
            else
            {
                textBoxtabItemSCR_OnOpen.Loaded += textBoxtabItemSCR_OnOpen_Loaded;
            }
        }
            return;
        }

        public bool ChangeFocusToScript
        {
            get => changeFocusToScript; set
            {
                changeFocusToScript = value;
            }
        }
#endif

        internal void RefreshScriptView(object sender, bool isSelected)
        {
            bool _canFire;

            if (sender is IGraphicObject)
            {
                ChangeFocusToScript = isSelected;

                // Save the selection-changed flag before displaying and restore it after, so a
                // flag change made while the object is shown does not stay in effect once this
                // refresh ends.
                _canFire = canFireSelectionChangedFlag;
                DisplayGraphicObject(sender as IGraphicObject, false);
                canFireSelectionChangedFlag = _canFire;

                // Focus moves to the script only while the display runs with the selection state.
                // It is set back to true afterwards, so later displays move focus again.
                ChangeFocusToScript = true;
            }
            else if (sender is GView)
            {
                _canFire = canFireSelectionChangedFlag;
                DisplayViewObject(sender as GView);
                canFireSelectionChangedFlag = _canFire;

                // When no object is selected and the view is empty, the tabs are left as they are.
                // A user-object document captures the graph tab state; other documents update the
                // script tabs.
                if (((GView)sender).SelectedObjects.Count == 0)
                {
                    if (((GView)sender).GraphicObjects.Count > 0)
                    {
                        ResetObjectTabs();

                        // The document is checked for null before the cast to GDocument, so a view
                        // with no document takes the script-tab path.
                        if (((GView)sender).Document != null && ((GDocument)((GView)sender).Document).IsUserObject)
                        {
                            CaptureGraphTabState();
                        }
                        else
                        {
                            UpdateScriptTabs();
                        }
                    }
                }
                else
                {
                    ResetObjectTabs();
                    CaptureGraphTabState();
                }

                // This query is deferred, so the tabs are filtered again each time filteredTabs is
                // enumerated, not at assignment.
                filteredTabs = tabControl1.Items.Cast<TabItem>().Where(TabVisibilityFilter.IsVisibleTab);
            }

            Visibility_Validate = Validate_Script_Visibility();
        }
    }
}
