using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;

namespace DateTimePickerMementos
{
    /// <summary>
    /// Represents a memento for the time picker setting of a date time picker object.
    /// </summary>
    class TimePickerMemento : GraphicsMemento
    {
        #region Properties

        /// <summary>
        /// The setting to apply on restore, captured before the change was made.
        /// </summary>
        private bool value;
        private int index;
        /// <summary>
        /// Null or empty means the indexed object itself is the picker; otherwise it names a child
        /// inside a grouping at that index.
        /// </summary>
        private object childName;
        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Stores the time picker setting of the date time picker into the memento.
        /// </summary>
        public TimePickerMemento(int index, bool value)
        {
            this.index = index;
            this.value = value;
        }

        public TimePickerMemento(int index, string childName, bool value)
        {
            this.index = index;
            this.childName = childName;
            this.value = value;
        }
        #endregion

        #region Overriden class methods

        /// <summary>
        /// Restores the time picker setting of a date time picker.
        /// </summary>
        /// <param name="state">Contains reference to the date time picker being restored.</param>
        /// <returns>A memento storing the setting prior to be updated.</returns>
        public override IMemento<List<object>> Restore(List<object> state)
        {
            // The index points into the state list; a grouping is searched by child name only when
            // a name was stored.
            IGraphicObject graphicObject = (IGraphicObject)state[index];
            if (graphicObject is GGrouping && !string.IsNullOrEmpty((string)childName))
                graphicObject = ((GGrouping)graphicObject).FindChildByName((string)childName);
            GPropBool timePicker = ((GDateTimePicker)graphicObject).TimePicker;
            // The returned memento keeps the same index and child name so that redo finds the same
            // picker.
            IMemento<List<object>> memento;
            if (string.IsNullOrEmpty((string)childName))
                memento = new TimePickerMemento(index, timePicker.Value);
            else
                memento = new TimePickerMemento(index, (string)childName, timePicker.Value);
            ((GDateTimePicker)graphicObject).TimePicker.InUndoRedo = true;
            ((GDateTimePicker)graphicObject).TimePicker.Value = value;
            ((GDateTimePicker)graphicObject).TimePicker.InUndoRedo = false;
            // Applying this returned memento sets back the value that was just replaced, so undo
            // and redo swap mementos each time.
            return memento;
        }

        #endregion
    }
}
