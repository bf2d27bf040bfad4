/*
 * Places an object into a WPF flow document at a text position, and also wires the report's enable
 * expression and picks names for new charts. InsertElement turns the object into an Inline. If the
 * pointer lies inside a paragraph, the Inline goes among that paragraph's inlines, and a run that
 * the pointer falls inside is split. If the pointer is outside any paragraph, it finds a paragraph
 * or creates one, and FindParentParagraph serves the table-row case. Subscribe builds the enable
 * expression on first use before attaching it to the engine, and EnableChanged evaluates that
 * expression into Enabled.
 */
namespace ReportEditor
{
    using Editors;
    using Kernel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Kernel.Tag;
    using Kernel.Logic;
    using Kernel.Engine;

    /// <summary>
    /// Document that describes a report. 
    /// </summary>
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// Returns the inserted Inline, or null when the element is neither a UIElement, a string
        /// nor an Inline, when no paragraph can be found, or when an exception occurs. When rtb is
        /// given, the caret moves to the end of the new inline and the box takes focus.
        /// </summary>
        public Inline InsertElement(object element, TextPointer pointer, FlowDocument fdocument, RichTextBox rtb = null, bool ignoreLists = false)
        {
            try
            {
                Inline fd = null;

                if (element is UIElement)
                    fd = new InlineUIContainer((UIElement)element);
                else if (element is string)
                    fd = new Run((string)element);
                else
                    fd = element as Inline;

                // Unsupported element types change nothing in the document.
                if (fd == null)
                    return null;

                Paragraph pv = pointer.Paragraph;

                if (pv != null)
                {
                    InlineCollection pvc = pv.Inlines;

                    if (pv.Inlines.FirstInline == null)
                    {
                        pv.Inlines.Add(fd);
                    }
                    else
                    {
                        Inline selectedInline = null;

                        using (IEnumerator<Inline> textElementEnum = pvc.GetEnumerator())
                        {
                            // Inlines are visited in document order, so the first one that the
                            // pointer does not lie past decides where the new inline goes.
                            while (textElementEnum.MoveNext())
                            {
                                Inline r = textElementEnum.Current;
                                int ia = pointer.CompareTo(r.ContentStart);
                                int ip = pointer.CompareTo(r.ContentEnd);

                                // When ignoreLists is true the first inline always matches, so the
                                // element goes to the start of the paragraph whatever the pointer
                                // is.
                                if (ignoreLists || ia <= 0)
                                {
                                    pv.Inlines.InsertBefore(r, fd);
                                    if (rtb != null)
                                    {
                                        rtb.CaretPosition = fd.ContentEnd;
                                        rtb.Focus();
                                    }
                                    return fd;
                                }

                                // The pointer sits exactly at this inline's end, so the new inline
                                // goes directly after it and nothing is split.
                                if (ip == 0)
                                {
                                    pv.Inlines.InsertAfter(r, fd);
                                    if (rtb != null)
                                    {
                                        rtb.CaretPosition = fd.ContentEnd;
                                        rtb.Focus();
                                    }
                                    return fd;
                                }

                                // Reaching here with ip below zero means ia was positive, so the
                                // pointer lies strictly inside this inline and it must be split.
                                if (ip < 0)
                                {
                                    selectedInline = r;
                                    break;
                                }
                            }
                        }

                        // The pointer lies past every inline, so the element is appended at the
                        // paragraph's end.
                        if (selectedInline == null)
                        {
                            pv.Inlines.Add(fd);
                        }
                        else
                        {
                            // For a run "Hello" with the pointer after "He", fdi receives "He" and
                            // helpe receives "llo", each carrying the original run's formatting.
                            TextRange tr = new TextRange(selectedInline.ContentStart, pointer);
                            Run fdi = new Run(tr.Text);
                            fdi.FontSize = selectedInline.FontSize;
                            fdi.FontFamily = selectedInline.FontFamily;
                            fdi.FontWeight = selectedInline.FontWeight;
                            fdi.FontStyle = selectedInline.FontStyle;
                            fdi.Foreground = selectedInline.Foreground;
                            fdi.SetValue(Inline.TextDecorationsProperty, selectedInline.GetValue(Inline.TextDecorationsProperty));

                            TextRange tr0 = new TextRange(pointer, selectedInline.ContentEnd);
                            Run helpe = new Run(tr0.Text);
                            helpe.FontSize = selectedInline.FontSize;
                            helpe.FontFamily = selectedInline.FontFamily;
                            helpe.FontWeight = selectedInline.FontWeight;
                            helpe.FontStyle = selectedInline.FontStyle;
                            helpe.Foreground = selectedInline.Foreground;
                            helpe.SetValue(Inline.TextDecorationsProperty, selectedInline.GetValue(Inline.TextDecorationsProperty));

                            // Each InsertAfter places its inline directly after selectedInline, so
                            // the reversed call order yields fdi, fd, helpe; removing the original
                            // leaves exactly that sequence. Only plain text and these six
                            // formatting values are carried over.
                            pvc.InsertAfter(selectedInline, helpe);
                            pvc.InsertAfter(selectedInline, fd);
                            pvc.InsertAfter(selectedInline, fdi);
                            pvc.Remove(selectedInline);
                        }
                    }
                }
                else
                {
                    // With the pointer outside a paragraph, the next element forward decides where
                    // the new inline goes, and it is added at the end of that paragraph.
                    object adjacent = pointer.GetAdjacentElement(LogicalDirection.Forward);

                    if (adjacent is Paragraph)
                    {
                        pv = adjacent as Paragraph;
                        pv.Inlines.Add(fd);
                    }
                    else if (adjacent is TableRow)
                    {
                        // When no paragraph is found among the row's ancestors, nothing is
                        // inserted and null is returned.
                        pv = FindParentParagraph(adjacent as TableRow);

                        if (pv != null)
                            pv.Inlines.Add(fd);
                        else
                            return null;
                    }
                    else
                    {
                        // The new paragraph is added at the end of fdocument rather than at the
                        // pointer, so fdocument must not be null on this path.
                        pv = new Paragraph();
                        pv.Inlines.Add(fd);
                        fdocument.Blocks.Add(pv);
                    }
                }

                // Reached by the split, append and non-paragraph paths; the early returns above
                // set the caret themselves.
                if (rtb != null)
                {
                    rtb.CaretPosition = fd.ContentEnd;
                    rtb.Focus();
                }

                return fd;
            }
            catch (Exception ex)
            {
                // Any failure is logged as an error and null is returned, while changes already
                // made to the paragraph stay in place.
                Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
            }

            return null;
        }

