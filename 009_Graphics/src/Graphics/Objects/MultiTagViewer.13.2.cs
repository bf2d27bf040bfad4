using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using MultiTagViewerScripts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
	{
#if false // repeat of MultiTagViewer.13.cs
		public override Type getScriptWrapper()
		{
			return typeof(IMultitagViewer);
		}
		public override IAbstractGObject getScriptWrapperObject()
		{
			return new MultiTagViewerScript(this);
		}
#endif

		private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (!IsSubscribed)
				e.Handled = true;
		}

#if false // repeat of MultiTagViewer.13.cs
		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
			{
				if (Keyboard.FocusedElement is DataGridCell)
					e.Handled = true;
			}
			else if (e.Key == Key.Tab)
			{
				DataGrid dg = e.Source as DataGrid;
				if (dg != null)
				{
					int row = 0;
					DataGridCellInfo dgci = dg.CurrentCell;

					// Items carry an absolute Index; subtracting Config.StartIndex turns it into a
					// position in dg.Items. With StartIndex 10, the item with Index 12 is row 2.
					row = (dgci.Item as MultiTagViewerRow).Index - Config.StartIndex;

					int column = 0;
					column = dgci.Column.DisplayIndex;

					// Shift+Tab on the first column wraps to the last column of the previous row;
					// on row 0 it stays put. Tab on the last column wraps to column 0 of the next
					// row, and on the last row it stays put.
					if (Keyboard.Modifiers == ModifierKeys.Shift)
					{
						if (column == 0)
						{
							if (row > 0)
							{
								--row;
								column = dg.Columns.Count - 1;
							}
						}
						else
						{
							--column;
						}
					}
					else if (column == dg.Columns.Count - 1)
					{
						if (row < dg.Items.Count - 1)
						{
							++row;
							column = 0;
						}
					}
					else if (column < dg.Columns.Count - 1)
					{
						++column;
					}

					FocusCellAndEdit(dg, row, column);

					// Marked handled so the default Tab focus move does not run after the cell has
					// already been chosen.
					e.Handled = true;
				}
			}
		}
#endif

		private void FocusCellAndEdit(DataGrid grid, int row, int column)
		{
			if (grid != null)
			{
				if (grid.Items.Count > row)
				{
					if (grid.Columns.Count > column)
					{
						// The selection unit is switched to cell mode only while the current cell
						// is set, then restored to full-row selection.
						grid.SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;
						grid.SelectedCells.Clear();

						grid.CurrentCell = new DataGridCellInfo(grid.Items[row], grid.Columns[column]);
						grid.SelectionUnit = DataGridSelectionUnit.FullRow;

						grid.BeginEdit();

						DataGridCellInfo dgci = grid.CurrentCell;
						KeyValuePair<Guid, MultiTagViewerRowItemWrapper> currentItem = (dgci.Item as MultiTagViewerRow).Current;
						// Text is selected only when the row's current item exists and asks for
						// SelectTextOnFocus; otherwise the cell is left in edit mode with the
						// default caret.
						if (currentItem.Value == null) return;

						if (currentItem.Value.MultiTagItem == null) return;

						if (!currentItem.Value.MultiTagItem.SelectTextOnFocus) return;

						DataGridCell cell = DataGridHelper.GetCell(dataGrid, row, column);
						if (cell != null)
						{
							var box = WPFHelper.FindVisualChild<TextBox>((ContentPresenter)cell.Content);
							if (box != null)
							{
								box.Focus();
								box.SelectAll();
							}
						}
					}
				}
			}
		}

		public override void LoadContainer()
		{
			// Skipped entirely when running on the thread named "SaveHTMLThread", so no
			// expressions or column data get attached to this screen there.
			if (Thread.CurrentThread.Name != "SaveHTMLThread")
            {
				base.LoadContainer();

				lineStyle.Expression.Container = this;
				alternatedLineStyle.Expression.Container = this;
				selectedLineStyle.Expression.Container = this;
				background.Expression.Container = this;
				headerBackgroundBrush.Expression.Container = this;
				headerForegroundBrush.Expression.Container = this;
				borderColorBrush.Expression.Container = this;
				selectedGridIndex.Container = this;
				selectedArrayIndex.Container = this;

				LoadColumnData();
			}
		}

		private void LoadColumnData()
        {
			foreach (var col in Config.ColumnsFields)
				col.LoadComponentData(this);
		}

		public override void CleanContainer()
		{
			try
			{
				base.CleanContainer();

				lineStyle.Expression.Container = null;
				alternatedLineStyle.Expression.Container = null;
				selectedLineStyle.Expression.Container = null;
				background.Expression.Container = null;
				headerBackgroundBrush.Expression.Container = null;
				headerForegroundBrush.Expression.Container = null;
				borderColorBrush.Expression.Container = null;
				selectedGridIndex.Container = null;
				selectedArrayIndex.Container = null;

				foreach (var col in Config.ColumnsFields)
					col.CleanContainer();

			}
			catch (Exception exc)
			{
				// Outside runtime, exceptions during cleanup are swallowed silently; at runtime
				// they are logged and not rethrown.
				if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
					return;

				RuntimeLogger.Log(LogLevel.MessageSeverity.Normal, RuntimeSource.EngineStartup, exc);
			}
		}
	}
}
