/*
 * Turns change notifications from the data grid's nested property objects into named property
 * changes on the grid, and keeps the column headers in step with the language dictionary. The
 * BeginCompoundDo and EndCompoundDo markers are passed to the enclosing GView. Every other sender
 * is matched by reference against the grid's own fields. Language handling is split in two: one
 * method adds the current header texts to the dictionary, and the other rewrites each header from
 * its column's original header.
 */
namespace Graphics.Objects
{
	using Editors;
	using Editors.PropertyObjects;

	using Graphics.Objects.Properties;

	using Kernel.Extensions;
	using Kernel.Helpers;
	using Kernel.Tag;

	using System;
	using System.ComponentModel;
	using System.Windows.Controls;
	using System.Windows.Media;
	
	using WPFHelpers;

	using Environment = System.Environment;
	using Control = System.Windows.Controls.Control;
	using File = Kernel.Data.File;
	using HorizontalAlignment = System.Windows.HorizontalAlignment;
	using Point = System.Drawing.Point;
	using VerticalAlignment = System.Windows.VerticalAlignment;
	using Binding = Editors.PropertyObjects.Binding;
	using DataGridColumn = System.Windows.Controls.DataGridColumn;
	using DataGrid = System.Windows.Controls.DataGrid;
	using Section = ConfigSuite.Section;
	using Database = Kernel.Database;

	public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
	{
		#region Protected Methods

		protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
		{
			// These two names are markers rather than properties. Each one is forwarded to the
			// nearest GView ancestor of Component, and no grid property is signalled. If there is
			// no GView ancestor, the marker is dropped.
			if (e.PropertyName == "BeginCompoundDo")
			{
				var gView = WPFHelper.GetVisualParent<GView>(Component);
				gView?.BeginCompoundDo();
				return;
			}

			if (e.PropertyName == "EndCompoundDo")
			{
				var gView = WPFHelper.GetVisualParent<GView>(Component);
				gView?.EndCompoundDo();
				return;
			}

			// Senders are compared by reference, and each nested object maps to exactly one grid
			// property name, so only the first match is reported.
			if (obj == gridConfig)
			{
				SetChanging("DGConfig");
				return;
			}

			if (obj == headerFont)
			{
				SetChanging("DGHeaderFormat");
				return;
			}

			if (obj == cellFont)
			{
				SetChanging("DGCellFormat");
				return;
			}

			if (obj == headerTextAlignment)
			{
				SetChanging("DGHeaderTextAlignment");
				return;
			}

			if (obj == cellTextAlignment)
			{
				SetChanging("DGCellTextAlignment");
				return;
			}

			if (obj == textWrapping)
			{
				SetChanging("DGTextWrapping");
				return;
			}

			if (obj == headerWrapping)
			{
				SetChanging("DGHeaderWrapping");
				return;
			}

			if (obj == headerHeight)
			{
				SetChanging("DGHeaderHeight");
				return;
			}

			if (obj == cellHeight)
			{
				SetChanging("DGCellHeight");
				return;
			}

			// A sender that matches none of the fields falls through, and no change is signalled.
			if (obj == loadDataBackground)
			{
				SetChanging("DGLoadDataInBackground");
			}
		}
		
		#endregion

		#region Public override methods

		public override void UpdateLanguageChanged()
		{
			if (!LanguageHelper.IsLanguageEnabled)
			{
				return;
			}

			// Each header is looked up from OriginalHeader rather than from its current text, so
			// every language switch starts from the same source string.
			foreach (var column in gridConfig.Columns)
			{
				var originalHeader = LanguageHelper.GetLanguageValue(column.OriginalHeader);
				column.Header = originalHeader;
			}

			base.UpdateLanguageChanged();
		}

		public override void UpdateLanguageExpression()
		{
			if (!LanguageHelper.IsLanguageEnabled)
			{
				return;
			}

			if (gridConfig != null)
			{
				foreach (var column in gridConfig.Columns)
				{
					if (!LanguageHelper.IsLanguageEnabled)
					{
						continue;
					}

					// Empty headers and headers containing '@' or '#' are left out of the
					// dictionary.
					if (string.IsNullOrEmpty(column.Header.ToString()))
					{
						continue;
					}

					if (column.Header.ToString().Contains('@'))
					{
						continue;
					}

					if (column.Header.ToString().Contains('#'))
					{
						continue;
					}

					LanguageHelper.UpdateLanguageDictionary(column.Header.ToString());
				}
			}

			base.UpdateLanguageExpression();
		}
		#endregion
	}
}
