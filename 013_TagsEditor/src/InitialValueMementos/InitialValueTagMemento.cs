/*
 * Records an undoable change to one tag's initial value. Restore writes the stored text and
 * returns a same-type memento holding the replaced text, so undo and redo can keep swapping
 * mementos.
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
namespace InitialValueMementos
{
    class InitialValueTagMemento : TagMemento
    {
        private int _tagIndex;
        private string _propertyName;
        private string _newValue;

        public InitialValueTagMemento(int tagIndex, string propertyName, string newValue)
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

            InitialValueTagMemento oldMemento;
            // Splits the dotted path, e.g. "A.B" into ["A","B"], to reach the tag; anything that
            // is not an ITag leaves tag null and the next line throws.
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, _propertyName.Split('.').ToList()) as ITag;

            // Read before the write below; reversed, the returned memento would hold the new text
            // and undo would change nothing.
            oldMemento = new InitialValueTagMemento(_tagIndex, _propertyName, tag.InitialValue.ValueString);
            tag.InitialValue.ValueString = _newValue;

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

            // Called whether or not reselection is allowed, so every restore that gets here
            // selects the restored tag.
            tagWrapper.View.SetSelectedItem(tagWrapper, false);

            return oldMemento;
        }
    }
}
