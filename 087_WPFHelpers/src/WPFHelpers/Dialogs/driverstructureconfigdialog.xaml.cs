/*
 * Edits a driver structure (its name, its data type and its member items with byte offsets) in a
 * dialog and hands the result back through the DriverStructure property after OK. The constructor
 * clones the structure and each item, and it subscribes to each item clone's property changes.
 * Choosing a new data type rebuilds the items from the matching UDT's tags and may auto-generate a
 * name. Size changes on any item recompute every offset. The name check is a static delegate
 * shared by all dialog instances, so registering it affects every open dialog.
 */
using ConfigSuite.Internationalization;
using Kernel.Collections;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFHelpers.Dialogs
{
	public partial class DriverStructureConfigDialog : Window
	{
		public delegate bool CheckDriverStructureName(string name);

		private DriverStructure driverStructureInt;

		private PHIObservableCollection<DriverStructureItem> iList;

		private static CheckDriverStructureName CheckDriverStructureNameInt;

		public static event CheckDriverStructureName CheckDriverStructureNameEvent
		{
			add
			{
				// Lock-free update: if another thread replaced the field between the read and the
				// CompareExchange, the loop rereads and retries the combine.
				CheckDriverStructureName checkDriverStructureName = CheckDriverStructureNameInt;
				CheckDriverStructureName checkDriverStructureName2;
				do
				{
					checkDriverStructureName2 = checkDriverStructureName;
					CheckDriverStructureName value2 = (CheckDriverStructureName)Delegate.Combine(checkDriverStructureName2, value);
					checkDriverStructureName = Interlocked.CompareExchange(ref CheckDriverStructureNameInt, value2, checkDriverStructureName2);
				}
				while ((object)checkDriverStructureName != checkDriverStructureName2);
			}
			remove
			{
				CheckDriverStructureName checkDriverStructureName = CheckDriverStructureNameInt;
				CheckDriverStructureName checkDriverStructureName2;
				do
				{
					checkDriverStructureName2 = checkDriverStructureName;
					CheckDriverStructureName value2 = (CheckDriverStructureName)Delegate.Remove(checkDriverStructureName2, value);
					checkDriverStructureName = Interlocked.CompareExchange(ref CheckDriverStructureNameInt, value2, checkDriverStructureName2);
				}
				while ((object)checkDriverStructureName != checkDriverStructureName2);
			}
		}

		/// <summary>
		/// Does nothing while LogicalCompiler.ValidatingApplication is set. Otherwise, any entries
		/// with the same method are removed first, so repeated registration leaves a single entry.
		/// </summary>
		public void RegisterCheckDriverStructureName(CheckDriverStructureName handler)
		{
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			if (CheckDriverStructureNameInt != null)
			{
				UnregisterCheckDriverStructureName(handler);
			}
			CheckDriverStructureNameEvent += handler;
		}

		public void UnregisterCheckDriverStructureName(CheckDriverStructureName handler)
		{
			if (CheckDriverStructureNameInt == null)
			{
				return;
			}
			Delegate[] invocationList = CheckDriverStructureNameInt.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				Delegate @delegate = invocationList[i];
				// Matching is by method only, not target, so a handler registered by another
				// dialog instance with the same method is also removed.
				if (@delegate.Method == handler.Method)
				{
					CheckDriverStructureNameEvent -= (CheckDriverStructureName)@delegate;
				}
			}
		}

		public DriverStructureConfigDialog(DriverStructure driverStructure, Dictionary<string, int> otherStructures)
		{
			InitializeComponent();
			DriverHelper.UpdatePlcTypes(otherStructures);
			// The dialog writes only to this clone and to the item clones, so Cancel leaves the
			// passed structure's items untouched.
			driverStructureInt = driverStructure.Clone();
			iList = new PHIObservableCollection<DriverStructureItem>();
			foreach (DriverStructureItem item2 in driverStructureInt.Items)
			{
				DriverStructureItem item = item2.Clone();
				item.RegisterOnPropertyChanged(Item_PropertyChanged);
				iList.Add(item);
			}
			dgStructures.ItemsSource = iList;
			cbDataType.ItemsSource = new List<string>(TagManager.UDTList);
			// Set before the SelectionChanged hook below, so the initial selection does not
			// rebuild the items. IndexOf returns -1 for an unknown type, leaving nothing selected.
			cbDataType.SelectedIndex = cbDataType.Items.IndexOf(driverStructure.DataType);
			tbName.Text = driverStructureInt.Name;
			cbDataType.SelectionChanged += CbDataType_SelectionChanged;
		}

		public DriverStructure DriverStructure => driverStructureInt;

		private bool ValidateName()
		{
			// An unchanged name is accepted without a check. A changed name is rejected when no
			// handler is registered, because of the "?? false".
			if (driverStructureInt.Name != tbName.Text)
			{
				CheckDriverStructureName checkDriverStructureName = CheckDriverStructureNameInt;
				if (!(checkDriverStructureName?.Invoke(tbName.Text) ?? false))
				{
					CustomMessageBox.Show(StringTable.DriverStructureConfig_Add_Error, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
					return false;
				}
			}
			return true;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (!ValidateName())
			{
				return;
			}
			driverStructureInt.Name = tbName.Text;
			// Copies the list so later edits to iList do not reach the stored items.
			driverStructureInt.Items = new List<DriverStructureItem>(iList);
			driverStructureInt.DataType = ((cbDataType.SelectedItem != null) ? cbDataType.SelectedItem.ToString() : "");
            cbDataType.SelectionChanged -= new SelectionChangedEventHandler(CbDataType_SelectionChanged);
			base.DialogResult = true;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = false;
            cbDataType.SelectionChanged -= new SelectionChangedEventHandler(CbDataType_SelectionChanged);
		}

		private void CbDataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			TagManager value;
			if (cbDataType.SelectedItem == null)
			{
				return;
			}
			// On "No", the handler is detached while the old selection is restored so the restore
			// does not raise this prompt again. The handler then returns, leaving the current
			// members as they are.
			if (e.RemovedItems != null && e.RemovedItems.Count > 0 && MessageBox.Show(StringTable.DriverStructureConfig_ChangeType_Question, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
			{
                cbDataType.SelectionChanged -= new SelectionChangedEventHandler(CbDataType_SelectionChanged);
                cbDataType.SelectedItem = e.RemovedItems[0].ToString();
                cbDataType.SelectionChanged += new SelectionChangedEventHandler(CbDataType_SelectionChanged);
				return;
			}
			// Auto-names only when the name is empty or its base matches the base of some type
			// option, e.g. "Motor_2" has base "Motor". Candidates run "Motor", "Motor_1",
			// "Motor_2"… until the check accepts one. With no handler registered, the first
			// candidate is taken.
			if (cbDataType.SelectedItem != null && (string.IsNullOrEmpty(tbName.Text) || LstHasOptionEndingWith(tbName.Text)))
			{
				string original = cbDataType.SelectedItem.ToString();
				string text = original;
				int num = 1;
				while (true)
				{
					CheckDriverStructureName checkDriverStructureName = CheckDriverStructureNameInt;
					if (checkDriverStructureName == null || checkDriverStructureName(text))
					{
						break;
					}
					text = original + "_" + num;
					num++;
				}
				tbName.Text = text;
			}
			string text2 = cbDataType.SelectedItem.ToString();
			// UDT keys are looked up upper-cased, so "motor" and "MOTOR" find the same type.
			if (TagManager.UDTs.TryGetValue(text2.ToUpper(), out value))
			{
				// Unsubscribing before Clear stops discarded items from triggering offset updates.
				foreach (DriverStructureItem item in iList)
				{
					item.UnregisterOnPropertyChanged(Item_PropertyChanged);
				}
				iList.Clear();
				foreach (AbstractTypeString tag in value.Tags.OfType<AbstractTypeString>())
				{
					// Non-vector tags get ArraySize 1. Vectors get their element count.
					DriverStructureItem item2 = new DriverStructureItem
					{
						Member = tag.AtomicName,
						Type = tag.StringType,
						ArraySize = ((!(tag is AbstractVector abstractVector)) ? 1 : abstractVector.Count)
					};
					item2.RegisterOnPropertyChanged(Item_PropertyChanged);
					iList.Add(item2);
				}
				UpdateItemOffsets();
			}
		}

		private string SplitNameAndNumber(string name)
		{
			// The lazy first group with an optional trailing "_digits" strips only the last
			// numeric suffix: "A_1_2" gives "A_1", and "Pump" stays "Pump".
			Match match = Regex.Match(name, "^(.*?)(?:_(\\d+))?$");
			if (!match.Success)
			{
				return name;
			}
			return match.Groups[1].Value;
		}

		private bool LstHasOptionEndingWith(string name)
		{
			string @base = SplitNameAndNumber(name);
			return cbDataType.Items.OfType<object>().Select((object item) => item.ToString()).Select(SplitNameAndNumber)
				.Any((string existingBase) => existingBase == @base);
		}

		private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only properties that change an item's length affect the offsets of the items after
			// it.
			if (e.PropertyName == "ArraySize" || e.PropertyName == "Length")
			{
				UpdateItemOffsets();
			}
		}

		private void UpdateItemOffsets()
		{
			if (iList == null)
			{
				return;
			}
			// Offsets are running sums of the preceding lengths. For example, lengths 4, 2 and 8
			// give offsets 0, 4 and 6.
			int num = 0;
			foreach (DriverStructureItem i in iList)
			{
				i.Offset = num;
				num += i.GetItemLength();
			}
		}

		/// <summary>
		/// Selects all text so that typing replaces the field's contents.
		/// </summary>
		private void OnFocus(object sender, RoutedEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				textBox.Focus();
				textBox.SelectAll();
			}
		}
	}
}
