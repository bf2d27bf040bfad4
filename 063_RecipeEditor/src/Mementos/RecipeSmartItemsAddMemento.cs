using System.Collections;
using Memento;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring an addition of a SmartItem.
	/// </summary>
	public class RecipeSmartItemsAddMemento : RecipeSmartItemMemento
	{
		private int m_iDocumentIndex;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index of the RecipeDocument view model</param>
		/// <param name="itemIndex">Index of SmartItem slot an insertion occurred in</param>
		public RecipeSmartItemsAddMemento(int index, int itemIndex)
			:base(itemIndex)
		{
			m_iDocumentIndex = index;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the Smart Items to the state saved in the Memento.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target)  //RecipeSmartItemsAddMemento
		{
			// Undoing an add removes the item at the recorded slot; the slot must still hold the
			// added item or the wrong one is removed.
			RecipeDocument document = (RecipeDocument)target[ m_iDocumentIndex ];

			//Let's get the item we want to remove so we can store it in a Removal
			//Memento
			SmartItem item = document.SmartConfig.SmartItems[m_iItemIndex].Clone() as SmartItem;

			//Create a new RecipeSmartItemsRemoveMemento to return with the item.
			Memento.IMemento<ArrayList> m =
				new RecipeSmartItemsRemoveMemento(m_iDocumentIndex, item, m_iItemIndex);

			//Now restore by removing the inserted item
			document.SmartConfig.InUndoRedo = true;
			// The clone above is taken first because after RemoveAt the item at this index is a
			// different one, or none.
			document.SmartConfig.SmartItems.RemoveAt(m_iItemIndex);
			document.SmartConfig.InUndoRedo = false;

			// A remove memento for the same slot is returned, so redo reinserts the clone at that
			// position.
			return m;	
		}

		#endregion
	}
}
