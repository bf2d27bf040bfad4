/*
 * Small helpers for ReportView and its bindings. Nested predicate classes test adorner types, read
 * column widths, and match report model objects (RChart, RDataGrid) to view objects (MyChart,
 * Table) by name. Each matcher keeps its view object in a public field that must be set before its
 * predicate is passed to a search. The top-level converters map report output, orientation and
 * page-size enums to list indexes or Visibility for WPF bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Editors;
using ReportEditor.Objects;
using WPFHelpers.Collections;

namespace ReportEditor
{
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
	{
		private sealed partial class AdornerPredicates
		{
			/// <summary>
			/// Creates the shared Default instance once, before the class is first used.
			/// </summary>
			static AdornerPredicates()
			{
				Default = new AdornerPredicates();
			}

			internal double GetColumnWidth(TableColumn column)
			{
				// Returns the GridLength number as stored; for a star width this is the weight,
				// not pixels.
				return column.Width.Value;
			}

			internal double ReadColumnWidth(TableColumn column)
			{
				return column.Width.Value;
			}

			internal bool IsResizingAdorner(Adorner x)
			{
				// True for ResizingAdorner and any subclass, as in the other adorner tests.
				return x is ResizingAdorner;
			}

			internal bool IsResizingAdornerTarget(Adorner x)
			{
				return x is ResizingAdorner;
			}

			internal bool IsResizeAdorner(Adorner resize)
			{
				return resize is ResizingAdorner;
			}

			internal bool IsResizeHandleAdorner(Adorner resize)
			{
				return resize is ResizingAdorner;
			}

			internal bool IsDataGridCollection(object i)
			{
				// Matches only that exact closed generic type, not other element types.
				return i is PHIObservableCollectionWpf<RDataGrid>;
			}
		}

		private sealed class ChartEntry
		{
			public MyChart Chart;

			internal bool MatchesChartName(RChart oRChart)
			{
				// Ordinal, case-sensitive compare; Chart must be set and oRChart.Name must not be
				// null.
				return oRChart.Name.Equals(Chart.Name);
			}
		}

		private sealed class ClickContext
		{
			public Table GridTable;

			internal bool MatchesGridTag(RDataGrid dg)
			{
				if (dg == null)
				{
					// A null grid is treated as no match rather than throwing.
					return false;
				}
				// GridTable.Tag must be non-null; its ToString is compared ordinally with the grid
				// name.
				return dg.Name == GridTable.Tag.ToString();
			}
		}

		private sealed class GridTagMatcher
		{
			public Table GridTable;

			internal bool MatchesGridTag(RDataGrid dg)
			{
				// Unlike ClickContext, a null grid here throws.
				return dg.Name == GridTable.Tag.ToString();
			}
		}

		private sealed class ChartCursor
		{
			public MyChart Chart;

			internal bool MatchesChartName(RChart oRChart)
			{
				return oRChart.Name.Equals(Chart.Name);
			}
		}

		private sealed class ChartBatch
		{
			public List<MyChart> Charts;

			internal bool MatchesFirstChartName(RChart oRChart)
			{
				// Only the first chart is compared, so Charts must hold at least one item.
				return oRChart.Name.Equals(Charts[0].Name);
			}
		}

		private sealed class ChartMatcher
		{
			public MyChart Chart;

			internal bool MatchesChartName(RChart oRChart)
			{
				return oRChart.Name.Equals(Chart.Name);
			}
		}
	}
	public class OutputToIndexConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxes the enum to its int value, so enum order must match list order: value 2
			// selects the third item.
			return (int)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// An index with no named member still yields an enum value, without error.
			return Enum.ToObject(typeof(eReportOutput), value);
		}
	}

	public class OutputToFileConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only File output shows the file controls; every other value collapses them.
			if ((eReportOutput)value == eReportOutput.File)
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Enum.ToObject(typeof(eReportOutput), value);
		}
	}

	public class OutputToPrinterConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Written as the inverse test, but the result is the same pattern: visible only for
			// Printer.
			if ((eReportOutput)value != eReportOutput.Printer)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Enum.ToObject(typeof(eReportOutput), value);
		}
	}

	public class OrientationToIndexConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (int)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Enum.ToObject(typeof(eReportOrientation), value);
		}
	}

	public class PageSizeToIndexConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (int)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Enum.ToObject(typeof(eReportPageSize), value);
		}
	}

	/// <summary>
	/// A non-generic name lets XAML declare this list directly.
	/// </summary>
	public class ObjectsList : List<object>
	{
	}
}
