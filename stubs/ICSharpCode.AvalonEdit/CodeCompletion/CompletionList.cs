// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.CodeCompletion): the list of a completion
// window: its entries (each shown as its image and content), the entry selected, and the request
// to insert it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public class CompletionList : Control
    {
        private static readonly DataTemplate EntryTemplate = CreateEntryTemplate();

        private readonly ObservableCollection<ICompletionData> completionData = new ObservableCollection<ICompletionData>();

        public CompletionList()
        {
            // The list box exists as soon as the list is constructed. In AvalonEdit it comes from
            // the control template and is null until that template is applied.
            ListBox = new CompletionListBox { ItemsSource = completionData, ItemTemplate = EntryTemplate };
            AddVisualChild(ListBox);
            AddLogicalChild(ListBox);
        }

        /// <summary>
        /// Raised by RequestInsertion; the completion window then inserts the selected entry.
        /// </summary>
        public event EventHandler InsertionRequested;

        public IList<ICompletionData> CompletionData
        {
            get { return completionData; }
        }

        public CompletionListBox ListBox { get; }

        public ICompletionData SelectedItem
        {
            get { return ListBox.SelectedItem as ICompletionData; }
            set
            {
                ListBox.SelectedItem = value;
                if (value != null)
                    ListBox.ScrollIntoView(value);
            }
        }

        public void RequestInsertion(EventArgs e)
        {
            InsertionRequested?.Invoke(this, e);
        }

        /// <summary>
        /// Selects the first entry whose text starts with the given text, the same case first;
        /// none when no entry does.
        /// </summary>
        public void SelectItem(string text)
        {
            text = text ?? string.Empty;
            // Nothing is filtered: every entry stays in the list and only the selection moves.
            // AvalonEdit by default (IsFiltering) hides the entries that do not match the typed
            // text.
            ICompletionData match = completionData.FirstOrDefault(d => d.Text != null && d.Text.StartsWith(text, StringComparison.Ordinal))
                ?? completionData.FirstOrDefault(d => d.Text != null && d.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase));
            SelectedItem = match;
        }

        /// <summary>
        /// Moves the selection by the given number of entries, staying inside the list.
        /// </summary>
        internal void MoveSelection(int delta)
        {
            if (completionData.Count == 0)
                return;
            int index = ListBox.SelectedIndex < 0 ? (delta > 0 ? -1 : completionData.Count) : ListBox.SelectedIndex;
            index = Math.Max(0, Math.Min(completionData.Count - 1, index + delta));
            SelectedItem = completionData[index];
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return ListBox;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { ListBox }.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            ListBox.Measure(constraint);
            return ListBox.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            ListBox.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private static DataTemplate CreateEntryTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            image.SetValue(FrameworkElement.WidthProperty, 16.0);
            image.SetValue(FrameworkElement.HeightProperty, 16.0);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 2, 0));
            panel.AppendChild(image);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding("Content"));
            panel.AppendChild(content);

            DataTemplate template = new DataTemplate { VisualTree = panel };
            template.Seal();
            return template;
        }
    }
}
