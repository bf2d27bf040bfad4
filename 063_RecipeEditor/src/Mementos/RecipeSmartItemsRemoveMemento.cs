using System.Collections;
using Memento;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring a RemoveSmartItemCommand operation.
	/// </summary>
	public class RecipeSmartItemsRemoveMemento : RecipeSmartItemMemento
	{
		private int m_iDocumentIndex;
		private SmartItem m_Item;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index of the RecipeDocument view model</param>
		/// <param name="item">The removed SmartItem</param>
		/// <param name="itemIndex">Index of SmartItem slot the removal occurred in</param>
		public RecipeSmartItemsRemoveMemento(int index, SmartItem item, int itemIndex)
			:base(itemIndex)
		{
			m_iDocumentIndex = index;
			m_Item = item;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the Smart Items to the state saved in the Memento.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target)  //RecipeSmartItemsRemoveMemento
		{
			// The reinsert index must be between 0 and SmartItems.Count, otherwise Insert throws.
			RecipeDocument document = (RecipeDocument)target[ m_iDocumentIndex ];

			//Create a new RecipeSmartItemsInsertMemento to return with the item slot.
			Memento.IMemento<ArrayList> m =
				new RecipeSmartItemsInsertMemento(m_iDocumentIndex, m_iItemIndex);

			//Now restore by inserting the removed item again
			document.SmartConfig.InUndoRedo = true;
			// A fresh clone is inserted so the stored item stays unchanged and can be reinserted
			// again after a later undo.
			document.SmartConfig.SmartItems.Insert(m_iItemIndex,
				(m_Item.Clone() as SmartItem));
			document.SmartConfig.InUndoRedo = false;

			// An insert memento for the same slot is returned; restoring it removes this item
			// again.
			return m;	
		}

		#endregion
	}
}
