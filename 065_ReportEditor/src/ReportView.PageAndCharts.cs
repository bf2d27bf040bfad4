/*
 * Keeps the report editor's page width, printer setup and inline charts in step with the report
 * document. On load, page size and orientation come from the document's screen settings or from
 * its stored printer DEVMODE, and SetPageWidth turns them into a width for the rich text box.
 * Print setup seeds a print dialog with the stored settings and writes them back only when
 * confirmed. For charts, FindMatchingChart sets currentChart from the selection, and
 * OnChartsChanged uses it, or else _selectedChart, to remove or restore the chart's inline
 * container.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using Editors;
using ReportEditor.Objects;
using WPFHelpers.Utils;

namespace ReportEditor
{
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
	{
		#region "Suggestions"

		/// <summary>
		/// Feeds chartList to the auto-complete box and completes population at once. When the list
		/// is empty, the handlers are released.
		/// </summary>
		private void OnChartNamePopulating(object sender, PopulatingEventArgs e)
		{
			autoCompleteBox.ItemsSource = chartList;
			isLoaded = true;

			if (autoCompleteBox != null)
			{
				autoCompleteBox.PopulateComplete(true);
				isLoaded = false;

				if (chartList.Count == 0)
					ReleaseHandlers();
			}
		}

		#endregion

		/// <summary>
		/// After this, both chart fields are null, so a later chart collection change finds no
		/// chart to remove or restore.
		/// </summary>
		private void OnClearSelection(object sender, RoutedEventArgs e)
		{
			UpdateResizingAdorners();

			previewImage = null;
			_selectedImage = null;
			activeChart = null;
			_selectedChart = null;
		}

		/// <summary>
		/// Starts from A4 portrait and moves only to Letter or Landscape. An output that is neither
		/// Screen nor Printer keeps A4 portrait. In the Win32 DEVMODE, paper size 1 is Letter and
		/// orientation 2 is Landscape.
		/// </summary>
		public void ReportView_Loaded(object sender, EventArgs e)
		{
			eReportOrientation orientation = eReportOrientation.Portrait;
			eReportPageSize pageSize = eReportPageSize.A4;

			if (reportDocument.Output == eReportOutput.Screen)
			{
				if (reportDocument.PageSize == eReportPageSize.Letter)
					pageSize = eReportPageSize.Letter;
				if (reportDocument.Orientation == eReportOrientation.Landscape)
					orientation = eReportOrientation.Landscape;
			}
			else if (reportDocument.Output == eReportOutput.Printer)
			{
				if (reportDocument.RPrinterSettings.devMode.dmPaperSize == 1)
					pageSize = eReportPageSize.Letter;
				if (reportDocument.RPrinterSettings.devMode.dmOrientation == 2)
					orientation = eReportOrientation.Landscape;
			}
			SetPageWidth(orientation, pageSize);
		}

		/// <summary>
		/// Scales a twip value by the device resolution with integer division. For example, 100
		/// twips at 600 gives 60000 / 1440 = 41, with the fraction dropped.
		/// </summary>
		private int ConvertToTwips(int Capability, PrinterSettings printerSettings, IntPtr hdc)
		{
			int twips = 1440;
			int actual_res = ReportHelper.GetDeviceCaps(hdc, 88);   // Actual printer resolution

			return (Capability * actual_res) / twips;   // Result
		}

		/// <summary>
		/// Only these four pairings set a width. Any other pairing leaves the document's current
		/// PageWidth unchanged.
		/// </summary>
		public void SetPageWidth(eReportOrientation orientation, eReportPageSize pageSize)
		{
			if (pageSize == eReportPageSize.A4 && orientation == eReportOrientation.Landscape)
				rtbReport.Document.PageWidth = 1065;
			else if (pageSize == eReportPageSize.Letter && orientation == eReportOrientation.Landscape)
				rtbReport.Document.PageWidth = 1002;
			else if (pageSize == eReportPageSize.Letter && orientation == eReportOrientation.Portrait)
				rtbReport.Document.PageWidth = 753;
			else if (pageSize == eReportPageSize.A4 && orientation == eReportOrientation.Portrait)
				rtbReport.Document.PageWidth = 737;
		}


		/// <summary>
		/// The stored settings are copied into a new PrinterSettings that seeds the dialog. Cancel
		/// leaves the document and its dirty flag untouched.
		/// </summary>
		private void OnPrintSetupClicked(object sender, RoutedEventArgs e)
		{
			// Set paper size and orientation

			PrinterSettings default_settings;
			ReportHelper.PRINTDLG pd;

			default_settings = new PrinterSettings();
			reportDocument.RPrinterSettings.GetPrinterSettings(ref default_settings);

			pd = new ReportHelper.PRINTDLG();
			pd.lStructSize = Marshal.SizeOf(pd);
			pd.hDevMode = default_settings.GetHdevmode();
			pd.hDevNames = default_settings.GetHdevnames();
			pd.Flags = 0x00140040;
			pd.nCopies = 1;
			// unchecked((ushort)-1) gives 65535, the largest ushort.
			pd.nFromPage = unchecked((ushort)-1);
			pd.nToPage = unchecked((ushort)-1);
			pd.nMinPage = 1;
			pd.nMaxPage = unchecked((ushort)-1);

			DEVMODE_TYPE DevMod = new DEVMODE_TYPE();
			Marshal.PtrToStructure(ReportHelper.GlobalLock(pd.hDevMode), DevMod);

			System.Windows.Forms.PrintDialog pdlg = new System.Windows.Forms.PrintDialog();
			pdlg.UseEXDialog = true;
			pdlg.AllowPrintToFile = false;
			pdlg.PrinterSettings = default_settings;

			if (pdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				PrinterSettings settings = pdlg.PrinterSettings;
				reportDocument.RPrinterSettings.SetPrinterSettings(settings);

				reportDocument.IsDirty = true;
			}
		}

		#region Edit charts

		/// <summary>
		/// Any selected MyChart that is not null overwrites currentChart, so the result reflects the
		/// last chart found under the selection. When nothing matches, it is null and false is
		/// returned.
		/// </summary>
		private bool FindMatchingChart()
		{
			currentChart = null;
			// ToList takes a snapshot of the keys before the loop reads them.
			foreach (MyChart myChart in reportDocument.GetChart(rtbReport.Selection).Keys.ToList())
			{
				if (myChart != null)
					currentChart = reportDocument.Charts.FirstOrDefault(c => c.Name == myChart.Name);
			}
			return currentChart != null;
		}

		private void OnChartsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Changes raised while the document is cleaning its parallel lists are ignored, so no
			// container is removed or added then.
			if (reportDocument.isCleaningParallelLists)
				return;

			// Remove and Reset take out one inline chart container, preferring currentChart over
			// _selectedChart, and stop at the first paragraph holding it.
			if (e.Action == NotifyCollectionChangedAction.Remove ||
					e.Action == NotifyCollectionChangedAction.Reset)
			{
				// Only paragraphs are searched. The loop ends at the first paragraph that holds
				// the container, so at most one chart is removed per event.
				foreach (Block block in rtbReport.Document.Blocks)
				{
					if (block is Paragraph)
					{
						var paragraph = (Paragraph)block;
						InlineUIContainer inline = null;
						if (currentChart != null)
							inline = FindChartContainer(currentChart.Name);
						else if (_selectedChart != null)
							inline = FindChartContainer(_selectedChart.Name);
						if (inline != null)
						{
							if (paragraph.Inlines.Contains(inline))
							{
								((Chart)inline.Child).Series.Clear();
								paragraph.Inlines.Remove(inline);
								break;
							}
						}
					}
				}
				return;
			}
			// Add restores the chart, again preferring currentChart over _selectedChart.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				if (currentChart != null)
					EnsureChart(currentChart, false);
				else if (_selectedChart != null)
					EnsureChart(_selectedChart, false);
			}
		}

		/// <summary>
		/// For each chart with an image of the same name, the image's height and width are copied
		/// into the chart's size. Events are subscribed only for charts that FindChartByName finds
		/// in the view.
		/// </summary>
		public void RefreshCharts()
		{
			for (int i = 0; i < reportDocument.Charts.Count; i++)
			{
				RChart chart = reportDocument.Charts[i];
				reportDocument.GetRImageByName(chart.Name);
				System.Windows.Controls.Image image = reportDocument.GetImageByName(chart.Name);
				if (image != null)
				{
					chart.Size.Height.Value = image.Height;
					chart.Size.Width.Value = image.Width;
				}
				if (reportDocument.Charts[i] != null)
				{
					if (FindChartByName(reportDocument.Charts[i].Name) != null)
						SubscribeEvents(reportDocument.Charts[i]);
				}
			}
		}

		#endregion
	}
}
