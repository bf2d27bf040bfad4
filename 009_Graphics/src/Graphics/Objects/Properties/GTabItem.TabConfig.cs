using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Graphics.Objects
{
    /// <summary>
    /// What the studio's tab editor (005 TabConfig) asks of a tab, written from its calls: the tab's position
    /// in the list where it was dropped (Index), its id (ItemID, kept with the screen, by which the
    /// verification's references find the tab again) and the copy put at the new position of a moved tab.
    /// </summary>
    public partial class GTabItem
    {
        [DataMember(Name = "ItemID", IsRequired = false)]
        private Guid itemID;

        /// <summary>A copy of a tab being moved: the same tab (same id) with its own properties.</summary>
        public GTabItem(GTabItem source) : this()
        {
            if (source == null)
                return;
            GTabItem copy = (GTabItem)source.Clone();
            pHeader = copy.pHeader;
            path = copy.path;
            isEnabled = copy.isEnabled;
            isVisible = copy.isVisible;
            hotKey = copy.hotKey;
            itemID = source.ItemID;
            Index = source.Index;
        }

        /// <summary>The tab's position in the tab list.</summary>
        [Browsable(false)]
        public int Index { get; set; }

        [Browsable(false)]
        public Guid ItemID
        {
            get
            {
                if (itemID == Guid.Empty)
                    itemID = Guid.NewGuid();
                return itemID;
            }
        }
    }
}
