/*
 * Responds to edits in the report's rich text box. When a drag source is pending, it inserts the
 * dragged string at the caret, replacing any selection, and loads that source's XAML parts. It
 * then reselects the inserted span, closes an open compound undo step, marks the document dirty
 * and clears the selected chart, image, table and grid. While filtering is on, it refreshes
 * autocomplete once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, Editors.IView
    {
        #region Reporte en el ViewPort

        /// <summary>
        /// Evento que se apropia del View disparado cuando δ en el documento
        /// </summary>
        private void OnReportTextChanged(object sender, TextChangedEventArgs e)
        {
            // The caret is stored on every change but cleared only after an autocomplete refresh.
            caretAnchor = rtbReport.CaretPosition;

            if (dragSource != null)
            {
                if (!isProcessingDrop)
                {
                    // Inserting text below raises TextChanged again; this flag makes that nested
                    // call skip insertion while still running the reset steps.
                    isProcessingDrop = true;

                    if (dragSource.GetItems().Count > 0 && dragSource.GetItems()[0] is string)
                    {
                        try
                        {
                            TextPointer start = rtbReport.Document.ContentStart;
                            // The span is kept as symbol offsets from the start and from the end,
                            // since both ends stay valid after the document grows or shrinks. With
                            // length 100 and selection 10..20, the values are 10 and 80; replacing
                            // the selection with 5 symbols gives length 95, so 10..15 is
                            // reselected.
                            int selectionStart = start.GetOffsetToPosition(rtbReport.Selection.Start ?? rtbReport.CaretPosition);
                            int distanceToEnd = rtbReport.Document.ContentStart.GetOffsetToPosition(rtbReport.Selection.End ?? rtbReport.CaretPosition);
                            int length = rtbReport.Document.ContentStart.GetOffsetToPosition(rtbReport.Document.ContentEnd);
                            distanceToEnd = length - distanceToEnd;

                            if (!rtbReport.Selection.IsEmpty)
                                rtbReport.Selection.Text = "";

                            rtbReport.CaretPosition.InsertTextInRun(dragSource.GetItems()[0].ToString());
                            LoadXamlParts(dragSource);

                            length = rtbReport.Document.ContentStart.GetOffsetToPosition(rtbReport.Document.ContentEnd);
                            rtbReport.Selection.Select(rtbReport.Document.ContentStart.GetPositionAtOffset(selectionStart),
                                                       rtbReport.Document.ContentStart.GetPositionAtOffset(length - distanceToEnd));
                            rtbReport.CaretPosition = rtbReport.Selection.End;
                        }
                        catch
                        {
                        }
                    }

                    dragSource = null;
                    isProcessingDrop = false;

                    // The memento is pushed while the compound step is still open, so the dropped
                    // content lands in that step.
                    if (undoManager.IsCompoundindDo)
                    {
                        PushReportMemento(null);
                        undoManager.EndCompoundDo();
                    }
                }

                reportDocument.IsDirty = true;

                //Resetear cosados
                _selectedChart = null;
                _selectedImage = null;
                _selectedTable = null;
                _selectedDataGrid = null;
                charts.Clear();

                UpdateResizingAdorners();
                selectionHandler.Invoke(getPropertyForDoc(), null);
                rtbReport.Focus();
            }

            if (isFiltering)
            {
                // Cleared before refreshing so that changes raised by the refresh don't refresh
                // again; a failure sets the flag back so the next change retries.
                isFiltering = false;
                try
                {
                    RefreshAutoComplete(false);
                }
                catch (Exception)
                {
                    isFiltering = true;
                }
                caretAnchor = null;
            }
        }

        /// <summary>
        /// True when the paragraph text before the caret has no trailing whitespace; an empty
        /// prefix also gives true, and a caret outside a paragraph gives false.
        /// </summary>
        private bool IsCaretAfterNonWhitespace()
        {
 
            string currentLineText;
            if (rtbReport.CaretPosition.Paragraph != null)
                 currentLineText = new TextRange(rtbReport.CaretPosition.Paragraph.ContentStart, rtbReport.CaretPosition).Text;
            else
                return false;

            if (currentLineText != null)
                return currentLineText.Equals(currentLineText.TrimEnd());
            else
                return false;
        }
        #endregion
    }
}
