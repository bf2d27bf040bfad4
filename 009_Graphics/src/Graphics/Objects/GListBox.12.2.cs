/*
 * Builds the WPF items of a list-box graphic object and keeps its selection in step with the bound
 * selected-index and selected-text expressions and tags. InsertItem creates each ListBoxItem,
 * chooses its shown text and Tag, and applies the background, font and highlight brushes.
 * ProcessSelectedIndexChanged may copy the index from a connected tag into the expression, then
 * sets SelectedIndex with checkEsignOnChanged off, so the resulting SelectionChanged skips the
 * e-signature prompt. The SelectionChanged handler may demand an e-signature and roll back a
 * refused change; otherwise it updates text, index and style, then runs the selection-changed
 * logical unit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects
{
	internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
	{
		public void InsertItem(GListBox.GListBoxTagItem tag, string text, GText item, int index = 0)
		{
			ListBoxItem listBoxItem = new ListBoxItem();
			string text2 = text;
			if (item != null)
			{
				text2 = item.Text.Expression;
				if (tag == null)
				{
					// With no tag, a string-constant expression is recorded in _itemTextDictionary
					// when a language is enabled, and it shows the header of the first GItem whose
					// Text matches it.
					if (Kernel.Helpers.RegularExpressions.StringConstantSintax.IsMatch(item.Text.Expression))
					{
						if (LanguageHelper.IsLanguageEnabled)
						{
							_itemTextDictionary.Add(listBoxItem, item.Text.Expr);
							foreach (GItem currentItem in ItemsList.Items)
							{
								if (currentItem.Text == item.Text.Expression)
								{
									text2 = currentItem.Header.Expression;
									break;
								}
							}
						}
					}
					else if (item.Text.Expression != item.LastValidText.Expression)
					{
						// An expression that differs from its last valid value shows the
						// placeholder new-item content instead.
						text2 = ConfigSuite.Internationalization.StringTable.GListBox_NewItemContent;
					}
				}
			}
			else
			{
				// Without a GText, the raw text is recorded and the shown text is translated when
				// a language is enabled.
				_itemTextDictionary.Add(listBoxItem, text);
				if (LanguageHelper.IsLanguageEnabled)
				{
					text2 = LanguageHelper.GetLanguageValue(text2);
				}
			}

			listBoxItem.Content = text2;

			if (tag != null)
			{
				listBoxItem.Tag = tag;
			}
			else if (item != null)
			{
				listBoxItem.Tag = item;
			}
			else
			{
				// The runtime tag name is the text plus ";" and an empty part, e.g. "Apple" gives
				// "Apple;", with index defaulting to 0.
				GListBox.GListBoxRuntimeItem runtimeItem = new GListBox.GListBoxRuntimeItem();
				runtimeItem.TagName = string.Format("{0};{1}", text, "");
				runtimeItem.Index = index;
				listBoxItem.Tag = runtimeItem;
			}

			// Image brushes are not set on each item; items stay transparent over the list
			// background, matching UpdateListBoxBackground.
			listBoxItem.Background = (Background.SelectedBrush is ImageBrush) ? Brushes.Transparent : Background.SelectedBrush;
			_gtItems.Font.Load(listBoxItem);

			if (_highlightItem.SelectedBrush != null)
			{
				// ResourceDictionary.Add throws on a duplicate key, so any earlier highlight brush
				// is removed first.
				if (m_oListBox.Resources.Contains(SystemColors.WindowBrushKey))
				{
                    m_oListBox.Resources.Remove(SystemColors.WindowBrushKey);
				}
                m_oListBox.Resources.Add(SystemColors.WindowBrushKey, _highlightItem.SelectedBrush);
			}

			listBoxItem.BorderThickness = new Thickness(0);
            m_oListBox.Items.Add(listBoxItem);
		}

		private void ProcessSelectedIndexChanged()
		{
			try
			{
				if (Kernel.Tag.ViewerTagManager.IsConnected && m_exprSelectedIndex.Expr != "")
				{
					string text = Kernel.Tag.ViewerTagManager.GetPropertyFromName(m_exprSelectedIndex.Expr);
					ITagProperty tagProperty = null;
					if (!string.IsNullOrEmpty(text))
					{
						// The property string has the form "name;number"; a non-numeric second
						// part throws FormatException, caught below.
						tagProperty = Kernel.Tag.ViewerTagManager.GetTagProperty(text.Split(';')[0], int.Parse(text.Split(';')[1]), true);
					}
					if (tagProperty != null)
					{
						string strA = m_exprSelectedIndex.Expression;
						int num = m_oListBox.SelectedIndex;
						// The tag value is copied only if the expression differs from the current
						// index and is below the item count, e.g. with 3 items a value of 3 is
						// ignored.
						if (strA != num.ToString() && m_oListBox.Items.Count > tagProperty.ValueInt)
						{
							m_exprSelectedIndex.Expression = tagProperty.ValueString;
						}
					}
				}
				// Negative values become -1 (no selection); non-numeric text throws, skipping the
				// update while SetChanged still runs.
				int selectedIndex = Convert.ToInt32(m_exprSelectedIndex.Expression) < 0 ? -1 : Convert.ToInt32(m_exprSelectedIndex.Expression);
				checkEsignOnChanged = false;
                m_oListBox.SelectedIndex = selectedIndex;
				checkEsignOnChanged = true;
			}
			catch (FormatException)
			{
			}
			SetChanged("SelectedIndex");
		}

		private void ProcessSelectedTextChanged()
		{
			try
			{
				SetSelectedText();
			}
			catch (FormatException)
			{
			}
			SetChanged("SelectedText");
		}

		private void UpdateListBoxBackground(ListBox lb, Brush color)
		{
			if (lb == null || color == null)
			{
				return;
			}
			lb.Background = color;
			foreach (ListBoxItem listBoxItem in lb.Items)
			{
				listBoxItem.Background = (color is ImageBrush) ? Brushes.Transparent : color;
			}
		}

		private void m_oListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_resetingCache)
			{
				return;
			}
			if (checkEsignOnChanged && ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled && HasEsign())
			{
				ListBoxItem selectedItem = m_oListBox.SelectedItem as ListBoxItem;
				if (selectedItem != null)
				{
					_esign.ValueParam = selectedItem.Content.ToString();
				}
				// On refusal, checking is turned off so restoring the previous selection, which
				// re-raises this event, does not prompt again; that re-entry sets it back to true.
				if (!Graphics.Helpers.EsignHelper.ShowEsignWindow(this, ""))
				{
					checkEsignOnChanged = false;
					if (e.RemovedItems.Count > 0)
					{
                        m_oListBox.SelectedItem = e.RemovedItems[0];
					}
					else
					{
                        m_oListBox.SelectedItem = null;
					}
					return;
				}
			}
			checkEsignOnChanged = true;
			if (e.AddedItems.Count > 0)
			{
				ListBoxItem listBoxItem = e.AddedItems[0] as ListBoxItem;
				UpdateSelectedText(listBoxItem);
				UpdateSelectedIndex(listBoxItem);
				UpdateListStyle(listBoxItem);
			}
			// Runs even when nothing was added, e.g. when the selection was cleared.
			this.ExecuteSelecionChanged();
		}

		private void ExecuteSelecionChanged()
		{
			// Does nothing without a logical unit, without edit permission, or during undo/redo of
			// either expression; the unit is subscribed on first use.
			if (_selectionChanged == null || _selectionChanged.LogicalUnit == null)
			{
				return;
			}
			if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
			{
				return;
			}
			if (m_exprSelectedText.InUndoRedo || m_exprSelectedIndex.InUndoRedo)
			{
				return;
			}
			if (!_selectionChanged.LogicalUnit.IsSubscribed)
			{
				this._selectionChanged.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(_selectionChanged.LogicalUnit), true);
			}
			_selectionChanged.LogicalUnit.Execute(new object[] { _selectionChanged.LogicalUnit });
		}

		public bool HasEsign()
		{
			if (_esign != null)
			{
				return _esign.HasEsign;
			}
			return false;
		}
	}
}
