/*
 * Applies list formatting, reports whether the current selection is numbered or bulleted, and
 * changes font family and size in the report's rich text box, pushing undo snapshots and marking
 * the report dirty when a selection is edited. The list checks read the shared blockIndex to find
 * where the selection begins. Font changes use the isBusy and fontSizeChanged flags to decide when
 * to push a snapshot. The remaining members expose the underlying ReportDocument to callers
 * through the view's interfaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Editors;
using Kernel.Helpers;

namespace ReportEditor
{
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
	{
		public void SetListStyle(List list)
		{
			// Thickness is a struct, so the changed copies must be written back with SetValue for
			// them to take effect.
			var padding = (Thickness)list.GetValue(Block.PaddingProperty);
			var margin = (Thickness)list.GetValue(Block.MarginProperty);

			padding.Top = 0;
			padding.Bottom = 0;
			padding.Right = 0;
			margin.Top = 0;
			margin.Bottom = 0;
			margin.Right = 0;
			// The list is indented 36 units in total: an 18-unit left margin plus an 18-unit left
			// padding. Every other side is zeroed.
			margin.Left = 18;
			padding.Left = 18;

			list.SetValue(Block.MarginProperty, margin);
			list.SetValue(Block.PaddingProperty, padding);
		}

		/// <summary>
		/// Returns true only when every block the selection touches is a decimal-numbered List. A
		/// selection without a line break is judged by the single block at blockIndex alone.
		/// </summary>
		public bool IsNumberingChecked()
		{
			bool check = true;

			if (!string.IsNullOrEmpty(rtbReport.Selection.Text))
			{
				if (rtbReport.Selection.Text.Contains("\n"))
				{
					if (blockIndex > -1)
					{
						int c = rtbReport.Document.Blocks.Count;

						// Checks the selected blocks from blockIndex onwards; any non-List block
						// stops the scan and returns false.
						for (int d = 0; d < c - blockIndex; ++d)
						{
							Block nextBlock = rtbReport.Document.Blocks.ElementAt(d + blockIndex);

							// Blocks that start at or after the selection end lie outside the
							// selection and end the scan.
							if (nextBlock.ContentStart.CompareTo(rtbReport.Selection.End) >= 0)
							{
								break;
							}

							List nextList = nextBlock as List;

							if (nextList != null)
							{
								check &= nextList.MarkerStyle == TextMarkerStyle.Decimal;
							}
							else
							{
								check = false;
								break;
							}
						}
					}

					return check;
				}
			}

			if (blockIndex < 0)
			{
				return false;
			}

			List list = rtbReport.Document.Blocks.ElementAt(blockIndex) as List;

			if (list != null)
			{
				check = list.MarkerStyle == TextMarkerStyle.Decimal;
			}
			else
			{
				check = false;
			}

			return check;
		}

		/// <summary>
		/// Same logic as IsNumberingChecked, but tests for the Disc marker style.
		/// </summary>
		public bool IsBulletChecked()
		{
			bool check = true;

			if (!string.IsNullOrEmpty(rtbReport.Selection.Text))
			{
				if (rtbReport.Selection.Text.Contains("\n"))
				{
					if (blockIndex > -1)
					{
						int c = rtbReport.Document.Blocks.Count;

						for (int d = 0; d < c - blockIndex; ++d)
						{
							Block nextBlock = rtbReport.Document.Blocks.ElementAt(d + blockIndex);

							if (nextBlock.ContentStart.CompareTo(rtbReport.Selection.End) >= 0)
							{
								break;
							}

							List nextList = nextBlock as List;

							if (nextList != null)
							{
								check &= nextList.MarkerStyle == TextMarkerStyle.Disc;
							}
							else
							{
								check = false;
								break;
							}
						}
					}

					return check;
				}
			}

			if (blockIndex < 0)
			{
				return false;
			}

			List list = rtbReport.Document.Blocks.ElementAt(blockIndex) as List;

			if (list != null)
			{
				check = list.MarkerStyle == TextMarkerStyle.Disc;
			}
			else
			{
				check = false;
			}

			return check;
		}

		public void ChangeFontFamily(string newFontFamily)
		{
			if (rtbReport.Selection != null && !rtbReport.Selection.IsEmpty)
			{
				// Every selection change pushes an undo snapshot and marks the document dirty;
				// the first one also sets isBusy.
				if (isBusy)
				{
					PushReportMemento(null);
					reportDocument.IsDirty = true;
				}
				else
				{
					PushReportMemento(null);
					reportDocument.IsDirty = true;
					isBusy = true;
				}

				rtbReport.Selection.ApplyPropertyValue(Control.FontFamilyProperty, newFontFamily);

				return;
			}

			// With no selection the font applies to the whole document, and it is replaced only
			// when the requested family differs from the current one.
			if (rtbReport.Document.FontFamily == null || rtbReport.Document.FontFamily.Source != newFontFamily)
			{
				rtbReport.Document.FontFamily = new FontFamily(newFontFamily);
			}
		}

		public void ChangeFontSize(string newFontSize)
		{
			if (rtbReport.Selection == null || rtbReport.Selection.IsEmpty)
			{
				rtbReport.Document.FontSize = Convert.ToDouble(newFontSize);

				return;
			}

			// Only later calls push an undo snapshot; the document is marked dirty on every call.
			if (fontSizeChanged)
			{
				PushReportMemento(null);
			}
			else
			{
				fontSizeChanged = true;
			}

			reportDocument.IsDirty = true;

			// The editor is focused before the size is applied to the selection.
			rtbReport.Focus();

			rtbReport.Selection.ApplyPropertyValue(Control.FontSizeProperty, newFontSize);
		}

		private void FocusEditorOnLoaded(object sender, EventArgs e)
		{
			rtbReport.Focus();
		}

		public string EnableControlName
		{
			get
			{
				string name = Paths.ReturnCompiledGroupName(reportDocument.FullName, reportDocument.Editor.DocDirectory);

				// If the group name starts with a digit it gets a prefix, so "3Main" becomes
				// "_3Main_Enable". An empty name yields "_Enable".
				if (!string.IsNullOrEmpty(name) && char.IsDigit(name[0]))
				{
					name = "_" + name;
				}

				return name + "_Enable";
			}
		}

		public ReportDocument Settings
		{
			get { return reportDocument; }
		}

		public string Enable
		{
			get { return reportDocument.Enable; }
			set
			{
				// Assigning the current value returns early, so no state is recorded and no change
				// is announced.
				if (string.Compare(value, reportDocument.Enable) == 0)
				{
					return;
				}

				// The control state is recorded before the assignment, so it captures the previous
				// value.
				RecordControlState();
				reportDocument.Enable = value;
				SetChanged("Enable");
			}
		}

		public FrameworkElement Container
		{
			get { return this; }
		}

		public IDocument Document
		{
			get { return reportDocument; }
			// A document that is not a ReportDocument leaves reportDocument null.
			set { reportDocument = value as ReportDocument; }
		}

		public void UpdateData()
		{
			Keyboard.Focus(this);
		}
	}
}
