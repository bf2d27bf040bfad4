using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;

namespace ComboBoxMementos
{
    /// <summary>
    /// Represents a memento for the text alignment of a date time picker object.
    /// </summary>
    class TextAlignMemento : GraphicsMemento
    {
        #region Properties

        /// <summary>
        /// Position of the target object in the state list passed to Restore.
        /// </summary>
        private int index;
        /// <summary>
        /// Empty or null targets the indexed object directly; a name selects a child of a grouping.
        /// </summary>
        private object childName;
        /// <summary>
        /// Selected index of the alignment list to apply on restore.
        /// </summary>
        private int value;
        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Stores the text alignment of the date time picker into the memento.
        /// </summary>
        public TextAlignMemento(int index, int value)
        {
            this.index = index;
            this.value = value;
        }

        public TextAlignMemento(int index, string childName, int value)
        {
            this.index = index;
            this.childName = childName;
            this.value = value;
        }
        #endregion

        #region Overriden class methods

        /// <summary>
        /// Restores the text alignment of a date time picker.
        /// </summary>
        /// <param name="state">Contains reference to the date time picker being restored.</param>
        /// <returns>A memento storing the alignment prior to be updated.</returns>
        public override IMemento<List<object>> Restore(List<object> state)
        {
            IGraphicObject graphicObject = (IGraphicObject)state[index];
            if (graphicObject is GGrouping && !string.IsNullOrEmpty((string)childName))
                graphicObject = ((GGrouping)graphicObject).FindChildByName((string)childName);
            // The current selection is read before it is overwritten, so the returned memento can
            // reverse this restore.
            GPropCombo textAlign = ((GDateTimePicker)graphicObject).TextAlign;
            IMemento<List<object>> memento;
            if (string.IsNullOrEmpty((string)childName))
                memento = new TextAlignMemento(index, textAlign.SelectedIndex);
            else
                memento = new TextAlignMemento(index, (string)childName, textAlign.SelectedIndex);
            // InUndoRedo is set only around the assignment and cleared right after it, so later
            // edits run with it off.
            textAlign.InUndoRedo = true;
            textAlign.SelectedIndex = value;
            textAlign.InUndoRedo = false;
            return memento;
        }

        #endregion
    }
}
