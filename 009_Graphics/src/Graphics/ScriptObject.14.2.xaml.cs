/*
 * Builds this control's interface in code as a tab control of ten identical script-editing tabs.
 * InitializeComponent runs only once and subscribes focus and key handlers on the control and the
 * tab control. It calls CreateScriptTab once per tab, and the out parameters fill each tab's
 * border, editor and text-block fields. The tabs are then named and added in a fixed order, and
 * the tab control becomes Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ICSharpCode.AvalonEdit;

namespace Graphics
{
	public partial class ScriptObject : UserControl
	{
		/// <summary>
		/// Set to this in InitializeComponent, so it refers to the control itself.
		/// </summary>
		internal ScriptObject theView;
		internal TabControl tabControl1;

		internal TabItem tabItemSCR_OnOpen;
		internal Border borderOnOpen;
		internal TextEditor textBoxtabItemSCR_OnOpen;
		internal TextBlock m_oTextLine_OnOpen;

		internal TabItem tabItemSCR_OnWhile;
		internal Border borderWhile;
		internal TextEditor textBoxtabItemSCR_OnWhile;
		internal TextBlock m_oTextLine_OnWhile;

		internal TabItem tabItemSCR_OnClose;
		internal Border borderClose;
		internal TextEditor textBoxtabItemSCR_OnClose;
		internal TextBlock m_oTextLine_OnClose;

		internal TabItem tabItemOBJ_MouseUp;
		internal Border borderMouseUp;
		internal TextEditor textBoxtabItemOBJ_MouseUp;
		internal TextBlock m_oTextLine_MouseUp;

		internal TabItem tabItemOBJ_MouseDown;
		internal Border borderMouseDown;
		internal TextEditor textBoxtabItemOBJ_MouseDown;
		internal TextBlock m_oTextLine_MouseDown;

		internal TabItem tabItemOBJ_MouseWhile;
		internal Border borderMouseWhile;
		internal TextEditor textBoxtabItemOBJ_MouseWhile;
		internal TextBlock m_oTextLine_MouseWhile;

		internal TabItem tabItemOBJ_MouseRightUp;
		internal Border borderMouseRightUp;
		internal TextEditor textBoxtabItemOBJ_MouseRightUp;
		internal TextBlock m_oTextLine_MouseRightUp;

		internal TabItem tabItemOBJ_MouseRightDown;
		internal Border borderRightDown;
		internal TextEditor textBoxtabItemOBJ_MouseRightDown;
		internal TextBlock m_oTextLine_MouseRightDown;

		internal TabItem tabItemOBJ_MouseDblClick;
		internal Border borderDoubleClick;
		internal TextEditor textBoxtabItemOBJ_MouseDoubleClick;
		internal TextBlock m_oTextLine_MouseDoubleClick;

		internal TabItem tabItemOBJ_SelectionChanged;
		internal Border borderSelectionChanged;
		internal TextEditor textBoxtabItemOBJ_SelectionChanged;
		internal TextBlock m_oTextLine_SelectionChenged;

		/// <summary>
		/// Makes a repeat call to InitializeComponent return at once, so the tabs are not rebuilt
		/// and the handlers are not subscribed a second time.
		/// </summary>
		private bool contentLoaded;

		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}
			contentLoaded = true;

			theView = this;
			theView.PreviewGotKeyboardFocus += RefreshAutoCompleteScreenTags;

			tabControl1 = new TabControl();
			tabControl1.PreviewKeyDown += HandleControlKeyDown;
			tabControl1.SelectionChanged += OnTabSelectionChanged;

			tabItemSCR_OnOpen = CreateScriptTab(out borderOnOpen, out textBoxtabItemSCR_OnOpen, out m_oTextLine_OnOpen);
			tabItemSCR_OnWhile = CreateScriptTab(out borderWhile, out textBoxtabItemSCR_OnWhile, out m_oTextLine_OnWhile);
			tabItemSCR_OnClose = CreateScriptTab(out borderClose, out textBoxtabItemSCR_OnClose, out m_oTextLine_OnClose);
			tabItemOBJ_MouseUp = CreateScriptTab(out borderMouseUp, out textBoxtabItemOBJ_MouseUp, out m_oTextLine_MouseUp);
			tabItemOBJ_MouseDown = CreateScriptTab(out borderMouseDown, out textBoxtabItemOBJ_MouseDown, out m_oTextLine_MouseDown);
			tabItemOBJ_MouseWhile = CreateScriptTab(out borderMouseWhile, out textBoxtabItemOBJ_MouseWhile, out m_oTextLine_MouseWhile);
			tabItemOBJ_MouseRightUp = CreateScriptTab(out borderMouseRightUp, out textBoxtabItemOBJ_MouseRightUp, out m_oTextLine_MouseRightUp);
			tabItemOBJ_MouseRightDown = CreateScriptTab(out borderRightDown, out textBoxtabItemOBJ_MouseRightDown, out m_oTextLine_MouseRightDown);
			tabItemOBJ_MouseDblClick = CreateScriptTab(out borderDoubleClick, out textBoxtabItemOBJ_MouseDoubleClick, out m_oTextLine_MouseDoubleClick);
			tabItemOBJ_SelectionChanged = CreateScriptTab(out borderSelectionChanged, out textBoxtabItemOBJ_SelectionChanged, out m_oTextLine_SelectionChenged);

			tabItemSCR_OnOpen.Name = "tabItemSCR_OnOpen";
			tabItemSCR_OnWhile.Name = "tabItemSCR_OnWhile";
			tabItemSCR_OnClose.Name = "tabItemSCR_OnClose";
			tabItemOBJ_MouseUp.Name = "tabItemOBJ_MouseUp";
			tabItemOBJ_MouseDown.Name = "tabItemOBJ_MouseDown";
			tabItemOBJ_MouseWhile.Name = "tabItemOBJ_MouseWhile";
			tabItemOBJ_MouseRightUp.Name = "tabItemOBJ_MouseRightUp";
			tabItemOBJ_MouseRightDown.Name = "tabItemOBJ_MouseRightDown";
			tabItemOBJ_MouseDblClick.Name = "tabItemOBJ_MouseDblClick";
			tabItemOBJ_SelectionChanged.Name = "tabItemOBJ_SelectionChanged";
			textBoxtabItemSCR_OnOpen.Name = "textBoxtabItemSCR_OnOpen";
			textBoxtabItemSCR_OnWhile.Name = "textBoxtabItemSCR_OnWhile";
			textBoxtabItemSCR_OnClose.Name = "textBoxtabItemSCR_OnClose";
			textBoxtabItemOBJ_MouseUp.Name = "textBoxtabItemOBJ_MouseUp";
			textBoxtabItemOBJ_MouseDown.Name = "textBoxtabItemOBJ_MouseDown";
			textBoxtabItemOBJ_MouseWhile.Name = "textBoxtabItemOBJ_MouseWhile";
			textBoxtabItemOBJ_MouseRightUp.Name = "textBoxtabItemOBJ_MouseRightUp";
			textBoxtabItemOBJ_MouseRightDown.Name = "textBoxtabItemOBJ_MouseRightDown";
			textBoxtabItemOBJ_MouseDoubleClick.Name = "textBoxtabItemOBJ_MouseDoubleClick";
			textBoxtabItemOBJ_SelectionChanged.Name = "textBoxtabItemOBJ_SelectionChanged";

			tabControl1.Items.Add(tabItemSCR_OnOpen);
			tabControl1.Items.Add(tabItemSCR_OnWhile);
			tabControl1.Items.Add(tabItemSCR_OnClose);
			tabControl1.Items.Add(tabItemOBJ_MouseUp);
			tabControl1.Items.Add(tabItemOBJ_MouseDown);
			tabControl1.Items.Add(tabItemOBJ_MouseWhile);
			tabControl1.Items.Add(tabItemOBJ_MouseRightUp);
			tabControl1.Items.Add(tabItemOBJ_MouseRightDown);
			tabControl1.Items.Add(tabItemOBJ_MouseDblClick);
			tabControl1.Items.Add(tabItemOBJ_SelectionChanged);

			Content = tabControl1;
		}

		/// <summary>
		/// Puts the editor, inside its border, in the star-height first row of a three-row grid,
		/// which takes whatever height is left. The text block and the button sit in auto-height
		/// rows sized to their content.
		/// </summary>
		private TabItem CreateScriptTab(out Border border, out TextEditor editor, out TextBlock textLine)
		{
			// Each of the ten editors gets the same five handlers, so a handler learns which
			// editor raised an event only from the sender.
			editor = new TextEditor();
			editor.LostKeyboardFocus += UpdateEditingMarker;
			editor.GotFocus += ShowEditingMarker;
			editor.KeyUp += OnEditorKeyUp;
			editor.PreviewKeyDown += OnEditorKeyDown;
			editor.TextChanged += OnEditorTextChanged;

			border = new Border();
			border.Child = editor;

			textLine = new TextBlock();

			// The button is not passed out, so no field holds it; its Click subscription is its
			// only link.
			Button logButton = new Button();
			logButton.Click += FocusEngineeringLog;

			Grid grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			Grid.SetRow(border, 0);
			Grid.SetRow(textLine, 1);
			Grid.SetRow(logButton, 2);
			grid.Children.Add(border);
			grid.Children.Add(textLine);
			grid.Children.Add(logButton);

			TabItem tab = new TabItem();
			tab.Content = grid;
			return tab;
		}
	}
}
