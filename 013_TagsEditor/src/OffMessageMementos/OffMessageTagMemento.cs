/*
 * Records an undoable change to the off message text of a boolean tag. Restore writes the stored
 * text and returns a same-type memento holding the replaced text, so restoring that memento undoes
 * this one.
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
namespace OffMessageMementos
{
    class OffMessageTagMemento : TagMemento
    {
        private int _tagIndex;
        private string _propertyName;
        private string _newValue;

        public OffMessageTagMemento(int tagIndex, string propertyName, string newValue)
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

            OffMessageTagMemento oldMemento;
            // The path must resolve to an ITagBool; otherwise tag is null and reading OffMsg
            // throws.
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, _propertyName.Split('.').ToList()) as ITagBool;

            // Example: this memento holds "Stopped" and the tag shows "Idle"; the tag becomes
            // "Stopped" and the returned memento holds "Idle", which puts "Idle" back when
            // restored.
            oldMemento = new OffMessageTagMemento(_tagIndex, _propertyName, tag.OffMsg.ValueString);
            tag.OffMsg.ValueString = _newValue;

            // if memento is being restored after the tab is closed; then reselect the items 
            bool wasObjectSelected = false;
            if (tagWrapper.View.CanReselectInUndoRedo)
            {
                var dataWrapper = tagWrapper.View.TagList.SelectedItem as DataWrapper<TagWrapper>;
                // Only a selection holding a different tag triggers the call below; no selection,
                // or the same tag, skips it.
                if ((dataWrapper != null) && (dataWrapper.Data != tagWrapper))
                {
                    wasObjectSelected = true;
                }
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
