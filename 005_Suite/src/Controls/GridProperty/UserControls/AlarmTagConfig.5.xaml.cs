/*
 * Handles the UI events of the alarm tag configuration control. It keeps each tag picker's
 * screen-tag list in step with the edited value, deletes alarm items, and drives inline renaming
 * of the selected item. Every editing handler first checks CanEditItems and does nothing
 * otherwise. Renaming runs in steps that share the list box selection: OnSelectItemGroupClick
 * selects the item and shows its tag picker, OnEditModeChanged loads the current name into the
 * text box, and OnTagNameKeyDown or CommitTagName hides the picker, with CommitTagName also
 * applying the new name.
 */
namespace Suite.Controls.GridProperty.UserControls
{
		using System;
		using System.Collections.Generic;
		using System.Windows;
		using System.Windows.Controls;
		using System.Windows.Input;
		using Editors.Controls;
		using Graphics.Objects.Properties;
		using Kernel.Helpers;
		using WPFHelpers;
		using WPFHelpers.Collections;
		using WPFHelpers.Controls;
		using WPFHelpers.InterfacesWpf;

		using ConfigSuite.Internationalization;

		public partial class AlarmTagConfig : UserControl, IPGUserControl
		{
				/// <summary>
				/// Runs on every size change of a tag picker and rebuilds its name-to-type
				/// screen-tag map from the edited GAlarmTagEdit value.
				/// </summary>
				private void RefreshScreenTags(object sender, SizeChangedEventArgs e)
				{
						if (sender is TagPicker) {
								TagPicker TagPicker = sender as TagPicker;
								GAlarmTagEdit TagEdit = ((Xceed.Wpf.Toolkit.PropertyGrid.CustomPropertyItem)TagPicker.DataContext).Value as GAlarmTagEdit;
								if (TagEdit == null)
										return;
								DictionaryOfScreenTags Dic = TagEdit.ScreenTagDic;
								if (Dic != null)
								{
										Dictionary<string, string> DicTagsToPicker = new Dictionary<string, string>();
										foreach (ScreenTagItem _Tag in Dic.Items)
										{
												// When two screen tags share a name, the first one's
												// type is kept. For example, A:int followed by
												// A:bool gives {A:int}.
												if (!DicTagsToPicker.ContainsKey(_Tag.Name))
														DicTagsToPicker.Add(_Tag.Name, _Tag.Type);
										}
										// The two maps are equal when their counts match and every
										// picker key is present with the same value. Only a real
										// difference reassigns the picker's dictionary, so
										// repeated resizes do not push an identical map.
										bool IsChanged = false;
										if (TagPicker.ScreenTagsDictionary.Count != DicTagsToPicker.Count)
												IsChanged = true;
										else
												foreach (KeyValuePair<string, string> st in TagPicker.ScreenTagsDictionary)
												{
														if (!DicTagsToPicker.ContainsKey(st.Key))
																IsChanged = true;
														else if (DicTagsToPicker[st.Key] != st.Value)
																IsChanged = true;
												}
										if (IsChanged)
												TagPicker.ScreenTagsDictionary = DicTagsToPicker;
								}
						}
				}

				private void OnEditClick(object sender, RoutedEventArgs e)
				{
						if (CanEditItems())
								AddGroup();
				}

				private void OnDeleteItemsClick(object sender, RoutedEventArgs e)
				{
						if (CanEditItems())
						{
								Button btn = sender as Button;
								if (btn != null)
								{
										GAlarmItem item = btn.Tag as GAlarmItem;
										if (item != null)
										{
												// Acts only when the button's item is in the groups
												// list box.
												if (lsbItemsGroups.Items.Contains(item))
												{
														// Works on a clone so that TagsConfiguration
														// receives the whole edited list in one UpdateItems
														// call.
														PHIObservableCollectionWpf<GAlarmItem> TmpItems = TagsConfiguration.Items.Clone() as PHIObservableCollectionWpf<GAlarmItem>;
														foreach (GAlarmItem GroupItem in TmpItems)
														{
																// Upper-casing both names makes the match
																// case-insensitive, and only the first match is
																// removed.
																if (GroupItem.TagName.ToUpper().CompareTo(item.TagName.ToUpper()) == 0)
																{
																		TmpItems.Remove(GroupItem);
																		// Stops right after the removal, so enumeration does
																		// not continue over the changed collection.
																		break;
																}
														}
														TagsConfiguration.UpdateItems(TmpItems);
														// Tag refresh is requested only when an entry in
														// lvItems has the same Name as the deleted item.
														foreach (GAlarmItem ListItem in lvItems.ItemsSource)
														{
																if (ListItem.Name.Equals(item.Name))
																{
																		TagsConfiguration.UpdateTags(true);
																		break;
																}
														}
												}
										}
								}
						}
				}

