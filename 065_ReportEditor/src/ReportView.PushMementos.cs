/*
 * Records editor state for undo by building a memento and passing it to the undo manager through
 * SaveMemento. Each memento stores the index of its target control in controlList, plus the values
 * that control shows: document copy, grid font, alignment, row height, chart type, output choice
 * or printer settings. SaveMemento drops every memento while the undo manager reports InUndoRedo,
 * so state restored by an undo or redo is not recorded again. Setting EnableMementoDuringHighlight
 * to false skips exactly one report or datagrid push, which then sets the flag back to true.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Editors;
using Editors.Controls;
using Editors.PropertyObjects;
using Kernel.Messages;
using Memento;
using Commands;
using OpenHtmlToPdf;
using PrinterSettingsUndo;
using ReportEditor.GridHeightUndo;
using ReportEditor.Objects;
using RtfPipe.Tokens;
using Brushes = System.Windows.Media.Brushes;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;
using FlowDirection = System.Windows.FlowDirection;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using ListViewItem = System.Windows.Controls.ListViewItem;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Panel = System.Windows.Controls.Panel;
using PrintDialog = System.Windows.Controls.PrintDialog;
using TextAlignment = System.Windows.TextAlignment;
using TextBox = System.Windows.Controls.TextBox;
using ToolBar = System.Windows.Controls.ToolBar;
using UserControl = System.Windows.Controls.UserControl;

namespace ReportEditor
{
#pragma warning disable 1591
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
	{
		#region Mementos

		private void PushTriggerMemento()
		{
			SaveMemento(new TriggerMemento(controlList.IndexOf(this.m_oTagPickerTrigger), reportDocument.Trigger));
		}

		/// <summary>
		/// Callers that already hold a copy of the document can pass it to avoid a second
		/// CopyFlowDocument call; a null argument makes the method copy the current document.
		/// </summary>
		public void PushReportMemento(FlowDocument clonedDocument = null)
		{
			if (EnableMementoDuringHighlight)
			{
				if (clonedDocument == null)
					clonedDocument = reportDocument.CopyFlowDocument();
				SaveMemento(new RichTextMemento(controlList.IndexOf(rtbReport), clonedDocument, reportDocument.DataGrids));
			}
			// Reset even when the push was skipped, so clearing the flag suppresses only this one
			// call.
			EnableMementoDuringHighlight = true;
		}

		public void PushDatagridMemento()
		{
            int index;
            if (EnableMementoDuringHighlight)
			{
                index = controlList.IndexOf(reportDocument.DataGrids);
                // When DataGrids is not itself in controlList, the index comes from the first
                // element that AdornerPredicates.Default.IsDataGridCollection accepts; if none
                // matches, index stays at the negative value IndexOf returned.
                if (index < 0)
                {
                    var element = controlList.ToArray().FirstOrDefault(AdornerPredicates.Default.IsDataGridCollection);
                    index = element == null ? index : controlList.IndexOf(element);
                }
                var clonedDocument = reportDocument.CopyFlowDocument();
                SaveMemento(new RichTextMemento(index, clonedDocument, reportDocument.DataGrids));
			}
			EnableMementoDuringHighlight = true;
		}

		public void PushDatagridFormatMemento(bool isHeader)
		{
			if (_selectedDataGrid != null)
			{
				// isHeader selects HeaderFormat, otherwise CellFormat; the family, size and the
				// three style flags are copied one by one into the memento.
				var font = !isHeader ? _selectedDataGrid.CellFormat : _selectedDataGrid.HeaderFormat;
				SaveMemento(new FontMemento(isHeader, controlList.IndexOf(reportDocument.DataGrids), _selectedDataGrid.Name, font.Family, font.Size, font.Bold, font.Italic, font.Underline));
			}
		}

		public void PushDatagridTextAlignmentMemento(bool isHeader)
		{
			if (_selectedDataGrid != null)
			{
				// Only the SelectedIndex of the alignment choice is stored, not the alignment
				// value.
				var textAlignment = !isHeader ? _selectedDataGrid.CellTextAlignment : _selectedDataGrid.HeaderTextAlignment;
				SaveMemento(new AlignmentMemento(isHeader, controlList.IndexOf(reportDocument.DataGrids), _selectedDataGrid.Name, textAlignment.SelectedIndex));
			}
		}

		public void PushDatagridHeightMemento(bool isHeader)
		{
			if (_selectedDataGrid != null)
			{
				double value;
				var cellHeight = isHeader ? _selectedDataGrid.HeaderHeight : _selectedDataGrid.CellHeight;
				var height = cellHeight.Value;
				// An unset height is recorded as 0; for example, a null CellHeight.Value saves a
				// height of 0.
				value = height ?? 0;
				SaveMemento(new GridHeightMemento(isHeader, controlList.IndexOf(reportDocument.DataGrids), _selectedDataGrid.Name, value));
			}
		}

		/// <summary>
		/// Unlike PushReportMemento, this push ignores EnableMementoDuringHighlight and leaves the
		/// flag as it is.
		/// </summary>
		private void PushRichTextMemento(FlowDocument a = null)
		{
			if (a == null)
				a = reportDocument.CopyFlowDocument();
			SaveMemento(new RichTextMemento(controlList.IndexOf(rtbReport), a, reportDocument.DataGrids));
		}

		private void PushCombomementoData()
		{
			SaveMemento(new OutputMemento( controlList.IndexOf(this.m_oComboBoxOutput), this.m_oComboBoxOutput.SelectedIndex));
		}

		private void PushChartMemento()
		{
			// FindMatchingChart runs first; if currentChart is null after that call, nothing is
			// recorded.
			FindMatchingChart();
			if (currentChart == null) return;
			SaveMemento(new ChartMemento( controlList.IndexOf(this.reportDocument.Charts), currentChart.Name, currentChart.Config.ChartType.SelectedIndex));
		}

		private void PushPrintSettingsMemento()
		{
			SaveMemento(new PrinterSettingsMemento(reportDocument, reportDocument.RPrinterSettings, this));
		}

		private void SaveMemento(MementoBase a)
		{
			// Undo and redo change the controls, and those changes trigger further pushes;
			// skipping them here keeps the undo history from growing during a restore.
			if (!undoManager.InUndoRedo)
			{
				undoManager.Do(a);
			}
		}

		#endregion

		/// <summary>
		/// Reads and writes the editorReference field directly, with no other logic.
		/// </summary>
		public EditorReference LateHighlight
		{
			get { return editorReference; }
			set { editorReference = value; }
		}
	}
#pragma warning restore 1591
}
