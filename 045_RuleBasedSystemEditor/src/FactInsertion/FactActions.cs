/*
 * Undo/redo mementos for the fact and assertion lists of one document in the target list. Each
 * Restore applies its change to the document at m_docIdx and returns the memento that reverses it,
 * so the classes form insert/remove pairs that hand off to each other on every undo and redo. An
 * insert memento returns a remove memento for the same index. A remove memento first captures the
 * item at its index so that the returned insert memento can put the same object back. Both indexes
 * must still match the collection's current state when Restore runs.
 */
namespace FactInsertion
{
	using FactRemoval;
	using Kernel.Collections;
	using Memento;
	using RuleBasedSystemEditor;
	using RuleBasedSystemEditor.Mementos;
	using RuleBasedSystemEditor.Properties;
	using System.Collections;

	/// <summary>
	/// Puts a previously removed fact back at its original position in a document's fact list.
	/// </summary>
	internal class FactInsertMemento : RuleBasedSystemMemento
	{
		private int m_docIdx;
		private int m_insertIdx;
		private object m_factObject;

		public FactInsertMemento(int docIdx, int insertIdx, object insertedFactObject)
		{
			m_docIdx = docIdx;
			m_insertIdx = insertIdx;
			m_factObject = insertedFactObject;
		}

		/// <summary>
		/// The inverse only needs the position, so it is built before the insert, from the same
		/// document and index.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target)
		{
			PHIObservableCollection<Fact> currentFactCollection = ((RBSDocument)target[m_docIdx]).FactsConfig.Facts;
			IMemento<ArrayList> newMemento = new FactRemoveMemento(m_docIdx, m_insertIdx);
			// The stored object is inserted at m_insertIdx, which shifts later facts up by one.
			// For example, inserting at 2 into five facts leaves the new fact at 2 and the old one
			// at 6.
			currentFactCollection.Insert(m_insertIdx, m_factObject as Fact);
			return newMemento;
		}
	}
}

namespace FactRemoval
{
	using FactInsertion;
	using Kernel.Collections;
	using Memento;
	using RuleBasedSystemEditor;
	using RuleBasedSystemEditor.Mementos;
	using RuleBasedSystemEditor.Properties;
	using System.Collections;

	/// <summary>
	/// Removes one fact by position and remembers what was removed, so the change can be reversed.
	/// </summary>
	internal class FactRemoveMemento : RuleBasedSystemMemento
	{
		private int m_docIdx;
		private int m_removeIdx;

		public FactRemoveMemento(int docIdx, int removeIdx)
		{
			m_docIdx = docIdx;
			m_removeIdx = removeIdx;
		}

		public override IMemento<ArrayList> Restore(ArrayList target)
		{
			PHIObservableCollection<Fact> currentFactCollection = ((RBSDocument)target[m_docIdx]).FactsConfig.Facts;
			// The fact is read before RemoveAt, because afterwards index m_removeIdx refers to the
			// next fact or is out of range.
			Fact removedFact = currentFactCollection[m_removeIdx];
			FactInsertMemento newMemento = new FactInsertMemento(m_docIdx, m_removeIdx, removedFact);
			currentFactCollection.RemoveAt(m_removeIdx);
			return newMemento;
		}
	}
}

namespace AssertionInsertion
{
    using AssertionRemoval;
    using Kernel.Collections;
    using Memento;
    using RuleBasedSystemEditor;
    using RuleBasedSystemEditor.Mementos;
    using RuleBasedSystemEditor.Properties;
    using System.Collections;

    /// <summary>
    /// Counterpart of FactInsertMemento for the document's assertion list, with the same index
    /// contract.
    /// </summary>
    internal class AssertionInsertMemento : RuleBasedSystemMemento
    {
        private int m_docIdx;

        private int m_insertIdx;

        private object m_assertionObject;

        public AssertionInsertMemento(int docIdx, int insertIdx, object insertedAssertionObject)
        {
            this.m_docIdx = docIdx;
            this.m_insertIdx = insertIdx;
            this.m_assertionObject = insertedAssertionObject;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            PHIObservableCollection<Assertion> assertions = ((RBSDocument)target[this.m_docIdx]).AssertionsConfig.Assertions;
            IMemento<ArrayList> newMemento = new AssertionRemoveMemento(this.m_docIdx, this.m_insertIdx);
            assertions.Insert(this.m_insertIdx, this.m_assertionObject as Assertion);
            return newMemento;
        }
    }
}

namespace AssertionRemoval
{
    using AssertionInsertion;
    using Kernel.Collections;
    using Memento;
    using RuleBasedSystemEditor;
    using RuleBasedSystemEditor.Mementos;
    using RuleBasedSystemEditor.Properties;
    using System.Collections;

    /// <summary>
    /// Removes the assertion at m_removeIdx and returns an insert memento that holds the removed
    /// instance.
    /// </summary>
    internal class AssertionRemoveMemento : RuleBasedSystemMemento
    {
        private int m_docIdx;

        private int m_removeIdx;

        public AssertionRemoveMemento(int docIdx, int removeIdx)
        {
            this.m_docIdx = docIdx;
            this.m_removeIdx = removeIdx;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            PHIObservableCollection<Assertion> assertions = ((RBSDocument)target[this.m_docIdx]).AssertionsConfig.Assertions;
            Assertion removedAssertion = assertions[this.m_removeIdx];
            AssertionInsertMemento newMemento = new AssertionInsertMemento(this.m_docIdx, this.m_removeIdx, removedAssertion);
            assertions.RemoveAt(this.m_removeIdx);
            return newMemento;
        }
    }
}
