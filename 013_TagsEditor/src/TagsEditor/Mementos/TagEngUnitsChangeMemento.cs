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
    /// Undo step for a numeric tag's engineering units text.
    /// </summary>
    class TagEngUnitsChangeMemento : TagMemento
    {
        private int _tagIndex;
        private string _propertyName;
        private string _newValue;

        public TagEngUnitsChangeMemento(int tagIndex, string propertyName, string newValue)
        {
            _propertyName = string.Empty;
            _newValue = string.Empty;
            _tagIndex = tagIndex;
            _propertyName = propertyName;
            _newValue = newValue;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> currentList)
        {
            // at index, get current value, create a new memento using current value, then set it
            TagWrapper tagWrapper = currentList[_tagIndex].Data;

            TagEngUnitsChangeMemento oldMemento;
            // The target must be ITagNumeric, or the cast yields null and reading EngUnits throws.
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, _propertyName.Split('.').ToList()) as ITagNumeric;

            // Taken before the write below so the returned step keeps the units being replaced.
            oldMemento = new TagEngUnitsChangeMemento(_tagIndex, _propertyName, tag.EngUnits.ValueString);
            // Starts false; set below only when another tag is selected.
            bool wasObjectSelected = false;
            tag.EngUnits.ValueString = _newValue;

            // if memento is being restored after the tab is closed; then reselect the items 
            if (tagWrapper.View.CanReselectInUndoRedo)
            {
                var dataWrapper = tagWrapper.View.TagList.SelectedItem as DataWrapper<TagWrapper>;
                if ((dataWrapper != null) && (dataWrapper.Data != tagWrapper))
                {
                    wasObjectSelected = true;
                }
                // Reached with true only when another tag is selected. Only
                // then is SetSelectedProperty called.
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
