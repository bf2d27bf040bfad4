/*
 * Holds one pending value for a boolean tag's on message and swaps it in on Restore. The returned
 * memento carries the text that was replaced, so each restore yields its own inverse.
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
namespace OnMessageMementos
{
    class OnMessageTagMemento : TagMemento
    {
        private int _tagIndex;
        private string _propertyName;
        private string _newValue;

        public OnMessageTagMemento(int tagIndex, string propertyName, string newValue)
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

            OnMessageTagMemento oldMemento;
            // Split on dots to walk the nested property path; the result must be an ITagBool, or
            // the OnMsg access below throws.
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, _propertyName.Split('.').ToList()) as ITagBool;

            // Must run before the write on the next line, or the inverse memento would capture the
            // new text instead of the old.
            oldMemento = new OnMessageTagMemento(_tagIndex, _propertyName, tag.OnMsg.ValueString);
            tag.OnMsg.ValueString = _newValue;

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
                    // Reached only when reselection is allowed and a different tag is selected;
                    // with no selection this call is skipped.
                    tagWrapper.View.SetSelectedProperty(tagWrapper, false);
                }
            }

            tagWrapper.View.SetSelectedItem(tagWrapper, false);

            return oldMemento;
        }
    }
}