				private void CommitTagName(object sender, RoutedEventArgs e)
				{
						if (CanEditItems())
						{
								GAlarmItem selected_item = lsbItemsGroups.SelectedItem as GAlarmItem;
								if (selected_item != null)
								{
										// Gets the container for the selected row, generating it
										// if needed. Layout and template are then applied so the
										// PhiTextBox inside can be found in the visual tree.
										ListBoxItem listBoxItem = WPFHelpers.MockHelper.Mock.ContainerFromIndex(lsbItemsGroups.ItemContainerGenerator, lsbItemsGroups.SelectedIndex, true) as ListBoxItem;
										if (listBoxItem != null)
										{
												listBoxItem.UpdateLayout();
												listBoxItem.ApplyTemplate();
												PhiTextBox ptb = WPFHelper.FindVisualChild<PhiTextBox>(listBoxItem);
												// Nothing happens when the text is empty or
												// unchanged.
												if (ptb != null && !string.IsNullOrEmpty(ptb.Valor) && ptb.Valor != selected_item.TagName)
												{
														string Tag = ptb.Valor;
														if (GroupNameExists(Tag))
														{
																// If any listed item already has this exact name, an
																// error is logged and the rename is abandoned.
																foreach (GAlarmItem item in lsbItemsGroups.Items)
																{
																		if (item.TagName == Tag)
																		{
																				Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(StringTable.Alarm_Edit_SameName, Tag));
																				return;
																		}
																}
																selected_item.TagName = ptb.Valor;
																selected_item.ShowTagPicker = Visibility.Collapsed;
														}
												}
										}
								}
						}
				}

				private void OnTagNameKeyDown(object sender, KeyEventArgs e)
				{
						if (CanEditItems())
						{
								if (e.Key == Key.Enter)
								{
										GAlarmItem selected_item = lsbItemsGroups.SelectedItem as GAlarmItem;
										if (selected_item != null)
										{
												// Enter collapses the picker only while it is shown
												// and the autocomplete drop-down is closed, so Enter
												// can still pick a suggestion from an open
												// drop-down.
												if (selected_item.ShowTagPicker == Visibility.Visible)
												{
														PhiTextBox ptb = sender as PhiTextBox;
														if (ptb != null)
																if (!ptb.ACBox.IsDropDownOpen)
																{
																		selected_item.ShowTagPicker = Visibility.Collapsed;
																}
												}
										}
								}
						}
				}

				private void OnSelectItemGroupClick(object sender, RoutedEventArgs e)
				{
						if (CanEditItems())
						{
								Button btn = sender as Button;
								if (btn != null)
								{
										GAlarmItem item = btn.Tag as GAlarmItem;
										if (item != null)
										{
												// The button's item must be in the list. Selecting
												// it first makes it the target for the later rename
												// handlers.
												int index = lsbItemsGroups.Items.IndexOf(item);
												if (index > -1)
												{
														lsbItemsGroups.SelectedIndex = index;
														GAlarmItem selected_item = lsbItemsGroups.SelectedItem as GAlarmItem;
														if (selected_item != null)
																selected_item.ShowTagPicker = Visibility.Visible;
												}
										}
								}
						}
				}

				private void OnEditModeChanged(object sender, DependencyPropertyChangedEventArgs e)
				{
						// Reacts only when edit mode turns on.
						if (CanEditItems() && (bool)e.NewValue)
						{
								PhiTextBox ptb = sender as PhiTextBox;
								if (ptb != null)
								{
										GAlarmItem selected_item = lsbItemsGroups.SelectedItem as GAlarmItem;
										if (selected_item != null)
										{
												// Seeds the text box with the current name and
												// selects all of it, so typing replaces the old
												// name.
												ptb.Valor = selected_item.TagName;
												ptb.UpdateLayout();
												ptb.ApplyTemplate();
												ptb.Focus();
												ptb.SelectAll();
										}
								}
						}
				}
		}
}
