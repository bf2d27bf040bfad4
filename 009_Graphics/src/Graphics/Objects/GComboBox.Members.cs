using System.Collections.Generic;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// GComboBox members its pieces call and none declares. GComboBox.cs and GComboBox.27.cs
    /// declare the same fields in the same order under other names; GComboBox.27.cs's are kept (its
    /// constructor's piece names them) and the other names are ref properties over them. The small classes
    /// hold what the pieces' lookups (Find, FirstOrDefault) compare.
    /// </summary>
    public partial class GComboBox
    {
        // GComboBox.cs's names of GComboBox.27.cs's fields.
        private ref GExpr selectedText => ref selectedTextExpr;
        private ref GPropBrush foreground => ref foregroundBrush;
        private ref GPropBrush background => ref backgroundBrush;
        private ref GNumberOfDecimals numberOfDecimals => ref mGNumberOfDecimals;
        private ref GEsignConfig esign => ref esignConfig;
        private ref Grid grid => ref layoutGrid;
        private ref Label headerLabel => ref templabel;
        private ref Dictionary<GComboBoxRuntimeItem, ITagProperty> tagProperties => ref itemTagProperties;
        private ref Dictionary<GComboBoxRuntimeItem, IEvent> tagEvents => ref itemEvents;
        private ref Dictionary<GComboBoxRuntimeItem, bool> enabledByItem => ref ItemSelections;
        private ref List<object> pendingItems => ref pendingObjects;
        private ref int cachedItemCount => ref ItemCount;
        private ref bool isInitialized => ref initialized;
        private ref bool clearPending => ref isRefreshing;
        private ref bool initializing => ref isInitializing;
        private ref Dictionary<ComboBoxItem, string> itemTexts => ref itemTextMap;
        private ref GBrushes brushes => ref brushCache;
        private ref bool dynamicReload => ref hasDynamicItems;
        private ref List<string> optionIds => ref itemStrings;
        private ref bool esignInProgress => ref firstUpdate;
        private static ref GComboBox defaultInstance => ref instance;

        // The other pieces' names of the items' tag events and of the item label.
        private ref Dictionary<GComboBoxRuntimeItem, IEvent> m_TagAssociationIntEvent => ref itemEvents;
        private ref Dictionary<GComboBoxRuntimeItem, IEvent> tagEventItems => ref itemEvents;

        // The style is built again once the new background is in place (queued on the dispatcher).
        private void RefreshContentBackground() { UpdateComboBoxStyle(); }
        private void RefreshComponentBackground() { UpdateComboBoxStyle(); }
        private void RefreshContentDynamicBackground() { UpdateComboBoxStyle(); }
        private void RefreshComponentDynamicBackground() { UpdateComboBoxStyle(); }

        // A selection set before the list was loaded is applied when the screen opens.
        private void ProcessSelectedIndexChangedOnOpen() { ProcessSelectedIndexChanged(); }
        private void ProcessSelectedTextChangedOnOpen() { ProcessSelectedTextChanged(); }

        /// <summary>
        /// An item of the list being removed.
        /// </summary>
        private sealed class ItemHolder
        {
            public ComboBoxItem Item;

            // A runtime item is keyed "text;MEMBER".
            public bool MatchesItem(GComboBoxRuntimeItem runtimeItem)
            {
                return runtimeItem != null && runtimeItem.TagName != null && Item != null && Item.Content != null
                    && runtimeItem.TagName.StartsWith(Item.Content + ";");
            }
        }

        /// <summary>
        /// The tag item of an item being removed.
        /// </summary>
        private sealed class TagHolder
        {
            public GComboBoxTagItem TagItem;

            public bool MatchesTag(GComboBoxTag tag)
            {
                return tag != null && TagItem != null && tag.CompareTo(TagItem) == 0;
            }
        }

        /// <summary>
        /// The tag item whose value changed, and the list item showing it.
        /// </summary>
        private sealed class ComboTagEventContext
        {
            public GComboBoxTagItem Item;

            public bool Matches(ComboBoxItem comboBoxItem)
            {
                return comboBoxItem != null && comboBoxItem.Tag is GComboBoxTagItem tagItem && tagItem.Equals(Item);
            }
        }

        /// <summary>
        /// The selected text of the web export, and the item it names.
        /// </summary>
        private sealed class ComboState
        {
            public string TrimmedSelectedText;

            public bool MatchesSelectedText(GText item)
            {
                return item != null && item.Text != null && item.Text.Expression == TrimmedSelectedText;
            }
        }
    }
}
