/*
 * Builds a text version of the report selection that keeps the embedded "\v<Insert...>" reference
 * markers. GetTextWithReferences clones rtbReport's document, cuts the clone down to the
 * selection, and passes a paragraph to SearchInBlocks to get a string that includes markers. It
 * then compares that string, without markers and spaces, against the selection text to choose what
 * to return. Any exception falls back to the plain selection text. LoadXamlParts passes each
 * DragSource part to XamlReader.Load as a MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using Editors;
using OpenHtmlToPdf;
using RtfPipe;

namespace ReportEditor
{
  [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", MessageId = "Editors.DocumentView.CreateXamlReader()")]
  /// <summary>
  /// Gerencia a aba de edição do relatório.
  /// </summary>
  public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
  {
    private void LoadXamlParts(DragSource source)
    {
        foreach (object part in source.GetParts())
        {
            System.Windows.Markup.XamlReader.Load(part as MemoryStream);
        }
    }

    public string GetTextWithReferences(TextSelection selection)
    {
      RichTextBox testText;
      try
      {
        if (selection == null || ((TextRange)selection).Start == null || ((TextRange)selection).End == null)
        {
          return null;
        }
        testText = new RichTextBox();
        XmlDocument _Document = new XmlDocument();
        // Saving and reloading the XAML gives a separate copy, so the deletions below never change
        // rtbReport.
        _Document.LoadXml(XamlWriter.Save(rtbReport.Document));
        testText.Document = (FlowDocument)XamlReader.Load(new XmlNodeReader(_Document));
        // Offsets come from rtbReport.Selection, not the parameter, and are reused in the clone
        // because it has the same structure.
        int length = rtbReport.Document.ContentStart.GetOffsetToPosition(rtbReport.Selection.Start);
        int endLength = rtbReport.Document.ContentStart.GetOffsetToPosition(rtbReport.Selection.End);
        // Text after the end is deleted first so the start offset stays valid; a missing position
        // falls back to ContentEnd.
        testText.Selection.Select(testText.Document.ContentStart.GetPositionAtOffset(endLength) ?? testText.Document.ContentEnd, testText.Document.ContentEnd);
        testText.Selection.Text = "";
        testText.Selection.Select(testText.Document.ContentStart, testText.Document.ContentStart.GetPositionAtOffset(length) ?? testText.Document.ContentStart);
        testText.Selection.Text = "";
        testText.SelectAll();
        // With no paragraph at the start of the trimmed clone, there is nothing to scan for
        // markers.
        if (testText.Selection.Start.Paragraph == null)
        {
          return ((TextRange)selection).Text;
        }
        string test = "";
        Figure figure = new Figure();
        // If the selection starts inside a table, the original paragraph is searched instead of
        // the trimmed clone.
        if (GetTable(((TextRange)selection).Start, ref figure) != null)
          test = SearchInBlocks(((TextRange)selection).Start.Paragraph);
        else
          test = SearchInBlocks(testText.Selection.Start.Paragraph);
        if (!test.Contains("\v<InsertPasted"))
        {
          return ((TextRange)selection).Text;
        }
        // Maps each marker's start index to its next ">". For example, "ab\v<Insert1>c" gives the
        // pair (2, 11).
        Dictionary<int, int> pairs = new Dictionary<int, int>();
        int index = test.IndexOf("\v<Insert");
        while (index >= 0)
        {
          int ending = test.IndexOf(">", index);
          if (ending >= 0)
            pairs.Add(index, ending);
          index = test.IndexOf("\v<Insert", index + 1);
        }
        List<int> values = pairs.Keys.ToList<int>();
        List<int> closing = pairs.Values.ToList<int>();
        // For a whitespace-only selection, only marker characters and spaces are kept.
        if (string.IsNullOrWhiteSpace(((TextRange)selection).Text))
        {
          string temp = "";
          for (int i = 0; i < test.Length; i++)
          {
            bool negle = true;
            for (int internPoint = 0; internPoint < pairs.Count; internPoint++)
            {
              if (i >= values[internPoint] && i <= closing[internPoint])
                negle = false;
            }
            char c = test[i];
            if (!negle || c.ToString() == " ")
              temp = temp.Insert(temp.Length, c.ToString());
          }
          if (((TextRange)selection).Text == " ")
            return temp.Trim();
          return temp;
        }
        string trimmed;
        // Drops any text after the last marker's ">".
        if (closing[closing.Count - 1] != test.Length - 1)
          trimmed = test.Remove(closing[closing.Count - 1] + 1);
        else
          trimmed = test;
        string fromFirst = test.Remove(0, values[0]);
        string newTest = trimmed;
        // Markers are removed from last to first so earlier indexes stay valid; "ab\v<Insert1>"
        // becomes "ab".
        for (int k = pairs.Count - 1; k >= 0; k--)
        {
          newTest = newTest.Remove(values[k], closing[k] - values[k] + 1);
        }
        if (newTest.Replace(" ", "").Equals(((TextRange)selection).Text.Replace(" ", "")))
        {
          return trimmed;
        }
        // Removes everything from the first marker through the last ">" and compares the remaining
        // tail with the selection.
        if (fromFirst.Remove(0, closing[closing.Count - 1] - values[0] + 1).Replace(" ", "").Equals(((TextRange)selection).Text.Replace(" ", "")))
        {
          return fromFirst;
        }
        return test;
      }
      catch (Exception)
      {
        // On any failure, the plain selection text is returned.
        return ((TextRange) selection).Text;
      }
    }
  }
}