        /// <summary>
        /// Get element that is parent of some TextElement.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private Paragraph FindParentParagraph(TextElement element)
        {
            // Recursion stops at the first Paragraph, including the element itself, or yields null
            // once a parent is not a TextElement.
            Paragraph p = null;
            if (element != null)
            {
                p = element as Paragraph;

                if (p == null)
                    p = FindParentParagraph(element.Parent as TextElement);
            }

            return p;
        }

        public void EnableChanged()
        {
            // enableExpr must already exist; the boolean result is stored in its string form,
            // "True" or "False".
            Enabled =
                enableExpr.Execute<bool>(null).ToString();
        }

        /// <summary>
        /// Connect the document to the logic system.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            // The expression is built lazily; if UpdateEnableLogic leaves it null, the document is
            // not subscribed at all.
            if (enableExpr == null)
                UpdateEnableLogic();

            if (enableExpr != null)
                enableExpr.Subscribe(eng, new object[] { null, this }, 2, activate);
        }

        /// <summary>
        /// Get name for a new chart.
        /// </summary>
        /// <returns></returns>
        public string GetNewChartName()
        {
            List<string> names = null;
            string name = null;
            int i;

            // Cast throws if any entry in charts is not an RChart.
            names = charts.Cast<ReportEditor.Objects.RChart>().Select(c => c.Name).ToList();
            name = "";
            i = 0;

            // The smallest free index wins, compared case-sensitively: with Chart0 and Chart1
            // taken the result is Chart2, and with only Chart1 taken it is Chart0.
            do
            {
                name = string.Format("Chart{0}", i);
                i++;
            }
            while (names.Contains(name));

            return name;
        }
    }
}
