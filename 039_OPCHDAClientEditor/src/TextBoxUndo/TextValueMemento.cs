namespace TextBoxUndo
{
    using System.Collections;
    using System.Windows;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    using WPFHelpers.Controls;

    /// <summary>
    /// Define the memento for Values in TextBox.
    /// </summary>
    internal class TextValueMemento : OPCHDAMemento
    {
        /// <summary>
        /// Position of element in the target arraylist.
        /// </summary>
        private int element;

        /// <summary>
        /// The text to restore.
        /// </summary>
        private object text;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextValueMemento"/> class.
        /// </summary>
        /// <param name="element">Position of element in the target arraylist.</param>
        /// <param name="text">The text.</param>
        public TextValueMemento(int element, object text)
        {
            this.element = element;
            this.text = text;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var oldElement = (UIElement)target[this.element];

            var oldTextBox = (PhiTextBox)oldElement;
            // The current value is captured before anything changes, so the returned memento
            // restores it on the next undo or redo.
            IMemento<ArrayList> mementoTBValue = new TextValueMemento(this.element, oldTextBox.Valor);

            // When the DataContext is null, nothing is restored, but the memento with the current
            // value is still returned.
            if (oldElement is FrameworkElement && (OPCHDAWrapper)((FrameworkElement)oldElement).DataContext != null)
            {
                ((OPCHDAWrapper)((FrameworkElement)oldElement).DataContext).InUndoRedo = true;
                // The flag is raised around the assignment so the wrapper knows the change comes
                // from undo or redo and records no new change. It stays set if this setter throws.
                oldTextBox.Valor = (string)this.text;
                ((OPCHDAWrapper)((FrameworkElement)oldElement).DataContext).InUndoRedo = false;
            }

            return mementoTBValue;
        }
    }
}
