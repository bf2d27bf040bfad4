/*
 * Keeps the script editor panel's line indicators, tab visibility and keyboard focus in step with
 * the graphic object or view being shown. UpdateLineText takes the part of an editor's name after
 * the first underscore and uses it to pick the matching line-number text block. RefreshViewState
 * redisplays an object or a view while keeping allowEditing unchanged across the display call. The
 * focus helpers focus an editor that is already loaded, or attach a Loaded handler that focuses it
 * later.
 */
using Graphics.Objects;
using ICSharpCode.AvalonEdit;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics
{
	public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
	{
		private void UpdateLineText(TextEditor TBox, bool iscurrent)
		{
			if (TBox == null)
			{
				return;
			}

			// With no underscore, IndexOf returns -1, so the whole name is used;
			// "textBoxtabItemOBJ_MouseUp" gives "MouseUp".
			string nullname = TBox.Name.Substring(TBox.Name.IndexOf('_') + 1);
			// When iscurrent is true the indicator shows "1" instead of reading the caret
			// position.
			string textLD = iscurrent ? "1" : GetCaretLineNumber(TBox).ToString();

			if (nullname == null)
			{
				return;
			}

			// A suffix that matches no case leaves every indicator unchanged.
			switch (nullname)
			{
				case "OnOpen":
					m_oTextLine_OnOpen.Text = textLD;
					break;
				case "OnClose":
					m_oTextLine_OnClose.Text = textLD;
					break;
				case "OnWhile":
					m_oTextLine_OnWhile.Text = textLD;
					break;
				case "MouseUp":
					m_oTextLine_MouseUp.Text = textLD;
					break;
				case "MouseDown":
					m_oTextLine_MouseDown.Text = textLD;
					break;
				case "MouseWhile":
					m_oTextLine_MouseWhile.Text = textLD;
					break;
				case "MouseRightUp":
					m_oTextLine_MouseRightUp.Text = textLD;
					break;
				case "MouseRightDown":
					m_oTextLine_MouseRightDown.Text = textLD;
					break;
				case "MouseDoubleClick":
					m_oTextLine_MouseDoubleClick.Text = textLD;
					break;
				case "SelectionChanged":
					m_oTextLine_SelectionChenged.Text = textLD;
					break;
			}
		}

		/// <summary>
		/// CaretOffset is a character offset, and GetLineByOffset turns it into a 1-based line
		/// number, so a caret at offset 0 gives 1.
		/// </summary>
		private int GetCaretLineNumber(TextEditor window)
		{
			int end = window.CaretOffset;
			var l = window.Document.GetLineByOffset(end);
			return l.LineNumber;
		}

		/// <summary>
		/// Returns true once for each pending request and clears the flag, so a second call returns
		/// false until focusPending is set again.
		/// </summary>
		private bool ConsumeFocusPending()
		{
			if (focusPending)
			{
				focusPending = false;
				return true;
			}

			return focusPending;
		}

		public bool ChangeFocusToScript
		{
			get
			{
				return focusRequested;
			}
			set
			{
				focusRequested = value;
			}
		}

		internal void RefreshViewState(object sender, bool b)
		{
			if (sender is IGraphicObject)
			{
				ChangeFocusToScript = b;
				// allowEditing is saved and restored around the display call, so displaying the
				// object cannot leave the editing flag changed.
				bool editing = allowEditing;
				DisplayGraphicObject((IGraphicObject)sender, false);
				allowEditing = editing;
				// ChangeFocusToScript takes b only for the display call and is then put back to
				// true.
				ChangeFocusToScript = true;
			}
			else if (sender is GView)
			{
				bool editing = allowEditing;
				DisplayViewObject((GView)sender);
				allowEditing = editing;

				// With a selection, the script tabs are shown. With no selection but some objects,
				// user-object documents show the tabs and other documents refresh them. An empty
				// view leaves the tabs as they are.
				if (((GView)sender).SelectedObjects.Count != 0)
				{
					ResetObjectTabs();
					ShowScriptTabs();
				}
				else if (((GView)sender).GraphicObjects.Count > 0)
				{
					ResetObjectTabs();
					if (((GView)sender).Document != null && ((GDocument)((GView)sender).Document).IsUserObject)
					{
						ShowScriptTabs();
					}
					else
					{
						RefreshScriptTabs();
					}
				}

				// This is a deferred LINQ query, so each tab's visibility is read when
				// filteredTabs is enumerated, not here.
				filteredTabs = tabControl1.Items.Cast<TabItem>().Where(x => x.Visibility == Visibility.Visible);
			}

			Visibility_Validate = Validate_Script_Visibility();
		}

		public void textBoxtabItemOBJ_MouseUp_Loaded(object sender, RoutedEventArgs e)
		{
			// A pending highlight skips this one focus and is cleared, so the next load focuses
			// the editor.
			if (isHighLighting)
			{
				isHighLighting = false;
			}
			else
			{
				textBoxtabItemOBJ_MouseUp.Focus();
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


		public void InitializeGViewFocusedTextArea()
		{
			bool btt = true;
			// OnClose is checked first, then OnWhile. If neither tab is selected, OnOpen receives
			// focus.
			if (tabItemSCR_OnClose.IsSelected)
			{
				if (textBoxtabItemSCR_OnClose.IsLoaded)
				{
					textBoxtabItemSCR_OnClose.Focus();
				}
				else
				{
					this.textBoxtabItemSCR_OnClose.Loaded += textBoxtabItemSCR_OnClose_Loaded;
				}
				btt = false;
			}
			else if (tabItemSCR_OnWhile.IsSelected)
			{
				if (textBoxtabItemSCR_OnWhile.IsLoaded)
				{
					textBoxtabItemSCR_OnWhile.Focus();
				}
				else
				{
					this.textBoxtabItemSCR_OnWhile.Loaded += textBoxtabItemSCR_OnWhile_Loaded;
				}
				btt = false;
			}

			if (btt)
			{
				if (textBoxtabItemSCR_OnOpen.IsLoaded)
				{
					textBoxtabItemSCR_OnOpen.Focus();
				}
				else
				{
					this.textBoxtabItemSCR_OnOpen.Loaded += textBoxtabItemSCR_OnOpen_Loaded;
				}
			}
		}
	}
}
