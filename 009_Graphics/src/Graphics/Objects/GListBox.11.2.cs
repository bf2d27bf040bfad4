/*
 * Keeps a WPF list box's selection in step with a selected-text expression, prunes per-tag state
 * behind dynamically generated items, tests whether an item is in the removed list, and empties
 * the item-text dictionary. SetSelectedText may first refresh the expression from a live tag, then
 * selects the matching item or clears the selection. ClearDynamicTagsItems edits the
 * subscribed-tag list, dynamic event map and removed-item lists, locking only the first two while
 * removing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using Kernel.Tag;

namespace Graphics.Objects
{
	partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
	{
		public void SetSelectedText()
		{
			if (ViewerTagManager.IsRunning && m_exprSelectedText.Expr != "") {
				string tagName = ViewerTagManager.GetPropertyFromName(m_exprSelectedText.Expr);
				ITagProperty selectedTextTagProperty = null;
				if (!string.IsNullOrEmpty(tagName))
					selectedTextTagProperty = ViewerTagManager.GetTagProperty(tagName.Split(';')[0], Int32.Parse(tagName.Split(';')[1]), true);
				// The expression is written only when the tag's value differs from it.
				if (selectedTextTagProperty != null && m_exprSelectedText.Expression != selectedTextTagProperty.ValueString)
					m_exprSelectedText.Expression = selectedTextTagProperty.ValueString;
			}
			// An empty list has nothing to select, so the expression is not applied.
			if (((ListBox)m_oListBox).Items.Count <= 0)
				return;
			// If the current item already shows the expression text, the selection is left
			// untouched.
			if (((ListBox)m_oListBox).SelectedIndex >= 0) {
				ListBoxItem currentListBoxItem = ((ListBox)m_oListBox).Items[((ListBox)m_oListBox).SelectedIndex] as ListBoxItem;
				if (currentListBoxItem != null && currentListBoxItem.Content.ToString() == m_exprSelectedText.Expression)
					return;
			}
			ListBoxItem selectedListBoxItem = null;
			// The first match wins; string content is compared directly, other content by its
			// ToString text.
			foreach (var item in ((ListBox)m_oListBox).Items)
				if (item is ListBoxItem) {
					if (((ListBoxItem)item).Content is string) {
						if ((string)((ListBoxItem)item).Content == m_exprSelectedText.Expression) {
							selectedListBoxItem = (ListBoxItem)item;
							break;
						}
					} else if (((ListBoxItem)item).Content.ToString() == m_exprSelectedText.Expression) {
						selectedListBoxItem = (ListBoxItem)item;
						break;
					}
				}
			// The flag is lowered while the selection is changed here and raised again at the end.
			checkEsignOnChanged = false;
			if (selectedListBoxItem != null) {
				if (((ListBox)m_oListBox).SelectedItem == null || !((ListBox)m_oListBox).SelectedItem.Equals(selectedListBoxItem))
					((ListBox)m_oListBox).SelectedItem = selectedListBoxItem;
				string selectedValue = SelectedText.Expression;
				SelectedText.OnOpenValue = selectedValue;
				if (((ListBox)m_oListBox).SelectedItem == null || ((ListBox)m_oListBox).SelectedItem.ToString() != selectedValue)
					((ListBox)m_oListBox).SelectedItem = selectedValue;
			} else if (string.IsNullOrEmpty(m_exprSelectedText.Expression) || ViewerTagManager.IsRunning) {
				((ListBox)m_oListBox).SelectedIndex = -1;
				// The index expression is set to "-1" only when it holds an expression.
				if (m_exprSelectedIndex.Expr != string.Empty)
					m_exprSelectedIndex.Expression = "-1";
				if (((ListBox)m_oListBox).SelectedItem != null)
					if (((ListBox)m_oListBox).SelectedItem.ToString() != m_exprSelectedText.Expression)
						((ListBox)m_oListBox).SelectedItem = m_exprSelectedText.Expression;
			}
			checkEsignOnChanged = true;
		}

		private void ClearDynamicTagsItems(List<GListBoxRuntimeItem> dynamicSizeItems) {
			if (dynamicSizeItems == null || dynamicSizeItems.Count == 0)
				return;
			foreach (GListBoxRuntimeItem item in dynamicSizeItems) {
				// A TagName such as "@T;fmt" yields the name "T" and the format "fmt"; without ';'
				// the whole name is used and the format stays empty.
				string tagName = (string)item.TagName;
				string tagTextFormat = "";
				if (((string)item.TagName).Contains(";")) {
					tagName = ((string)item.TagName).Split(';')[0].Replace('@'.ToString(), "");
					tagTextFormat = ((string)item.TagName).Split(';')[1];
				}
				// ToList takes a snapshot so removing from the list does not break the
				// enumeration.
				foreach (GListBoxTag tag in m_lSubscribedTags.Where(e => e.TagName == tagName).ToList())
					lock (m_lSubscribedTags) {
						m_lSubscribedTags.Remove(tag);
					}
				// Events are matched by tag-name prefix and unsubscribed from their dynamic size
				// source when one exists.
				foreach (KeyValuePair<GListBoxRuntimeItem, IEvent> eve in m_deDynamicEvents.Where(e => ((string)e.Key.TagName).StartsWith(tagName)).ToList()) {
					if (m_dpDynamicSize.ContainsKey(eve.Key))
						m_dpDynamicSize[eve.Key].Subscribe(eve.Value, false, false);
					lock (m_deDynamicEvents) {
						m_deDynamicEvents.Remove(eve.Key);
					}
				}
				var lstString1 = new List<string>();
				foreach (var item1 in _removedRuntimeItems) {
					lstString1.Add((string)item1.TagName);
				}
				var lstString2 = new List<string>();
				foreach (var item2 in _removedItems) {
					if (item2 is GListBoxRuntimeItem)
						lstString2.Add((string)((GListBoxRuntimeItem)item2).TagName);
				}
				// Removed entries whose tag name starts with this tag are kept only if that name
				// is among the tag's current values.
				var lstString3 = ViewerTagManager.GetTagValues(tagName, tagTextFormat).ToList();
				var inter1 = lstString1.Intersect(lstString3).ToList();
				foreach (var item3 in _removedRuntimeItems.Where(item3 => ((string)item3.TagName).StartsWith(tagName)).ToList())
					if (!inter1.Contains((string)item3.TagName))
						_removedRuntimeItems.Remove(item3);
				var inter2 = lstString2.Intersect(lstString3).ToList();
				foreach (var item4 in _removedItems.Where(item4 => item4 is GListBoxRuntimeItem && ((string)((GListBoxRuntimeItem)item4).TagName).StartsWith(tagName)).ToList())
					if (item4 is GListBoxRuntimeItem && !inter2.Contains((string)((GListBoxRuntimeItem)item4).TagName))
						_removedItems.Remove(item4);
			}
		}

		/// <summary>
		/// Runtime items use GListBoxRuntimeItem.Equals; the search stops at the first equal entry.
		/// </summary>
		private bool IsItemRemoved(object item) {
			bool isRemoved = false;
			foreach (var itm in _removedItems) {
				if (itm is GListBoxRuntimeItem && item is GListBoxRuntimeItem)
					isRemoved = ((GListBoxRuntimeItem)itm).Equals((GListBoxRuntimeItem)item);
				else
					isRemoved = itm.Equals(item);
				if (isRemoved)
					break;
			}
			return isRemoved;
		}

		public void ClearItemTextDictionary() {
			if (_itemTextDictionary == null)
				return;
			_itemTextDictionary.Clear();
		}
	}
}
