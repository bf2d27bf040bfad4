/*
 * Binds the elements declared in this control's XAML to its fields and hooks their events as the
 * WPF loader reports each element through Connect. Ten tabs, one per script event from OnOpen
 * through SelectionChanged, each take five consecutive connection IDs in a fixed order: tab item,
 * border, text editor, status text block, button. So IDs 3–7 belong to OnOpen and IDs 48–52 to
 * SelectionChanged. Every text editor goes through AttachEditorHandlers, so all ten share one set
 * of focus, key and text handlers and differ only in which editor raises them.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using ICSharpCode.AvalonEdit;

namespace Graphics
{
    public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, INotifyPropertyChanged, IDisposable, IComponentConnector
    {
        /// <summary>
        /// The WPF loader calls this once per connection ID while the XAML loads. Each cast assumes
        /// the element behind that ID has the matching type; a mismatch throws InvalidCastException
        /// during loading.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    // ID 1 is the control's own root element, so theView ends up referring to this
                    // instance. PreviewGotKeyboardFocus tunnels down from the root, so
                    // RefreshAutoCompleteScreenTags runs before any editor inside receives
                    // keyboard focus.
                    theView = (ScriptObject)target;
                    theView.PreviewGotKeyboardFocus += RefreshAutoCompleteScreenTags;
                    break;
                case 2:
                    tabControl1 = (TabControl)target;
                    // PreviewKeyDown tunnels, so the tab control sees each key before an editor
                    // inside it does. HandleControlKeyDown therefore runs ahead of
                    // HandleEditorKeyDown and can mark the key handled first.
                    tabControl1.PreviewKeyDown += HandleControlKeyDown;
                    tabControl1.SelectionChanged += OnTabSelectionChanged;
                    break;
                case 3:
                    // Tab item, border, editor, text block and button arrive in this order for
                    // every tab, so adding a tab in the XAML shifts every later ID by five.
                    tabItemSCR_OnOpen = (TabItem)target;
                    break;
                case 4:
                    borderOnOpen = (Border)target;
                    break;
                case 5:
                    textBoxtabItemSCR_OnOpen = (TextEditor)target;
                    // Handlers are attached right after the field is set, so the editor is wired
                    // before any of its events can fire.
                    AttachEditorHandlers(textBoxtabItemSCR_OnOpen);
                    break;
                case 6:
                    m_oTextLine_OnOpen = (TextBlock)target;
                    break;
                case 7:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 8:
                    tabItemSCR_OnWhile = (TabItem)target;
                    break;
                case 9:
                    borderWhile = (Border)target;
                    break;
                case 10:
                    textBoxtabItemSCR_OnWhile = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemSCR_OnWhile);
                    break;
                case 11:
                    m_oTextLine_OnWhile = (TextBlock)target;
                    break;
                case 12:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 13:
                    tabItemSCR_OnClose = (TabItem)target;
                    break;
                case 14:
                    borderClose = (Border)target;
                    break;
                case 15:
                    textBoxtabItemSCR_OnClose = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemSCR_OnClose);
                    break;
                case 16:
                    m_oTextLine_OnClose = (TextBlock)target;
                    break;
                case 17:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 18:
                    // IDs 18–22 begin the mouse-event tabs, which use the same five-element layout
                    // as the open, while and close tabs above.
                    tabItemOBJ_MouseUp = (TabItem)target;
                    break;
                case 19:
                    borderMouseUp = (Border)target;
                    break;
                case 20:
                    textBoxtabItemOBJ_MouseUp = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemOBJ_MouseUp);
                    break;
                case 21:
                    m_oTextLine_MouseUp = (TextBlock)target;
                    break;
                case 22:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 23:
                    tabItemOBJ_MouseDown = (TabItem)target;
                    break;
                case 24:
                    borderMouseDown = (Border)target;
                    break;
                case 25:
                    textBoxtabItemOBJ_MouseDown = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemOBJ_MouseDown);
                    break;
                case 26:
                    m_oTextLine_MouseDown = (TextBlock)target;
                    break;
                case 27:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 28:
                    tabItemOBJ_MouseWhile = (TabItem)target;
                    break;
                case 29:
                    borderMouseWhile = (Border)target;
                    break;
                case 30:
                    textBoxtabItemOBJ_MouseWhile = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemOBJ_MouseWhile);
                    break;
                case 31:
                    m_oTextLine_MouseWhile = (TextBlock)target;
                    break;
                case 32:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 33:
                    tabItemOBJ_MouseRightUp = (TabItem)target;
                    break;
                case 34:
                    borderMouseRightUp = (Border)target;
                    break;
                case 35:
                    // Like every editor here, this one gets the same shared handlers as the
                    // others.
                    textBoxtabItemOBJ_MouseRightUp = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemOBJ_MouseRightUp);
                    break;
                case 36:
                    m_oTextLine_MouseRightUp = (TextBlock)target;
                    break;
                case 37:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 38:
                    tabItemOBJ_MouseRightDown = (TabItem)target;
                    break;
                case 39:
                    borderRightDown = (Border)target;
                    break;
                case 40:
                    textBoxtabItemOBJ_MouseRightDown = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemOBJ_MouseRightDown);
                    break;
                case 41:
                    m_oTextLine_MouseRightDown = (TextBlock)target;
                    break;
                case 42:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 43:
                    tabItemOBJ_MouseDblClick = (TabItem)target;
                    break;
                case 44:
                    borderDoubleClick = (Border)target;
                    break;
                case 45:
                    textBoxtabItemOBJ_MouseDoubleClick = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemOBJ_MouseDoubleClick);
                    break;
                case 46:
                    m_oTextLine_MouseDoubleClick = (TextBlock)target;
                    break;
                case 47:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                case 48:
                    tabItemOBJ_SelectionChanged = (TabItem)target;
                    break;
                case 49:
                    borderSelectionChanged = (Border)target;
                    break;
                case 50:
                    // The last tab's editor uses ID 50; its text block and button follow at 51 and
                    // 52.
                    textBoxtabItemOBJ_SelectionChanged = (TextEditor)target;
                    AttachEditorHandlers(textBoxtabItemOBJ_SelectionChanged);
                    break;
                case 51:
                    m_oTextLine_SelectionChenged = (TextBlock)target;
                    break;
                case 52:
                    ((Button)target).Click += FocusDockableContents;
                    break;
                default:
                    // Any ID outside 1–52 lands here and sets contentLoaded instead of binding an
                    // element.
                    contentLoaded = true;
                    break;
            }
        }

        /// <summary>
        /// Subscribes with +=, so calling this twice for one editor makes each handler run twice
        /// per event.
        /// </summary>
        private void AttachEditorHandlers(TextEditor editor)
        {
            // The marker is shown on GotFocus and updated on LostKeyboardFocus, so it follows the
            // editor as it gains and loses focus.
            editor.LostKeyboardFocus += UpdateEditingMarker;
            editor.GotFocus += ShowEditingMarker;
            // KeyUp goes to HandleTabKeyDown while PreviewKeyDown goes to HandleEditorKeyDown. A
            // single key press therefore reaches this editor's handlers twice: once before the
            // editor processes the key, and again when the key is released.
            editor.KeyUp += HandleTabKeyDown;
            editor.PreviewKeyDown += HandleEditorKeyDown;
            // One OnEditorTextChanged handler serves all ten editors, so it must use its sender to
            // tell which script changed.
            editor.TextChanged += OnEditorTextChanged;
        }
    }
}
