namespace ComboBoxTextUndo
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    /// <summary>
    /// Defines the memento for ComboBox filled by strings.
    /// </summary>
    internal class ComboBoxTextMemento : OPCHDAMemento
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
        /// Initializes a new instance of the <see cref="ComboBoxTextMemento"/> class.
        /// </summary>
        /// <param name="element">Element position.</param>
        /// <param name="text">The text.</param>
        public ComboBoxTextMemento(int element, object text)
        {
            this.element = element;
            this.text = text;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var element = (UIElement)target[this.element];

            var oldValue = (ComboBox)element;
            // The combo box's present text is kept as the inverse step before the stored text is
            // written back.
            IMemento<ArrayList> mementoComboBox = new ComboBoxTextMemento(this.element, oldValue.Text);
            // Only a non-null wrapper in the DataContext lets the text be restored; without one,
            // only the inverse memento is produced.
            if (element is FrameworkElement && (OPCHDAWrapper)((FrameworkElement)element).DataContext != null)
            {
                ((OPCHDAWrapper)((FrameworkElement)element).DataContext).InUndoRedo = true;
                // Writing Text while the flag is set keeps change tracking from recording the
                // restore as a new edit.
                oldValue.Text = (string)this.text;
                ((OPCHDAWrapper)((FrameworkElement)element).DataContext).InUndoRedo = false;
            }

            return mementoComboBox;
        }
    }
}
