/*
 * Undo step for the Enable expression shown in a BoolControl. Restore swaps the control's
 * BCExpression with the stored one and returns a step holding the replaced expression. The
 * control's OPCHDAWrapper is marked as in undo/redo only while the write happens.
 */
namespace BoolControlUndo
{
    using System.Collections;
    using System.Windows;

    using Editors.Controls;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    /// <summary>
    /// Defines the memento for the expression of a BoolControl (the document's Enable).
    /// </summary>
    internal class EnableMemento : OPCHDAMemento
    {
        /// <summary>
        /// Element position.
        /// </summary>
        private int element;

        /// <summary>
        /// The expression to restore.
        /// </summary>
        private string expression;

        public EnableMemento(int element, string expression)
        {
            this.element = element;
            this.expression = expression;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var boolControl = (BoolControl)target[this.element];
            // The present expression is taken before writing, so the returned step reverses this
            // one.
            IMemento<ArrayList> mementoEnable = new EnableMemento(this.element, boolControl.BCExpression);
            // With no DataContext nothing is written, yet the step for the present expression is
            // still returned.
            if ((OPCHDAWrapper)boolControl.DataContext != null)
            {
                ((OPCHDAWrapper)boolControl.DataContext).InUndoRedo = true;
                boolControl.BCExpression = this.expression;
                ((OPCHDAWrapper)boolControl.DataContext).InUndoRedo = false;
            }

            return mementoEnable;
        }
    }
}
