using System.Windows.Controls;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// GListBox members its pieces call and none declares: the fields of the tag item, the
    /// small classes holding what the pieces' lookups (Find, FirstOrDefault) compare, and the style
    /// refresh queued after a background change.
    /// </summary>
    partial class GListBox
    {
        public partial class GListBoxTagItem
        {
            public string TagName;
            public string MemberName;
            public string Property;
            public int Index;
            public int TagIndex;
            private bool disposed;

        }

        // The style is built again once the new background is in place (queued on the dispatcher).
        private void re() { UpdateListBoxStyle(); }
        private void rf() { UpdateListBoxStyle(); }
        private void rg() { UpdateListBoxStyle(); }
        private void rh() { UpdateListBoxStyle(); }

        /// <summary>
        /// The list item being removed; an item added at run time is keyed "text;MEMBER".
        /// </summary>
        private sealed class ListBoxItemMatcher
        {
            public ListBoxItem cbItem;

            public bool MatchesItemContent(GListBoxRuntimeItem runtimeItem)
            {
                return runtimeItem != null && runtimeItem.TagName != null && cbItem != null && cbItem.Content != null
                    && runtimeItem.TagName.StartsWith(cbItem.Content + ";");
            }
        }

        /// <summary>
        /// The selected text of the web export, and the item it names.
        /// </summary>
        private sealed class SelectedExpressionMatcher
        {
            public string selectedTextExpression;

            public bool MatchesSelectedExpression(GText item)
            {
                return item != null && item.Text != null && item.Text.Expression == selectedTextExpression;
            }
        }

        /// <summary>
        /// The tag item whose value changed, and the list item showing it.
        /// </summary>
        private sealed class TagItemMatcher2
        {
            public GListBoxTagItem cbTagItem;

            public bool MatchesItemTag(ListBoxItem item)
            {
                return item != null && item.Tag is GListBoxTagItem tagItem && cbTagItem != null && tagItem.Equals(cbTagItem);
            }
        }

        /// <summary>
        /// The member and index a tag is subscribed with.
        /// </summary>
        private sealed class MemberIndexKey
        {
            public string member;
            public int index;
        }

        /// <summary>
        /// One value of the subscribed tag, and its subscription among those already made.
        /// </summary>
        private sealed class SubscriptionContext
        {
            public MemberIndexKey MemberKey;
            public string tag;

            public bool MatchesTagMemberKey(GListBoxTag subscribed)
            {
                return subscribed != null && subscribed.TagName == tag && subscribed.MemberName == MemberKey.member
                    && subscribed.Index == MemberKey.index;
            }
        }
    }
}
