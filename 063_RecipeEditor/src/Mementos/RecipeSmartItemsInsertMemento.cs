using System.Collections;
using Memento;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring an insertion of a SmartItem.
	/// </summary>
	public class RecipeSmartItemsInsertMemento : RecipeSmartItemMemento
	{
		private int m_iDocumentIndex;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index of the RecipeDocument view model</param>
		/// <param name="itemIndex">Index of SmartItem slot an insertion occurred in</param>
		public RecipeSmartItemsInsertMemento(int index, int itemIndex)
			:base(itemIndex)
		{
			m_iDocumentIndex = index;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the Smart Items to the state saved in the Memento.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target) 
		{
			// Same steps as the add memento: capture the item at the slot, then remove it.
			RecipeDocument document = (RecipeDocument)target[ m_iDocumentIndex ];

			//Let's get the item we want to remove so we can store it in a Removal
			//Memento
			SmartItem item = document.SmartConfig.SmartItems[m_iItemIndex].Clone() as SmartItem;

			//Create a new RecipeSmartItemsRemoveMemento to return with the item.
			Memento.IMemento<ArrayList> m =
				new RecipeSmartItemsRemoveMemento(m_iDocumentIndex, item, m_iItemIndex);

			//Now restore by removing the inserted item
			document.SmartConfig.InUndoRedo = true;
			// RemoveAt throws if the slot is past the end, for example when the list has shrunk
			// since this memento was made.
			document.SmartConfig.SmartItems.RemoveAt(m_iItemIndex);
			document.SmartConfig.InUndoRedo = false;

			// The returned remove memento restores the item to the same slot.
			return m;
		}

		#endregion
	}
}
