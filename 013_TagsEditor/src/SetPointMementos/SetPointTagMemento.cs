using System;
using System.Linq;
using Memento;
using Kernel;
using Kernel.Tag;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;

// ReSharper disable once CheckNamespace
namespace SetPointMementos
{
    /// <summary>
    /// Undo step for a numeric tag's set point, stored as text rather than as a number.
    /// </summary>
    class SetPointTagMemento : TagMemento
    {
        private int _tagIndex;
        private string _propertyName;
        private string _newValue;

        public SetPointTagMemento(int tagIndex, string propertyName, string newValue)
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

            SetPointTagMemento oldMemento;
            // The target must be ITagNumeric, or the cast yields null and reading SetPoint throws.
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, _propertyName.Split('.').ToList()) as ITagNumeric;

            oldMemento = new SetPointTagMemento(_tagIndex, _propertyName, tag.SetPoint.ValueString);
            // Starts false; set below only when another tag is selected.
            bool wasObjectSelected = false;
            tag.SetPoint.ValueString = _newValue;

            // if memento is being restored after the tab is closed; then reselect the items 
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

            // Always runs. Only SetSelectedProperty depends on CanReselectInUndoRedo.
            tagWrapper.View.SetSelectedItem(tagWrapper, false);

            return oldMemento;
        }
    }
}
