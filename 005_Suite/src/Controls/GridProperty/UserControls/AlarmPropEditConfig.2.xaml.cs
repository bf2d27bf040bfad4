/*
 * A WPF control that lets a user choose and order the properties of an alarm item across two
 * lists: lsbColumns holds the unused PropertyDescriptors of the item type chosen by AlarmType, and
 * lsbSelectedColumns holds GAlarmPropItem entries, its ItemsSource cast to
 * PHIObservableCollectionWpf<GAlarmPropItem>. Entries move between the lists by drag and drop,
 * buttons and the Delete key. A descriptor is paired with an entry when the descriptor's
 * DisplayName equals the entry's Path. Changing AlarmType flows through OnAlarmTypeChanged into
 * Type and then CreateProperties, which rebuilds the left list without the names already on the
 * right. Reordering the right list wraps the remove and the insert in AlarmConfiguration.IsMoving
 * and the OnItemMoving/OnItemMoved calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Collections;

namespace Suite.Controls.GridProperty.UserControls
{
	/// <summary>
	/// Logica di interazione per AlarmPropEditConfig.xaml
	/// </summary>
	public partial class AlarmPropEditConfig : UserControl
	{
		/// <summary>
		/// Its change callback copies the value into Type, so each new alarm type rebuilds the left
		/// list.
		/// </summary>
		public static readonly DependencyProperty AlarmTypeProperty = DependencyProperty.Register("AlarmType", typeof(AlarmTypes), typeof(AlarmPropEditConfig), new PropertyMetadata(OnAlarmTypeChanged));

		/// <summary>
		/// Set to true by PhiTextBox_LostFocus, and nothing in this control sets it back to false.
		/// </summary>
		public static readonly DependencyProperty UpdateAlarmObjProperty = DependencyProperty.Register("UpdateAlarmObj", typeof(bool), typeof(AlarmPropEditConfig), new PropertyMetadata());

		/// <summary>
		/// Must be non-null before a drop or reorder reaches the right list, because those paths
		/// set IsMoving and raise the moving notifications on it.
		/// </summary>
		public static readonly DependencyProperty AlarmConfigurationProperty = DependencyProperty.Register("AlarmConfiguration", typeof(GAlarmPropEdit), typeof(AlarmPropEditConfig), new PropertyMetadata());

		/// <summary>
		/// Holds the list most recently pressed. ListPreviewMouseDown subscribes list_MouseMove on
		/// every press, and list_MouseMove unsubscribes only when there is nothing to drag.
		/// </summary>
		private ItemsControl _dragSource;

		/// <summary>
		/// Starts empty and is filled by CreateProperties. It is the lookup that turns a
		/// GAlarmPropItem.Path back into a descriptor by DisplayName.
		/// </summary>
		private PropertyDescriptorCollection _propertyDescriptors;

		/// <summary>
		/// Compared in the Type setter so that assigning the same type again does not rebuild the
		/// left list.
		/// </summary>
		private AlarmTypes _type;

		public AlarmTypes AlarmType
		{
			get
			{
				return (AlarmTypes)GetValue(AlarmTypeProperty);
			}
			set
			{
				SetValue(AlarmTypeProperty, value);
			}
		}

		public bool UpdateAlarmObj
		{
			get
			{
				return (bool)GetValue(UpdateAlarmObjProperty);
			}
			set
			{
				SetValue(UpdateAlarmObjProperty, value);
			}
		}

		public GAlarmPropEdit AlarmConfiguration
		{
			get
			{
				return (GAlarmPropEdit)GetValue(AlarmConfigurationProperty);
			}
			set
			{
				SetValue(AlarmConfigurationProperty, value);
			}
		}

		public AlarmTypes Type
		{
			get
			{
				return _type;
			}
			set
			{
				// CreateProperties switches on AlarmType, not _type, so the two values must agree;
				// the change callback keeps them equal.
				if (_type != value)
				{
					_type = value;
					lsbColumns.ItemsSource = null;
					CreateProperties();
				}
			}
		}

		public AlarmPropEditConfig()
		{
			_dragSource = new ItemsControl();
			_propertyDescriptors = new PropertyDescriptorCollection(null, readOnly: false);
			InitializeComponent();
			// Filling waits for Loaded because CreateProperties filters against
			// lsbSelectedColumns.Items, which must already be populated.
			lsbColumns.Loaded += delegate(object d, RoutedEventArgs e)
			{
				FillColumnsConfiguration();
			};
			lsbColumns.PreviewMouseDown += ListPreviewMouseDown;
			lsbSelectedColumns.PreviewMouseDown += ListPreviewMouseDown;
			lsbSelectedColumns.Drop += DragDropItem;
			lsbColumns.Drop += DragDropItem;
			// Delete returns the selected right-hand entry to the left list, but only if its Path
			// matches a descriptor; an entry with no match stays where it is.
			lsbSelectedColumns.PreviewKeyDown += delegate(object d, KeyEventArgs e)
			{
				if (e.Key == Key.Delete)
				{
					PHIObservableCollectionWpf<GAlarmPropItem> pHIObservableCollectionWpf2 = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
					ObservableCollection<PropertyDescriptor> obj = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
					if (lsbSelectedColumns.SelectedItem is GAlarmPropItem gAlarmPropItem)
					{
						PropertyDescriptor propertyDescriptor = null;
						for (int i = 0; i < _propertyDescriptors.Count; i++)
						{
							if (_propertyDescriptors[i].DisplayName == gAlarmPropItem.Path)
							{
								propertyDescriptor = _propertyDescriptors[i];
								break;
							}
						}
						if (propertyDescriptor != null)
						{
							pHIObservableCollectionWpf2.Remove(gAlarmPropItem);
							obj.Add(propertyDescriptor);
							lsbSelectedColumns.SelectedIndex = 0;
						}
						lsbColumns.Items.Refresh();
						lsbSelectedColumns.Items.Refresh();
					}
				}
			};
		}

		/// <summary>
		/// d is the list that received the drop. The payload is either a PropertyDescriptor dragged
		/// from the left list or a GAlarmPropItem dragged within or out of the right list.
		/// </summary>
		private void DragDropItem(object d, DragEventArgs e)
		{
			ObservableCollection<PropertyDescriptor> obj = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
			PHIObservableCollectionWpf<GAlarmPropItem> pHIObservableCollectionWpf = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
			PropertyDescriptor propertyDescriptor = e.Data.GetData("System.ComponentModel.ReflectPropertyDescriptor") as PropertyDescriptor;
			if (d.Equals(lsbSelectedColumns))
			{
				AlarmConfiguration.IsMoving = true;
				ListBoxItem visualParent = WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);
				if (propertyDescriptor != null)
				{
					// Maps the display name back to its key in AlarmTypesPaths; with no match,
					// FirstOrDefault yields a default pair whose Key is null.
					KeyValuePair<string, string> keyValuePair = GAlarmPropEdit.AlarmTypesPaths.FirstOrDefault((KeyValuePair<string, string> oItem) => oItem.Value == propertyDescriptor.DisplayName);
					GAlarmPropItem gAlarmPropItem = new GAlarmPropItem(keyValuePair.Key, Type);
					// Dropping on an existing row inserts at that row's index and pushes the row
					// down: a drop on the third row inserts at 2. A drop on empty space appends
					// instead.
					if (visualParent != null)
					{
						int num = lsbSelectedColumns.Items.IndexOf(((ContentControl)visualParent).Content);
						if (num > -1)
						{
							obj.Remove(propertyDescriptor);
							// IsMoving is true only around the removal and is cleared before the
							// insert.
							AlarmConfiguration.IsMoving = false;
							pHIObservableCollectionWpf.Insert(num, gAlarmPropItem);
							if (lsbSelectedColumns.SelectedIndex != num)
							{
								lsbSelectedColumns.SelectedIndex = num;
								lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
							}
						}
					}
					else
					{
						obj.Remove(propertyDescriptor);
						AlarmConfiguration.IsMoving = false;
						pHIObservableCollectionWpf.Add(gAlarmPropItem);
					}
				}
				else
				{
					// No descriptor means this is a reorder inside the right list; a payload of
					// neither type just clears IsMoving.
					GAlarmPropItem gAlarmPropItem2 = e.Data.GetData(typeof(GAlarmPropItem)) as GAlarmPropItem;
					if (gAlarmPropItem2 == null)
					{
						AlarmConfiguration.IsMoving = false;
						return;
					}
					if (visualParent != null)
					{
						int num2 = lsbSelectedColumns.Items.IndexOf(((ContentControl)visualParent).Content);
						if (num2 > -1)
						{
							pHIObservableCollectionWpf.Remove(gAlarmPropItem2);
							AlarmConfiguration.OnItemMoving();
							AlarmConfiguration.IsMoving = false;
							pHIObservableCollectionWpf.Insert(num2, gAlarmPropItem2);
							AlarmConfiguration.OnItemMoved();
						}
						if (lsbSelectedColumns.SelectedIndex != num2)
						{
							lsbSelectedColumns.SelectedIndex = num2;
							lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
						}
					}
					else
					{
						pHIObservableCollectionWpf.Remove(gAlarmPropItem2);
						AlarmConfiguration.OnItemMoving();
						AlarmConfiguration.IsMoving = false;
						pHIObservableCollectionWpf.Add(gAlarmPropItem2);
						AlarmConfiguration.OnItemMoved();
						// After an append, the appended last entry becomes the selection.
						lsbSelectedColumns.SelectedIndex = lsbSelectedColumns.Items.Count - 1;
						lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
					}
				}
			}
			else if (d.Equals(lsbColumns))
			{
				// A right-hand entry dropped on the left list goes back as its descriptor; the
				// Contains check keeps the descriptor from being listed twice.
				if (e.Data.GetData(typeof(GAlarmPropItem)) is GAlarmPropItem gAlarmPropItem3)
				{
					PropertyDescriptor propertyDescriptor2 = null;
					for (int i = 0; i < _propertyDescriptors.Count; i++)
					{
						if (_propertyDescriptors[i].DisplayName == gAlarmPropItem3.Path)
						{
							propertyDescriptor2 = _propertyDescriptors[i];
							break;
						}
					}
					if (propertyDescriptor2 != null)
					{
						pHIObservableCollectionWpf.Remove(gAlarmPropItem3);
						if (!obj.Contains(propertyDescriptor2))
						{
							obj.Add(propertyDescriptor2);
						}
					}
				}
				// After an entry is returned, the selection falls back to the first remaining
				// right-hand entry.
				if (lsbSelectedColumns.Items.Count > 0)
				{
					lsbSelectedColumns.SelectedIndex = 0;
					lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[0];
				}
			}
			lsbColumns.Items.Refresh();
			lsbSelectedColumns.Items.Refresh();
		}

		/// <summary>
		/// Marks the pressed list as a drop target and starts watching for a drag gesture on it.
		/// </summary>
		private void ListPreviewMouseDown(object d, MouseButtonEventArgs e)
		{
			_dragSource = d as ItemsControl;
			_dragSource.AllowDrop = true;
			_dragSource.MouseMove += list_MouseMove;
		}

		/// <summary>
		/// A drag starts only while the left button is held and the list has a selected
		/// PropertyDescriptor or GAlarmPropItem. The DataObject wraps that object, so DragDropItem
		/// reads it back by its type or format name.
		/// </summary>
		private void list_MouseMove(object d, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DataObject dataObject = null;
				if (d is ListBox)
				{
					if (((ListBox)d).SelectedItem is PropertyDescriptor)
					{
						if (((ListBox)d).SelectedItem != null)
						{
							dataObject = new DataObject(((ListBox)d).SelectedItem as PropertyDescriptor);
						}
					}
					else if (((ListBox)d).SelectedItem is GAlarmPropItem && ((ListBox)d).SelectedItem != null)
					{
						dataObject = new DataObject(((ListBox)d).SelectedItem as GAlarmPropItem);
					}
				}
				if (dataObject == null)
				{
					_dragSource.MouseMove -= list_MouseMove;
					return;
				}
				// DoDragDrop blocks until the drop ends, so DragDropItem runs before this call
				// returns.
				DragDrop.DoDragDrop((DependencyObject)(ItemsControl)d, dataObject, DragDropEffects.Link);
			}
		}

		private void btSendLeftToRight_Click(object d, RoutedEventArgs e)
		{
			ObservableCollection<PropertyDescriptor> obj = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
			PHIObservableCollectionWpf<GAlarmPropItem> obj2 = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
			PropertyDescriptor propertyDescriptor = lsbColumns.SelectedItem as PropertyDescriptor;
			// The handler rebuilds the left list each time the right collection changes, which
			// keeps both lists consistent after the insert.
			obj2.RegisterOnCollectionChanged(SelectedColumnsOnCollectionChanged);
			if (propertyDescriptor != null)
			{
				KeyValuePair<string, string> keyValuePair = GAlarmPropEdit.AlarmTypesPaths.FirstOrDefault((KeyValuePair<string, string> oItem) => oItem.Value == propertyDescriptor.DisplayName);
				GAlarmPropItem gAlarmPropItem = new GAlarmPropItem(keyValuePair.Key, Type);
				// The target index is the descriptor's position on the left, capped at the right
				// list's count. For example, left index 5 with 3 right entries inserts at 3 (an
				// append), while left index 1 inserts at 1.
				int num = ((lsbSelectedColumns.Items.Count >= lsbColumns.Items.IndexOf(propertyDescriptor)) ? lsbColumns.Items.IndexOf(propertyDescriptor) : lsbSelectedColumns.Items.Count);
				if (num > -1)
				{
					obj.Remove(propertyDescriptor);
					obj2.Insert(num, gAlarmPropItem);
				}
				// Both branches give 0, so the left selection always resets to the first row; the
				// item is set only when a row exists.
				lsbColumns.SelectedIndex = ((lsbColumns.Items.Count != 0) ? 0 : lsbColumns.Items.Count);
				if (!lsbColumns.Items.IsEmpty)
				{
					lsbColumns.SelectedItem = lsbColumns.Items[lsbColumns.SelectedIndex];
				}
			}
		}

		private void btSendRightToLeft_Click(object d, RoutedEventArgs e)
		{
			RemoveSelectedItem();
		}

		private void btSendItemUp_Click(object d, RoutedEventArgs e)
		{
			MoveItemSelected(EnumDestinationItem.Up);
		}

		private void btSendItemDown_Click(object d, RoutedEventArgs e)
		{
			MoveItemSelected(EnumDestinationItem.Down);
		}

		private void RemoveSelectedItem()
		{
			PHIObservableCollectionWpf<GAlarmPropItem> obj = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
			// Registered before the removal so that the removal triggers a rebuild and the removed
			// entry's descriptor reappears on the left.
			obj.RegisterOnCollectionChanged(SelectedColumnsOnCollectionChanged);
			obj.Remove(lsbSelectedColumns.SelectedItem as GAlarmPropItem);
			lsbSelectedColumns.ItemsSource = obj;
			lsbSelectedColumns.Items.Refresh();
			lsbSelectedColumns.SelectedIndex = 0;
			lsbColumns.SelectedIndex = ((lsbColumns.Items.Count != 0) ? 0 : lsbColumns.Items.Count);
			if (!lsbColumns.Items.IsEmpty)
			{
				lsbColumns.SelectedItem = lsbColumns.Items[lsbColumns.SelectedIndex];
			}
		}

		/// <summary>
		/// Shifts the selected entry by one place. A target outside the list is ignored: Up at
		/// index 0 gives -1, and Down on the last entry gives Count.
		/// </summary>
		private void MoveItemSelected(EnumDestinationItem enDest)
		{
			int num = lsbSelectedColumns.SelectedIndex;
			int num2 = num + 1;
			if (enDest == EnumDestinationItem.Up)
			{
				num2 = num - 1;
			}
			PHIObservableCollectionWpf<GAlarmPropItem> pHIObservableCollectionWpf = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
			if (lsbSelectedColumns.SelectedItem != null && num2 < pHIObservableCollectionWpf.Count && num2 > -1)
			{
				AlarmConfiguration.IsMoving = true;
				GAlarmPropItem gAlarmPropItem = (GAlarmPropItem)lsbSelectedColumns.SelectedItem;
				// The entry is captured before removal because SelectedItem no longer points to it
				// once it is removed.
				pHIObservableCollectionWpf.Remove((GAlarmPropItem)lsbSelectedColumns.SelectedItem);
				AlarmConfiguration.OnItemMoving();
				AlarmConfiguration.IsMoving = false;
				pHIObservableCollectionWpf.Insert(num2, gAlarmPropItem);
				AlarmConfiguration.OnItemMoved();
				lsbSelectedColumns.SelectedIndex = num2;
			}
		}

		/// <summary>
		/// Switches the enclosing TabControl to its second tab, if the list sits inside one.
		/// </summary>
		private void lsbSelectedColumns_MouseDoubleClick(object d, MouseButtonEventArgs e)
		{
			TabControl visualParent = WPFHelper.GetVisualParent<TabControl>(d as Visual);
			if (visualParent != null)
			{
				visualParent.SelectedIndex = 1;
			}
		}

		/// <summary>
		/// Reassigns the right list's SelectedItem from its own SelectedIndex.
		/// </summary>
		private void lsbColumns_MouseDoubleClick(object d, RoutedEventArgs e)
		{
			if (lsbSelectedColumns.SelectedIndex > -1)
			{
				lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
			}
		}

		private void lsbSelectedColumns_MouseDoubleClick_1(object d, RoutedEventArgs e)
		{
			if (lsbSelectedColumns.SelectedIndex > -1)
			{
				lsbColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
			}
		}

		/// <summary>
		/// Raises UpdateAlarmObj when a text box in the control loses focus.
		/// </summary>
		private void PhiTextBox_LostFocus(object d, RoutedEventArgs e)
		{
			UpdateAlarmObj = true;
		}

		/// <summary>
		/// Runs on the left list's Loaded event. It builds the left list, then subscribes to
		/// right-hand changes only when the ItemsSource has the expected collection type.
		/// </summary>
		private void FillColumnsConfiguration()
		{
			CreateProperties();
			PHIObservableCollectionWpf<GAlarmPropItem> pHIObservableCollectionWpf = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
			if (pHIObservableCollectionWpf != null)
			{
				pHIObservableCollectionWpf.RegisterOnCollectionChanged(SelectedColumnsOnCollectionChanged);
			}
		}

		/// <summary>
		/// Rebuilds the left list in place from every browsable descriptor, then removes each
		/// descriptor named by a right-hand Path. For example, descriptors A, B and C with right
		/// Paths {B} leave A and C. Null entries are skipped.
		/// </summary>
		private void SelectedColumnsOnCollectionChanged(object d, NotifyCollectionChangedEventArgs e)
		{
			PHIObservableCollectionWpf<GAlarmPropItem> obj = d as PHIObservableCollectionWpf<GAlarmPropItem>;
			ObservableCollection<PropertyDescriptor> obj2 = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
			// Clears and refills the same collection instance rather than replacing it, so the
			// left ItemsSource stays attached.
			obj2.Clear();
			foreach (PropertyDescriptor item in _propertyDescriptors)
			{
				if (item.IsBrowsable)
				{
					obj2.Add(item);
				}
			}
			if (obj != null)
			{
				foreach (GAlarmPropItem item2 in obj)
				{
					if (item2 == null)
					{
						continue;
					}
					for (int i = 0; i < _propertyDescriptors.Count; i++)
					{
						if (_propertyDescriptors[i].DisplayName == item2.Path)
						{
							obj2.Remove(_propertyDescriptors[i]);
						}
					}
				}
			}
			lsbColumns.Items.Refresh();
		}

		/// <summary>
		/// Bit and Int share one item type. Any other AlarmType leaves the previous descriptors in
		/// place.
		/// </summary>
		private void CreateProperties()
		{
			switch (AlarmType)
			{
			case AlarmTypes.Bit:
			case AlarmTypes.Int:
				_propertyDescriptors = TypeDescriptor.GetProperties(typeof(GAlarmBitIntItem), new Attribute[1] { BrowsableAttribute.Yes });
				break;
			case AlarmTypes.Real:
				_propertyDescriptors = TypeDescriptor.GetProperties(typeof(GAlarmRealItem), new Attribute[1] { BrowsableAttribute.Yes });
				break;
			case AlarmTypes.String:
				_propertyDescriptors = TypeDescriptor.GetProperties(typeof(GAlarmStringItem), new Attribute[1] { BrowsableAttribute.Yes });
				break;
			}
			ObservableCollection<PropertyDescriptor> observableCollection = new ObservableCollection<PropertyDescriptor>();
			foreach (PropertyDescriptor item in _propertyDescriptors)
			{
				bool flag = true;
				// Every right-hand item is cast to GAlarmPropItem, and a descriptor is kept only
				// when no entry's Path equals its DisplayName.
				foreach (object item2 in lsbSelectedColumns.Items)
				{
					if (((GAlarmPropItem)item2).Path == item.DisplayName)
					{
						flag = false;
					}
				}
				if (flag)
				{
					observableCollection.Add(item);
				}
			}
			// Replaces the left ItemsSource with a new instance, which the other handlers then
			// cast and modify.
			lsbColumns.ItemsSource = observableCollection;
		}

		/// <summary>
		/// Static callback required by the dependency property; it forwards the new value to the
		/// instance's Type setter.
		/// </summary>
		private static void OnAlarmTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AlarmPropEditConfig alarmPropEditConfig = (AlarmPropEditConfig)d;
			alarmPropEditConfig.Type = alarmPropEditConfig.AlarmType;
		}
	}
}
