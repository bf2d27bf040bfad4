// Stands in for AvalonDock 1.x (AvalonDock35): the pane that shows documents as tabs.
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public class DocumentPane : Pane
    {
        /// <summary>
        /// Raised with the selected content as sender when another tab of a document pane is
        /// selected.
        /// </summary>
        public static event SelectionChangedEventHandler OnTabSelectionChanged;

        /// <summary>
        /// True for the pane where documents are shown.
        /// </summary>
        public bool IsMain { get; set; }

        internal override void UpdateVisibility()
        {
            // The document area stays in place when empty.
            Visibility = Visibility.Visible;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is ManagedContent selected)
                OnTabSelectionChanged?.Invoke(selected, e);
        }
    }
}
