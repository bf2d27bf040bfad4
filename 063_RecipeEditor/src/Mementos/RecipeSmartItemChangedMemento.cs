using System.Collections;
using Memento;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the changes to the RecipeDocument view model.
	/// </summary>
	public class RecipeSmartItemChangedMemento : RecipeSmartItemMemento
	{
		private int m_iDocIndex;
		private SmartItem m_item;


		public RecipeSmartItemChangedMemento(int index, int itemIndex, SmartItem item)
			: base(itemIndex)
		{
			m_iDocIndex = index;
			m_item = item;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the Smart Item to the state saved in the Memento.
		/// </summary>
		public override IMemento<ArrayList> Restore( ArrayList target )
		{
			//Get the item currently in the RecipeDocument view model and use that state to
			//construct a new memento.
			SmartItem item = ((RecipeDocument)target[m_iDocIndex]).SmartConfig.SmartItems[m_iItemIndex];

			//Create a new RecipeSmartItemChangedMemento to return with the item.
			Memento.IMemento<ArrayList> m =
				new RecipeSmartItemChangedMemento(m_iDocIndex, m_iItemIndex, 
					item.Clone() as SmartItem
				);

			//Now restore the old properties of the SmartItem.
			item.InUndoRedo = true;
			// The clone for the reverse step was taken above, before this call overwrites the
			// item's properties.
			item.SetSmartItemProps( m_item );
			item.InUndoRedo = false;

			return m;
		}

		public SmartItem Item { get { return m_item; } }

		#endregion
	}
}
