// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Editing): the margin beside the text that shows
// the number of each line, level with the line as it is scrolled.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// This margin has no mouse handling. In AvalonEdit, clicking the line number margin selects
    /// that line, and dragging extends the selection over further lines.
    /// </summary>
    public class LineNumberMargin : FrameworkElement
    {
        private TextArea textArea;

        public TextArea TextArea
        {
            get { return textArea; }
            set
            {
                if (textArea != null)
                {
                    textArea.TextChanged -= OnTextAreaChanged;
                    textArea.SizeChanged -= OnTextAreaSizeChanged;
                    textArea.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnTextAreaScrolled));
                }
                textArea = value;
                if (textArea != null)
                {
                    textArea.TextChanged += OnTextAreaChanged;
                    textArea.SizeChanged += OnTextAreaSizeChanged;
                    textArea.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnTextAreaScrolled));
                }
                InvalidateMeasure();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (textArea == null || textArea.Document == null)
                return new Size();
            string widest = new string('9', Math.Max(2, textArea.Document.LineCount.ToString(CultureInfo.InvariantCulture).Length));
            FormattedText text = CreateText(widest);
            return new Size(text.Width + 8, 0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (textArea == null || textArea.Document == null)
                return;
            int firstVisible = textArea.GetFirstVisibleLineIndex();
            int lastVisible = textArea.GetLastVisibleLineIndex();
            if (firstVisible < 0 || lastVisible < 0)
                return;

            // The box counts wrapped rows; the numbers are of the document's lines that start in
            // the rows shown.
            TextDocument document = textArea.Document;
            int firstOffset = textArea.GetCharacterIndexFromLineIndex(firstVisible);
            int lastOffset = textArea.GetCharacterIndexFromLineIndex(lastVisible) + textArea.GetLineLength(lastVisible);
            if (firstOffset < 0 || firstOffset > document.TextLength)
                return;
            for (DocumentLine line = document.GetLineByOffset(firstOffset); line != null && line.Offset <= lastOffset; line = line.NextLine)
            {
                if (line.Offset < firstOffset)
                    continue;
                Rect rect = textArea.GetRectFromCharacterIndex(line.Offset);
                if (rect.IsEmpty)
                    continue;
                Point top = textArea.TranslatePoint(rect.TopLeft, this);
                FormattedText number = CreateText(line.LineNumber.ToString(CultureInfo.InvariantCulture));
                drawingContext.DrawText(number, new Point(RenderSize.Width - 4 - number.Width, top.Y));
            }
        }

        private FormattedText CreateText(string text)
        {
            Typeface typeface = new Typeface(textArea.FontFamily, textArea.FontStyle, textArea.FontWeight, textArea.FontStretch);
            // Numbers are always drawn in gray. AvalonEdit's margin draws them with its Foreground
            // brush.
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                textArea.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        private void OnTextAreaChanged(object sender, TextChangedEventArgs e)
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        private void OnTextAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private void OnTextAreaScrolled(object sender, ScrollChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}
