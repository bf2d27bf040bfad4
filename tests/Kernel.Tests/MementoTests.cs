/*
 * Checks UndoRedoHistory with mementos that each hold the earlier value of one list slot. Set
 * records that memento before changing the slot, and Undo and Redo restore it and keep the
 * returned inverse on the other stack. The tests cover compound steps, an empty compound, a new
 * step dropping the redo list, steps recorded while restoring, and ClearIsDirty.
 */
using System.Collections;
using Memento;
using Xunit;

namespace Kernel.Tests
{
    public class MementoTests
    {
        // An editor's step: the earlier value of one slot of the list; Restore writes it back and
        // returns the step holding the value it replaced.
        class SlotMemento : IMemento<ArrayList>
        {
            readonly int index;
            readonly object value;

            public SlotMemento(int index, object value) { this.index = index; this.value = value; }

            public IMemento<ArrayList> Restore(ArrayList target)
            {
                // The inverse captures the current value before it is overwritten, so that Redo
                // can put it back.
                SlotMemento inverse = new SlotMemento(index, target[index]);
                target[index] = value;
                return inverse;
            }
        }

        class Document
        {
            public bool IsDirty { get; set; }
        }

        static void Set(UndoRedoHistory<ArrayList> history, ArrayList list, int index, object value)
        {
            // The memento is recorded before the list changes, so it holds the old value.
            history.Do(new SlotMemento(index, list[index]));
            list[index] = value;
        }

        [Fact]
        public void UndoAndRedoWalkSingleAndCompoundSteps()
        {
            ArrayList list = new ArrayList { "a", "b" };
            UndoRedoHistory<ArrayList> history = new UndoRedoHistory<ArrayList>(list);

            Set(history, list, 0, "a1");
            // The two Sets between Begin and EndCompoundDo form one undo step.
            history.BeginCompoundDo();
            Set(history, list, 0, "a2");
            Set(history, list, 1, "b2");
            history.EndCompoundDo();
            // An empty compound adds no step, so UndoCount stays at 2.
            history.BeginCompoundDo();
            history.EndCompoundDo();

            Assert.Equal(2, history.UndoCount);
            Assert.False(history.CanRedo);

            // The first Undo reverts the compound step ("a2","b2" back to "a1","b"), and the
            // second reverts the single step.
            history.Undo();
            Assert.Equal(new object[] { "a1", "b" }, list.ToArray());
            history.Undo();
            Assert.Equal(new object[] { "a", "b" }, list.ToArray());
            Assert.False(history.CanUndo);
            Assert.Equal(2, history.RedoCount);

            history.Redo();
            history.Redo();
            Assert.Equal(new object[] { "a2", "b2" }, list.ToArray());
            Assert.False(history.CanRedo);

            // A new step after an Undo clears the redo list.
            history.Undo();
            Set(history, list, 1, "b3");
            Assert.False(history.CanRedo);
        }

        [Fact]
        public void StepsDoneWhileRestoringAreNotRecorded()
        {
            ArrayList list = new ArrayList { "a" };
            UndoRedoHistory<ArrayList> history = new UndoRedoHistory<ArrayList>(list);
            Set(history, list, 0, "a1");

            // A change handler reached from Restore records like a user edit would.
            history.Do(new CallbackMemento(() => Set(history, list, 0, "x")));
            // Undo runs the callback's Set while restoring, and that Do is not recorded, so only
            // the "a1" step remains to undo and the callback step moves to redo.
            history.Undo();

            Assert.Equal(1, history.UndoCount);
            Assert.Equal(1, history.RedoCount);
        }

        class CallbackMemento : IMemento<ArrayList>
        {
            readonly System.Action onRestore;

            public CallbackMemento(System.Action onRestore) { this.onRestore = onRestore; }

            public IMemento<ArrayList> Restore(ArrayList target)
            {
                onRestore();
                return this;
            }
        }

        [Fact]
        public void ClearIsDirtyCleansOnlyWhenBackAtTheSavedState()
        {
            ArrayList list = new ArrayList { "a" };
            UndoRedoHistory<ArrayList> history = new UndoRedoHistory<ArrayList>(list);
            Document document = new Document { IsDirty = true };

            Set(history, list, 0, "a1");
            Set(history, list, 0, "a2");
            history.Undo();
            // After one Undo the list is at "a1", which is not the saved start, so the document
            // stays dirty.
            history.ClearIsDirty(document);
            Assert.True(document.IsDirty);

            history.Undo();
            history.ClearIsDirty(document);
            // The second Undo returns to the starting state, so ClearIsDirty clears the flag.
            Assert.False(document.IsDirty);
        }
    }
}
