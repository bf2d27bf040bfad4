namespace ComboTextUndo
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    /// <summary>
    /// Declares the memento for the text of a ComboBox.
    /// </summary>
    internal class ComboTextMemento : OPCHDAMemento
    {
        /// <summary>
        /// Position in the arraylist.
        /// </summary>
        private int element;

        /// <summary>
        /// The text to restore.
        /// </summary>
        private object text;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboTextMemento"/> class.
        /// </summary>
        /// <param name="element">Position in the arraylist.</param>
        /// <param name="text">The text.</param>
        public ComboTextMemento(int element, object text)
        {
            this.element = element;
            this.text = text;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var oldElement = (UIElement)target[this.element];

            var old = (ComboBox)oldElement;
            // The current combo text is taken before it is replaced, so applying the returned
            // memento reverses this restore.
            IMemento<ArrayList> mementoComboText = new ComboTextMemento(this.element, old.Text);
            // With a null DataContext the text is left as it is; a context of another type makes
            // the cast throw.
            if (oldElement is FrameworkElement && (OPCHDAWrapper)((FrameworkElement)oldElement).DataContext != null)
            {
                ((OPCHDAWrapper)((FrameworkElement)oldElement).DataContext).InUndoRedo = true;
                // The flag is set around this write so the change is not recorded again; a
                // non-string stored value makes the cast throw.
                old.Text = (string)this.text;

                ((OPCHDAWrapper)((FrameworkElement)oldElement).DataContext).InUndoRedo = false;
            }

            return mementoComboText;
        }
    }
}
