/*
 * Undoable change to a tag's retentive flag. Restore sets the stored bool and returns a same-type
 * memento carrying the previous bool, so applying the result reverts the change.
 */
using System;
using System.Linq;
using Memento;
using Kernel;
using Kernel.Tag;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;

// ReSharper disable once CheckNamespace
namespace RetentiveValueMementos
{
    class RetentiveValueTagMemento : TagMemento
    {
        private int _tagIndex;
        private string _propertyName;
        /// <summary>
        /// Written to RetentiveValue.ValueBool on Restore; being a bool, it cannot be null, unlike
        /// the values of the text-based mementos.
        /// </summary>
        private bool _newValue;

        public RetentiveValueTagMemento(int tagIndex, string propertyName, bool newValue)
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

            RetentiveValueTagMemento oldMemento;
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, _propertyName.Split('.').ToList()) as ITag;

            // Example: stored true, tag false; the tag becomes true and the returned memento holds
            // false. Reading first is required, since after the write both would be true.
            oldMemento = new RetentiveValueTagMemento(_tagIndex, _propertyName, tag.RetentiveValue.ValueBool);
            tag.RetentiveValue.ValueBool = _newValue;

            // if memento is being restored after the tab is closed; then reselect the items 
            bool wasObjectSelected = false;
            if (tagWrapper.View.CanReselectInUndoRedo)
            {
                var dataWrapper = tagWrapper.View.TagList.SelectedItem as DataWrapper<TagWrapper>;
                if ((dataWrapper != null) && (dataWrapper.Data != tagWrapper))
                {
                    wasObjectSelected = true;
                }
                if (wasObjectSelected)
                {
                    tagWrapper.View.SetSelectedProperty(tagWrapper, false);
                }
            }

            // Runs after the value write and outside the reselection branch, so it happens on
            // every restore that reaches it.
            tagWrapper.View.SetSelectedItem(tagWrapper, false);

            return oldMemento;
        }
    }
}
