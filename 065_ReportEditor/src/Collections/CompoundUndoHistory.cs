using System;
using Memento;
using ReportEditor.Mementos;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using ConfigSuite;
using ReportEditor.Objects;
using ConfigSuite.Internationalization;

namespace Collections
{
    class CompoundUndoHistory<THistory> : UndoRedoHistory<THistory>
    {
        public CompoundUndoHistory(THistory history) : base(history)
        {
        }

        /// <summary>
        /// Nested begins are ignored, so an inner begin and end pair closes the outer group early.
        /// </summary>
        public override void BeginCompoundDo()
        {
            if (tempMemento != null) return;                       // Already on compound DO -> abort
            tempMemento = new ReportCompoundMemento<THistory>();   // Create a compound memento for collecting mementos
        }

        public override void EndCompoundDo()
        {
            // End without a matching begin is an error.
            if (tempMemento == null) throw new InvalidOperationException(StringTable.EndCompoundDo_Exception); // Not on compound transcation -> Break
            // An empty group is dropped without adding a history entry.
            if (tempMemento.Size <= 0) { tempMemento = null; return; } // Compound memento is empty -> Abort
            // The whole group goes in as one step, so one undo reverts all its edits.
            base._Do(tempMemento);                                 // Persist memento and its side effects
            tempMemento = null;                                    // End compound transaction
        }
    }
}
