using System;
using System.Linq;
using Memento;
using Kernel;
using Kernel.Tag;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;

// ReSharper disable once CheckNamespace
namespace TagsEditor.Mementos
{
    /// <summary>
    /// Undo step for a numeric tag's maximum. The returned step holds the maximum in force before
    /// the write, so restoring it reverses this one.
    /// </summary>
    class TagMaxValueChangeMemento : TagMemento
    {
        private int _tagIndex;
        private string _propertyName;
        private object _newValue;

        public TagMaxValueChangeMemento(int tagIndex, string propertyName, object newValue)
        {
            _propertyName = string.Empty;
            _tagIndex = tagIndex;
            _propertyName = propertyName;
            _newValue = newValue;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> currentList)
        {
            // at index, get current value, create a new memento using current value, then set it
            TagWrapper tagWrapper = currentList[_tagIndex].Data;

            TagMaxValueChangeMemento oldMemento;
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, _propertyName.Split('.').ToList()) as ITagNumeric;

            oldMemento = new TagMaxValueChangeMemento(_tagIndex, _propertyName, tag.MaxValue.Value);
            // Starts false; set below only when another tag is selected.
            bool wasObjectSelected = false;
            tag.MaxValue.Value = _newValue;

            // if memento is being restored after the tab is closed; then reselect the items 
            if (tagWrapper.View.CanReselectInUndoRedo)
            {
                var dataWrapper = tagWrapper.View.TagList.SelectedItem as DataWrapper<TagWrapper>;
                if ((dataWrapper != null) && (dataWrapper.Data != tagWrapper))
                {
                    wasObjectSelected = true;
                }
                // True only when a different tag is selected.
                if (wasObjectSelected)
                {
                    tagWrapper.View.SetSelectedProperty(tagWrapper, false);
                }
            }

            tagWrapper.View.SetSelectedItem(tagWrapper, false);

            return oldMemento;
        }
    }
}
