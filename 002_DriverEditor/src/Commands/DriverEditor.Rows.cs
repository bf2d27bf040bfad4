using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Commands;
using DriverEditor;
using Kernel.Helpers.Drivers;
using Memento;

// The undo steps the driver view records (DriverView.Publish.cs, .CutCopy.cs, .AddRemoveItems.cs; the last two name theirs in DriverEditor) and no file declared, written from
// those calls as the steps of Commands/DriverEditor.cs are: each holds the value to put back and the position of its
// target in the view's list (the document, or the tags grid whose rows are the view's items), and Restore returns
// the step that undoes it.

namespace WriteOnTagChangedInBlockMementos
{
	class WriteOnTagChangedInBlockCommand : MementoBase
	{
		private bool m_value;
		private int m_index;

		public WriteOnTagChangedInBlockCommand(int index, bool value)
		{ m_index = index; m_value = value; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument p = (DriverDocument)o[m_index];
			WriteOnTagChangedInBlockCommand r = new WriteOnTagChangedInBlockCommand(m_index, p.WriteOnTagChangedInBlock);
			p.WriteOnTagChangedInBlock = m_value;
			return r;
		}
	}
}

namespace PropertyMementos
{
	class DriverUpdatePropertyCommand : MementoBase
	{
		private string m_value;
		private int m_index;
		private int m_property;

		public DriverUpdatePropertyCommand(int index, string value, int property)
		{ m_index = index; m_value = value; m_property = property; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument p = (DriverDocument)o[m_index];
			DriverUpdatePropertyCommand r = new DriverUpdatePropertyCommand(m_index, p.PropsDocument[m_property].Value, m_property);
			p.PropsDocument[m_property].Value = m_value;
			return r;
		}
	}
}

namespace DriverRowMementos
{
	/// <summary>
	/// A grid row before an edit of its item: the item is kept as a copy, as the view passes the item it is about to
	/// change; Restore puts the copy back in the row.
	/// </summary>
	class DriverRowCommand : MementoBase
	{
		private int m_index;
		private int m_row;
		private int m_newRow;
		private IDriverItem m_item;

		public DriverRowCommand(int index, int row, int newRow, IDriverItem item)
		{ m_index = index; m_row = row; m_newRow = newRow; m_item = (IDriverItem)item.Clone(); }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			ObservableCollection<IDriverItem> items = ((DataGrid)o[m_index]).ItemsSource as ObservableCollection<IDriverItem>;
			DriverRowCommand r = new DriverRowCommand(m_index, m_newRow, m_row, items[m_newRow]);
			items[m_newRow] = m_item;
			return r;
		}
	}
}

namespace DriverEditor
{
	/// <summary>
	/// A row removed from the grid: Restore inserts its item again at its row.
	/// </summary>
	class RemoveRowMemento : MementoBase
	{
		private int m_index;
		private int m_row;
		private IDriverItem m_item;

		public RemoveRowMemento(int index, int row, IDriverItem item)
		{ m_index = index; m_row = row; m_item = item; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			ObservableCollection<IDriverItem> items = ((DataGrid)o[m_index]).ItemsSource as ObservableCollection<IDriverItem>;
			items.Insert(m_row, m_item);
			return new AddItemMemento(m_index, m_row);
		}
	}

	/// <summary>
	/// A row added to the grid (by default the last one): Restore removes it.
	/// </summary>
	class AddItemMemento : MementoBase
	{
		private int m_index;
		private int m_row;

		public AddItemMemento(int index, int row = -1)
		{ m_index = index; m_row = row; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			ObservableCollection<IDriverItem> items = ((DataGrid)o[m_index]).ItemsSource as ObservableCollection<IDriverItem>;
			int row = m_row < 0 ? items.Count - 1 : m_row;
			RemoveRowMemento r = new RemoveRowMemento(m_index, row, items[row]);
			items.RemoveAt(row);
			return r;
		}
	}
}
