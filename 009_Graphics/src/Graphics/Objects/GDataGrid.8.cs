/*
 * Builds the WPF styles for the grid's cells and columns, and turns change notifications from the
 * editor property objects into style rebuilds and named change records. ProcessPropertyChanged
 * identifies the sender by reference and picks a group: header settings rebuild the header styles,
 * and cell settings rebuild the cell styles. Each group then reports the change through SetChanged
 * under a fixed name. Other config changes rebuild the grid columns before the cell styles,
 * because BuildCellStyles styles the column objects that already exist.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Kernel;
using WPFHelpers.Controls;
using TextAlignment = System.Windows.TextAlignment;

namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
		#region Private properties

		/// <summary>
		/// Builds one cell style from the cell font, alignment, wrapping and config brushes, then
		/// gives each text column its own element style. The loop uses the same index for
		/// dataGrid.Columns and dataGridConfig.Columns, so both lists must be in the same order,
		/// and the config list must be at least as long as the grid's.
		/// </summary>
		private void BuildCellStyles()
		{
			Style sCell = new Style();
			sCell.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0)));
			sCell.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Top));
			sCell.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, ToTextAlignment(cellTextAlignment.SelectedIndex)));
			sCell.Setters.Add(new Setter(TextBlock.TextWrappingProperty, ToTextWrapping(textWrapping.SelectedIndex)));
			sCell.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new System.Windows.Media.FontFamily(cellFont.Family)));
			// Only a value of exactly true gives Italic; false or any other value gives Normal.
			sCell.Setters.Add(new Setter(TextBlock.FontStyleProperty, (System.Windows.FontStyle)new System.Windows.FontStyleConverter().ConvertFrom(cellFont.Italic == true ? "Italic" : "Normal")));
			// OpenType weights run from 1 to 999, for example 400 for normal and 700 for bold.
			sCell.Setters.Add(new Setter(TextBlock.FontWeightProperty, System.Windows.FontWeight.FromOpenTypeWeight(cellFont.Weight)));
			sCell.Setters.Add(new Setter(TextBlock.FontSizeProperty, cellFont.Size));
			// The border uses the background brush, so the cell borders blend into the cell.
			sCell.Setters.Add(new Setter(Control.BorderBrushProperty, dataGridConfig.CellBackground.SelectedBrush));
			sCell.Setters.Add(new Setter(Control.BackgroundProperty, dataGridConfig.CellBackground.SelectedBrush));
			sCell.Setters.Add(new Setter(Control.ForegroundProperty, dataGridConfig.CellForeground.SelectedBrush));

			// While a cell is selected, these setters replace the base brushes, and the base
			// brushes come back when it is deselected.
			Trigger dtRow = new Trigger();
			dtRow.Property = DataGridCell.IsSelectedProperty;
			dtRow.Value = true;
			dtRow.Setters.Add(new Setter(Control.BorderBrushProperty, dataGridConfig.SelectedCellBackground.SelectedBrush));
			dtRow.Setters.Add(new Setter(Control.BackgroundProperty, dataGridConfig.SelectedCellBackground.SelectedBrush));
			dtRow.Setters.Add(new Setter(Control.ForegroundProperty, dataGridConfig.SelectedCellForeground.SelectedBrush));
			sCell.Triggers.Add(dtRow);

			dataGrid.CellStyle = sCell;
			dataGrid.RowHeight = cellHeight.Value;

			for (int ncol = 0; ncol < dataGrid.Columns.Count; ncol++)
			{
				// A column that is not a text column is skipped, but the index still advances, so
				// the config entries stay matched by position.
				DataGridTextColumn col = dataGrid.Columns[ncol] as DataGridTextColumn;
				if (col == null)
					continue;
				Style sHeader = new Style();
				// The column's own CellAlign sets the text alignment here, not the grid-wide
				// cellTextAlignment.
				sHeader.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, ToTextAlignment(dataGridConfig.Columns[ncol].CellAlign)));
				sHeader.Setters.Add(new Setter(TextBlock.TextWrappingProperty, ToTextWrapping(textWrapping.SelectedIndex)));
				sHeader.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(2, 1, 2, 1)));
				col.ElementStyle = sHeader;
			}
		}

		/// <summary>
		/// Rebuilds both the header and the cell styles in one call.
		/// </summary>
		private void RefreshStyles()
		{
			BuildHeaderStyles();
			BuildCellStyles();
		}

		#endregion Private properties

		protected override void ProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// This notification is ignored completely, with no rebuild and no change record.
			if (e.PropertyName == "IsCommonPropertyEqual")
				return;

			if (obj == headerFont || obj == headerTextAlignment || obj == headerHeight ||
				(obj == dataGridConfig && (e.PropertyName == "HeaderForeground" || e.PropertyName == "HeaderBackground")))
			{
				BuildHeaderStyles();

				if (obj == headerTextAlignment)
				{
					SetChanged("HeaderTextAlignment");
					return;
				}
				if (obj == headerFont)
				{
					SetChanged("HeaderFormat");
					return;
				}
				if (obj == headerHeight)
				{
					SetChanged("HeaderHeight");
					return;
				}

				// Only the dataGridConfig brush properties reach this point, and they are recorded
				// under their own property name.
				SetChanged(e.PropertyName);
				return;
			}

			// A change to headerWrapping rebuilds the cell styles and the header styles,
			// and it is recorded as "HeaderWrapping".
			if (obj == cellFont || obj == cellTextAlignment || obj == textWrapping || obj == headerWrapping || obj == cellHeight ||
				(obj == dataGridConfig && (e.PropertyName == "CellForeground" || e.PropertyName == "CellBackground" ||
					e.PropertyName == "SelectedCellForeground" || e.PropertyName == "SelectedCellBackground")))
			{
				BuildCellStyles();
				if (obj == headerWrapping)
					BuildHeaderStyles();

				if (obj == cellTextAlignment)
				{
					SetChanged("CellTextAlignment");
					return;
				}
				if (obj == cellFont)
				{
					SetChanged("CellFormat");
					return;
				}
				if (obj == cellHeight)
				{
					SetChanged("CellHeight");
					return;
				}
				if (obj == textWrapping)
				{
					SetChanged("TextWrapping");
					return;
				}
				if (obj == headerWrapping)
				{
					SetChanged("HeaderWrapping");
					return;
				}

				SetChanged(e.PropertyName);
				return;
			}

			if (obj == dataGridConfig)
			{
				// A "Columns" notification returns without rebuilding anything or recording a
				// change.
				if (e.PropertyName == "Columns")
					return;

				// These properties change the data source, so the config columns are regenerated
				// before the grid columns and styles are rebuilt from them.
				if (e.PropertyName == "Type" || e.PropertyName == "Table" || e.PropertyName == "IsFreeQuery" || e.PropertyName == "Path")
					dataGridConfig.UpdateColumns();

				UpdateGridColumns();
				BuildCellStyles();
				SetChanged("DGConfig");
				return;
			}

			if (obj == loadDataBackground)
			{
				SetChanged("LoadDataInBackground");
				return;
			}

			// Any sender or property not matched above goes to the base handler.
			base.ProcessPropertyChanged(obj, e);
		}
	}
}
