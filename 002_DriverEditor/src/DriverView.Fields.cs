using System.Collections.Generic;
using System.Windows.Controls;
using Editors.Controls;
using Kernel.Helpers.Drivers;

namespace DriverEditor
{
    /// <summary>
    /// The pieces name fields of View.xaml.cs under other names as well (each of these names is the same field),
    /// and the small classes their lambdas were compiled to.
    /// </summary>
    public partial class DriverView
    {
        /// <summary>The item last selected in the grid; undo and redo forget it.</summary>
        private ref IDriverItem SelectedElement => ref selectedItem;

        /// <summary>
        /// A row added to or removed from the grid (OnItemsCollectionChanged) carries the view's change handlers and,
        /// as the rows the view makes do, the driver's disabled column values; registering twice keeps one handler.
        /// </summary>
        private void SetPropertiesForItemRecursive(IDriverItem item)
        {
            item.RegisterOnPropertyChanged(OnItemPropertyChanged);
            item.RegisterOnPropertyChanging(OnItemPropertyChanging);
            if (item is TagsGridDriverItem row && row.DisabledValues == null)
                row.DisabledValues = disabledColumnValues;
        }

        /// <summary>An action the tags-grid errors dialog returned, matched to the error it answers.</summary>
        private sealed class ItemContext
        {
            public TagsListItem ListItem;

            internal bool MatchesListItem(TagsListErrorItem error) => error.Tag == ListItem;
        }

        /// <summary>The error an action answers, matched to the grid row that raised it.</summary>
        private sealed class ErrorContext
        {
            public TagsListErrorItem ExpectedValue;

            public KeyValuePair<IDriverItem, TagsListErrorItem> Entry;

            internal bool MatchesErrorValue(KeyValuePair<IDriverItem, TagsListErrorItem> entry) => entry.Value == ExpectedValue;

            internal bool MatchesEntryKey(IDriverItem item) => item == Entry.Key;
        }
    }
}
