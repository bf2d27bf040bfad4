/*
 * Handles typed input, drag-and-drop and reloading of embedded objects for the report's rich text
 * box. Typed input takes a one-time copy of the document before the first change made outside
 * undo/redo, and passes a pending dirty flag on to the report document. Dropping the current
 * selection refreshes the named images inside it, and CheckDropContainer clears drag state and
 * closes an open compound undo step. LoadObjects restores charts, images and data grids from the
 * report document, putting images back by finding and clearing their text placeholders.
 */
using Editors;
using ReportEditor.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ReportEditor
{
	/// <summary>
	/// Interaction logic for ReportView.xaml
	/// </summary>
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
	{
		/// <summary>
		/// Finds the leading characters shared by both strings and replaces the first match of that
		/// prefix in text with replace; for text "abcX" and replace "abY" the prefix is "ab",
		/// giving "abYcX".
		/// </summary>
		private string ReplaceCommonPrefix(string text, string replace)
		{
			int startPosition = 0;
			while (startPosition < text.ToCharArray().Length && startPosition < replace.ToCharArray().Length && text.ToCharArray()[startPosition] == replace.ToCharArray()[startPosition])
				startPosition++;
			return new Regex(Regex.Escape(text.Substring(0, startPosition))).Replace(text, replace, 1);
		}

		/// <summary>
		/// Returns the characters before the first '@', or the whole string when there is none;
		/// "name@x" gives "name".
		/// </summary>
		private string ReadUntilMarker(string strTemp)
		{
			string strOut = string.Empty;
			int i = 0;

			while (i < strTemp.Length && strTemp[i] != '@')
			{
				strOut = strOut + strTemp[i];
				i++;
			}

			return strOut;
		}

		private void OnTextInput(object sender, TextCompositionEventArgs e)
		{
			// An ASCII escape character (0x1b) anywhere in the input marks it as not typed.
			byte[] bytes = Encoding.ASCII.GetBytes(e.Text.ToCharArray());
			bool isTyped = true;

			for (int i = 0; i < bytes.Length; i++)
			{
				if(bytes[i] == 0x1b)
				{
					isTyped = false;
					break;
				}
			}

			if (!inUndoRedo)
			{
				contentChanged = true;

				// The copy is taken only once, so it holds the document as it was before the first
				// edit.
				if (documentCopy == null)
					documentCopy = reportDocument.CopyFlowDocument();
			}

			if (!isTyped)
				return;

			// The local dirty flag is handed to the report document once and then cleared.
			if (isDirty)
			{
				isFiltering = true;
				reportDocument.IsDirty = true;
				isDirty = false;
			}
		}

		private void OnReportDrop(object sender, DragEventArgs e)
		{
			List<Image> Pics;
			if (rtbReport.Selection.IsEmpty)
				return;

			// Goes on only when the dropped text equals the current selection.
			if (!Equals(e.Data.GetData(DataFormats.Text), rtbReport.Selection.Text == null ? string.Empty: rtbReport.Selection.Text))
				return;

			if (!(e.Source is TextElement) && !(e.Source is FlowDocument))
				return;

			Pics = reportDocument.GetImage(rtbReport.Selection.Start, rtbReport.Selection.End, false).Keys.ToList();

			if (Pics.Count > 0)
				if (Pics.Count == imageList.Count)
					foreach (Image P in Pics)
					{
						reportDocument.GetRImageByName(P.Name).Update(P);
					}
		}
		
		public void CheckDropContainer()
		{
			if(dragSource != null)
			{
				isDropPending = false;
				dragSource = null;
				// Closes a compound undo step left open by the drag.
				if (undoManager.IsCompoundindDo)
					undoManager.EndCompoundDo();
			}
		}
		

		public RichTextBox RTBReport
		{
			get { return rtbReport; }
			set
			{
				rtbReport = value;
			}
		}
		private void OnEmptyHandler()
		{

		}

		public void LoadObjects(bool memento = false)
		{
			if( reportDocument != null)
			{
				if (reportDocument.Charts.Count > 0)
					LoadCharts(memento);

				if (reportDocument.Images.Count > 0)
					LoadImages(memento);

				if (reportDocument.DataGrids.Count > 0)
					LoadDataGrids(memento);
			}
		}

		public void LoadCharts(bool memento = false)
		{
			if (reportDocument != null)
			{
				foreach (RChart Chart in reportDocument.Charts)
				{
					try
					{
						int i = Convert.ToInt32(Chart.Name.ToString().Substring(5));
					}
					catch
					{
					}
				}
			}
		}
		public void LoadImages(bool memento = false)
		{
			int i;
			TextRange T;
			string Name;

			if (reportDocument != null)
			{
				foreach (RImage Img in reportDocument.Images)
				{
					try
					{
						// The index is read from the name after its first five characters, and
						// falls back to 0 when that fails.
						i = Convert.ToInt32(Img.Name.ToString().Substring(5));
					}
					catch
					{
						i = 0;
					}

					Name = "\u000B<InsertImage" + i.ToString() + ">\u000B0";
					T = reportDocument.FindWordFromPosition(rtbReport.Document.ContentStart, Name);
					if (T != null)
					{
						// The placeholder text is cleared before the image is inserted at its
						// start.
						T.Text = string.Empty;
						reportDocument.InsertElement(Img.Image, T.Start, rtbReport.Document, rtbReport, false);
					}
					else
						continue;
				}
			}
		}
		public void LoadDataGrids(bool memento = false)
		{
			if (reportDocument != null)
			{
				foreach (RDataGrid RDataGrid in reportDocument.DataGrids)
				{
					RDataGrid.CreateTable(null);
				}
			}
		}
	}
}
