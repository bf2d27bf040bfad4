namespace TagPickerUndo
{
    using System.Collections;
    using System.Windows;

    using Editors.Controls;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    /// <summary>
    /// Defines the memento for TagPicker component for name.
    /// </summary>
    internal class TagPickerMemento : OPCHDAMemento
    {
        /// <summary>
        /// Element position.
        /// </summary>
        private int element;

        /// <summary>
        /// The text to restore.
        /// </summary>
        private object text;

        /// <summary>
        /// Initializes a new instance of the <see cref="TagPickerMemento"/> class.
        /// </summary>
        /// <param name="element">Element position.</param>
        /// <param name="text">The text.</param>
        public TagPickerMemento(int element, object text)
        {
            this.element = element;
            this.text = text;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var element = (UIElement)target[this.element];

            var oldTagPicker = (TagPicker)element;
            // The picker's present name is saved first, so the returned memento swaps it back in.
            IMemento<ArrayList> mementoTagPickerName = new TagPickerMemento(this.element, oldTagPicker.TPNameTag);
            // A DataContext that is not the expected wrapper type makes this cast throw; a null
            // context skips the restore.
            if (element is FrameworkElement && (OPCHDAWrapper)((FrameworkElement)element).DataContext != null)
            {
                ((OPCHDAWrapper)((FrameworkElement)element).DataContext).InUndoRedo = true;
                // With the undo flag set, this assignment does not create a new undo entry; the
                // stored value must be a string or null.
                oldTagPicker.TPNameTag = (string)this.text;
                ((OPCHDAWrapper)((FrameworkElement)element).DataContext).InUndoRedo = false;
            }

            return mementoTagPickerName;
        }
    }
}
