using Graphics.Objects;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using SYROZA.SymbolFactory.API;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;

namespace Graphics
{
	/// <summary>
	/// Interaction logic for ScriptObject.xaml
	/// </summary>
	public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, INotifyPropertyChanged, IDisposable
	{
		#region Clipboard / ContextMenu

		void OnEditorMouseUp2(object? sender, MouseButtonEventArgs e)
		{
			// Setzt die Caretposition an die Position der Maus
			// Dies bewirkt, dass der Rechtsklick an der söben Stelle passiert wie der Linksklick und somit der ContextMenu dann angezeigt wird
			if (ContextMenu == null)
				BuildContextMenu();
			// The menu is built before this check, so it exists even when no script editor is
			// loaded yet.
			if (SelectedTextEditor == null)
				return;

			// Moving the caret to the mouse point makes a right-click act at the same place a
			// left-click would.
			TextViewPosition? pos = SelectedTextEditor.GetPositionFromPoint(e.GetPosition(SelectedTextEditor));
			if (pos.HasValue)
				SelectedTextEditor.TextArea.Caret.Position = pos.Value;
		}

		void OnCompletionMouseDown(object? sender, MouseButtonEventArgs e)
		{
			if (completionWindow == null)
				return;

			// A click on an entry can land on the Border around its ContentPresenter or on the
			// TextBlock inside it; both cases insert the entry.
			if (e.MouseDevice.DirectlyOver is Decorator && ((Decorator)e.MouseDevice.DirectlyOver).Child is ContentPresenter)
			{
				// The cast to Border assumes that the Decorator found here is a Border.
				if (((ContentPresenter)((Border)e.MouseDevice.DirectlyOver).Child).Content is WPFHelpers.MyCompletionData) //ContentPresenter = Border
				{
					completionWindow.CompletionList.RequestInsertion(e);
				}
			}

			if (e.MouseDevice.DirectlyOver is TextBlock) //Completion Item
				completionWindow.CompletionList.RequestInsertion(e);
		}

#if false // repeat of ScriptObject.3.xaml.cs
		/// <summary>
		/// Initializes the Clipboard/ContextMenu
		/// </summary>
		private void BuildContextMenu()
		{
			ContextMenu = new ContextMenu();

			AddMenuItem(ContextMenu!, StringTable.GView_ContextMenuItem_Cut, OnCutClicked);

			AddMenuItem(ContextMenu!, StringTable.GView_ContextMenuItem_Copy, OnCopyClicked);

			AddMenuItem(ContextMenu!, StringTable.GView_ContextMenuItem_Paste, OnPasteClicked);

			ContextMenu!.Opened += OnContextMenuOpened;

			// Uses the control's own ContextMenuOpening, which fires before the menu's Opened
			// event.
			ContextMenuOpening += contextmenuOpening;
		}
#endif

		private void OnContextMenuOpened(object sender, RoutedEventArgs e)
		{
			// Opening the menu moves or clears the editor selection; this puts back the start and
			// length saved in contextmenuOpening, so Cut and Copy act on what was selected before
			// the right-click.
			SelectedTextEditor!.SelectionStart = caretPosition;
			SelectedTextEditor!.SelectionLength = savedSelectionLength;
		}

		private void contextmenuOpening(object? sender, ContextMenuEventArgs e)
		{
			// Runs before the menu opens and captures the selection while it is still intact;
			// OnContextMenuOpened depends on these two values.
			if (SelectedTextEditor == null)
			{
				e.Handled = true;
				return;
			}
			caretPosition = SelectedTextEditor!.SelectionStart;
			savedSelectionLength = SelectedTextEditor!.SelectionLength;
		}

		private MenuItem AddMenuItem(ContextMenu cm, string name, RoutedEventHandler c)
		{
			var mi = new MenuItem();
			// Spaces are removed because a WPF element Name cannot contain them.
			mi.Name = name.Replace(" ", "");
			mi.Header = name;

			mi.Click += c;
			cm.Items.Add(mi);
			return mi;
		}

#if false // repeat of ScriptObject.3.xaml.cs
		/// <summary>
		/// Gets the first loaded script TextEditor, or null if none is loaded
		/// </summary>
		public TextEditor? SelectedTextEditor
		{
			// Editors are checked in a fixed order, and the first loaded one wins, so only one
			// tab's editor should be loaded at a time.
			get
			{
				if (textBoxtabItemSCR_OnOpen.IsLoaded)
					return textBoxtabItemSCR_OnOpen;

				if (textBoxtabItemSCR_OnClose.IsLoaded)
					return textBoxtabItemSCR_OnClose;

				if (textBoxtabItemSCR_OnWhile.IsLoaded)
					return textBoxtabItemSCR_OnWhile;

				if (textBoxtabItemOBJ_MouseDown.IsLoaded)
					return textBoxtabItemOBJ_MouseDown;

				if (textBoxtabItemOBJ_MouseDoubleClick.IsLoaded)
					return textBoxtabItemOBJ_MouseDoubleClick;

				if (textBoxtabItemOBJ_MouseRightDown.IsLoaded)
					return textBoxtabItemOBJ_MouseRightDown;

				if (textBoxtabItemOBJ_MouseRightUp.IsLoaded)
					return textBoxtabItemOBJ_MouseRightUp;

				if (textBoxtabItemOBJ_MouseUp.IsLoaded)
					return textBoxtabItemOBJ_MouseUp;

				if (textBoxtabItemOBJ_MouseWhile.IsLoaded)
					return textBoxtabItemOBJ_MouseWhile;

				if (textBoxtabItemOBJ_SelectionChanged.IsLoaded)
					return textBoxtabItemOBJ_SelectionChanged;

				return null;
			}
		}

		/// <summary>
		/// The Click-Event of the Cut-Menu-Item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCutClicked(object sender, RoutedEventArgs e)
		{
			SelectedTextEditor!.Cut();
		}

		/// <summary>
		/// The Click-Event of the Copy-Menu-Item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCopyClicked(object sender, RoutedEventArgs e)
		{
			SelectedTextEditor!.Copy();
		}

		/// <summary>
		/// The Click-Event of the Paste-Menu-Item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPasteClicked(object sender, RoutedEventArgs e)
		{
			SelectedTextEditor!.Paste();
		}
#endif

		#endregion

#if false // repeat of ScriptObject.3.xaml.cs
		/// <summary>
		/// Reloads the scripts for the given object
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="view"></param>
		public void ReloadScripts(IGraphicObject obj, GView? view)
		{
			selectedObject = null;

			// DisplayGraphicObject and DisplayViewObject may change canFireSelectionChangedFlag;
			// it is saved here and put back afterwards so a reload leaves the flag as it was.
			bool lockEvents = canFireSelectionChangedFlag;

			//Display object
			if (obj is AbstractGObject)
				DisplayGraphicObject(obj, true);
			else if (view != null)
				DisplayViewObject(view);

			canFireSelectionChangedFlag = lockEvents;
		}
#endif
	}
}
