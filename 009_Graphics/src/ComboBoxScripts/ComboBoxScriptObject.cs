/*
 * Exposes a GComboBox to scripts. Most members run on the control's Dispatcher and then either
 * read or write the WPF ComboBox held as the first child of a Grid, or hand the work to GComboBox
 * methods. The constructor gives that ComboBox local highlight brushes, so a selected entry shows
 * a fixed RGB background with black text. Property accessors catch all exceptions and fall back to
 * defaults. When the GComboBox is not subscribed, the SelectedIndex and SelectedText setters store
 * the value in OnOpenValue instead of touching the control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace ComboBoxScripts
{
	internal class ComboBoxScriptObject : ScriptObjectBase, IComboBox, IAbstractGObjectRotatable, IAbstractGObject
	{
		/// <summary>
		/// The wrapped object, also passed to the base constructor; every member works through it.
		/// </summary>
		private GComboBox gComboBox;

		public ComboBoxScriptObject(GComboBox comboBox) : base(comboBox)
		{
			this.gComboBox = comboBox;
			// Component is either the Grid itself or a ContentControl whose Content is that Grid.
			// In both cases the ComboBox is Children[0].
			if (this.gComboBox.Component is Grid)
			{
				// The Contains checks keep any highlight brush already in the ComboBox's own
				// resources and add the defaults only when the key is absent.
				if (!((ComboBox)((Grid)this.gComboBox.Component).Children[0]).Resources.Contains(SystemColors.HighlightBrushKey))
				{
					((ComboBox)((Grid)this.gComboBox.Component).Children[0]).Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));
				}
				if (!((ComboBox)((Grid)this.gComboBox.Component).Children[0]).Resources.Contains(SystemColors.HighlightTextBrushKey))
				{
					((ComboBox)((Grid)this.gComboBox.Component).Children[0]).Resources.Add(SystemColors.HighlightTextBrushKey, Brushes.Black);
				}
			}
			else
			{
				if (!((ComboBox)((Grid)((ContentControl)this.gComboBox.Component).Content).Children[0]).Resources.Contains(SystemColors.HighlightBrushKey))
				{
					((ComboBox)((Grid)((ContentControl)this.gComboBox.Component).Content).Children[0]).Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));
				}
				if (!((ComboBox)((Grid)((ContentControl)this.gComboBox.Component).Content).Children[0]).Resources.Contains(SystemColors.HighlightTextBrushKey))
				{
					((ComboBox)((Grid)((ContentControl)this.gComboBox.Component).Content).Children[0]).Resources.Add(SystemColors.HighlightTextBrushKey, Brushes.Black);
				}
			}
		}

		/// <summary>
		/// The getter reads the control through the Dispatcher; the catch returns an empty or
		/// partial list.
		/// </summary>
		public List<string> Items
		{
			get
			{
				List<string> list = new List<string>();
				this.gComboBox.Component.Dispatcher.Invoke(delegate ()
				{
				try
				{
					// Only a Grid component is read, so the ContentControl form returns an empty
					// list.
					if (this.gComboBox.Component is Grid && (this.gComboBox.Component as Grid).Children.Count > 0)
					{
						foreach (object obj in ((ComboBox)(this.gComboBox.Component as Grid).Children[0]).Items)
						{
							ComboBoxItem comboBoxItem = (ComboBoxItem)obj;
							// An item with null Content is listed as "".
							list.Add((comboBoxItem.Content ?? "").ToString());
						}
					}
				}
				catch
				{
				}
				});
				return list;
			}
			set
			{
				this.gComboBox.Component.Dispatcher.Invoke(delegate ()
				{
					try
					{
						// A null or empty list leaves the items untouched, so this setter cannot
						// clear the box; RemoveAllItems does that.
						if (value != null && value.Count > 0)
						{
							if (!(this.gComboBox.Component is Grid))
							{
								return;
							}
							if ((this.gComboBox.Component as Grid).Children.Count > 0)
							{
								((ComboBox)(this.gComboBox.Component as Grid).Children[0]).Items.Clear();
								int i = 0;
								while (i < value.Count)
								{
									// The items are cleared first and each string is inserted at
									// its own index i, so the list order is kept.
									this.gComboBox.InsertItem(null, value[i], null, i);
									i++;
								}
							}
						}
					}
					catch (Exception)
					{
					}
				});
			}
		}

		public int SelectedIndex
		{
			get
			{
				// r stays 0 when the component is not a Grid or the read fails, which is the same
				// value as a selected first item.
				int r = 0;
				this.gComboBox.Component.Dispatcher.Invoke(delegate ()
				{
					try
					{
						if (this.gComboBox.Component is Grid)
						{
							if ((this.gComboBox.Component as Grid).Children.Count > 0)
							{
								r = ((ComboBox)(this.gComboBox.Component as Grid).Children[0]).SelectedIndex;
							}
						}
					}
					catch (Exception)
					{
					}
				});
				return r;
			}
			set
			{
				this.gComboBox.Component.Dispatcher.Invoke(delegate ()
				{
					try
					{
						if (this.gComboBox.Component is Grid && (this.gComboBox.Component as Grid).Children.Count > 0)
						{
							// If IsSubscribed is false, the index is kept as a string in
							// OnOpenValue rather than applied to the control.
							if (this.gComboBox.IsSubscribed)
							{
								((ComboBox)(this.gComboBox.Component as Grid).Children[0]).SelectedIndex = value;
							}
							else
							{
								this.gComboBox.SelectedIndex.OnOpenValue = value.ToString();
							}
						}
					}
					catch (Exception)
					{
					}
				});
			}
		}

		public string SelectedText
		{
			// Like Items, this getter reads the control through the Dispatcher. Any failure, or
			// having no selection, gives "".
			get
			{
				return this.gComboBox.Component.Dispatcher.Invoke<string>(delegate ()
				{
				try
				{
					if (this.gComboBox.Component is Grid && (this.gComboBox.Component as Grid).Children.Count > 0)
					{
						ComboBoxItem comboBoxItem = ((ComboBox)(this.gComboBox.Component as Grid).Children[0]).SelectedItem as ComboBoxItem;
						if (comboBoxItem == null)
						{
							return "";
						}
						if (comboBoxItem.Content != null)
						{
							return comboBoxItem.Content.ToString();
						}
						return "";
					}
				}
				catch (Exception)
				{
				}
				return "";
				});
			}
			set
			{
				this.gComboBox.Component.Dispatcher.Invoke(delegate ()
				{
					try
					{
						if (this.gComboBox.Component is Grid && (this.gComboBox.Component as Grid).Children.Count > 0)
						{
							if (this.gComboBox.IsSubscribed)
							{
								ComboBox comboBox = (ComboBox)(this.gComboBox.Component as Grid).Children[0];
								// The loop selects the first item whose Content text equals value.
								// Text is assigned for each item checked before that match. For
								// example, a match at index 2 sets Text at indices 0 and 1, then
								// sets SelectedIndex to 2. If nothing matches, Text ends as value;
								// if the list is empty, nothing is set.
								for (int i = 0; i < comboBox.Items.Count; i++)
								{
									ComboBoxItem comboBoxItem = comboBox.Items[i] as ComboBoxItem;
									if (comboBoxItem != null && comboBoxItem.Content != null && comboBoxItem.Content.ToString() == value)
									{
										comboBox.SelectedIndex = i;
										break;
									}
									comboBox.Text = value;
								}
							}
							else
							{
								this.gComboBox.SelectedText.OnOpenValue = value;
							}
						}
					}
					catch (Exception)
					{
					}
				});
			}
		}

		/// <summary>
		/// The false flags make InsertRuntimeItems add itemValue as a literal entry rather than
		/// reading it from a tag.
		/// </summary>
		public void InsertItem(string itemValue)
		{
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.InsertRuntimeItems(itemValue, "", false, false);
			});
		}

		public void InsertItemsFromTag(string tagName, bool useSubTags)
		{
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.InsertRuntimeItems(tagName, "", true, useSubTags);
			});
		}

		/// <summary>
		/// The project name is passed as the tag source with no filter and no sub-tags.
		/// </summary>
		public void InsertItemsFromTag(string projectName)
		{
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.InsertRuntimeItems(projectName, "", true, false);
			});
		}

		public void InsertItemsFromTag(string tagName, string tagNameFilter)
		{
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.InsertRuntimeItems(tagName, tagNameFilter, true, false);
			});
		}

		public void InsertItemsFromTag(string tagName, string tagNameFilter, bool useSubTags)
		{
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.InsertRuntimeItems(tagName, tagNameFilter, true, useSubTags);
			});
		}

		public string FontColor
		{
			get
			{
				string result = "";
				try
				{
					// ConvertToString gives the #AARRGGBB form, and dropping three characters
					// removes the alpha. For example, "#FF112233" becomes "#112233". A string of
					// three characters or fewer is returned as it stands. Unlike the other
					// getters, this one does not go through the Dispatcher.
					string text = new BrushConverter().ConvertToString(this.gComboBox.Foreground.SelectedBrush);
					if (text.Length > 3)
					{
						text = "#" + text.Substring(3);
					}
					result = text;
				}
				catch (Exception)
				{
					return "";
				}
				return result;
			}
			set
			{
				this.gComboBox.Component.Dispatcher.Invoke(delegate ()
				{
					try
					{
						BrushConverter brushConverter = new BrushConverter();
						// An invalid colour string throws here, so the catch leaves both the brush
						// and the items unchanged.
						Brush brush = brushConverter.ConvertFromString(value) as SolidColorBrush;
						this.gComboBox.Foreground.SelectedBrush = brush;
						// The loop runs up to CBItems.Count. If that is larger than the ComboBox's
						// own item count, GetItemAt throws and the catch ends the loop after the
						// earlier items have been recoloured.
						for (int i = 0; i < this.gComboBox.CBItems.Count; i++)
						{
							if (this.gComboBox.Component is Grid && (this.gComboBox.Component as Grid).Children.Count > 0 && (this.gComboBox.Component as Grid).Children[0] is ComboBox)
							{
								ComboBoxItem comboBoxItem = ((ComboBox)(this.gComboBox.Component as Grid).Children[0]).Items.GetItemAt(i) as ComboBoxItem;
								if (comboBoxItem != null)
								{
									comboBoxItem.Foreground = brush;
								}
							}
						}
					}
					catch (Exception)
					{
					}
				});
			}
		}

		public void RemoveSelectedItem()
		{
			// The item-removal methods have no try block, so an exception from GComboBox reaches
			// the script caller through Dispatcher.Invoke.
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.RemoveSelectedItem();
			});
		}

		public void RemoveItem(int index)
		{
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.RemoveItemAt(index);
			});
		}

		public void RemoveAllItems()
		{
			this.gComboBox.Component.Dispatcher.Invoke(delegate ()
			{
				this.gComboBox.RemoveAllItems();
			});
		}
	}
}
