using System.Collections;
using Memento;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the changes to the RecipeDocument view model.
	/// </summary>
	public class RecipeAnchorItemChangedMemento : RecipeSmartItemMemento
	{
		private int m_iDocIndex;
		private AnchorItem m_Item;
		private int m_iAnchorIndex;


		public RecipeAnchorItemChangedMemento(int index, int itemIndex, AnchorItem item, int anchorIndex)
			: base(itemIndex)
		{
			m_iDocIndex = index;
			m_Item = item;
			m_iAnchorIndex = anchorIndex;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the Anchor Item to the state saved in the Memento.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target) 
		{
			//Get the item currently selected in the RecipeDocument view model and use
			//that state to construct a new memento.

			AnchorItem anchor = ((RecipeDocument)target[m_iDocIndex]).SmartConfig.SmartItems[m_iItemIndex].Anchors[m_iAnchorIndex];

			//Create a new RecipeAnchorItemChangedMemento to return with the anchor.
			IMemento<ArrayList> m =
				new RecipeAnchorItemChangedMemento(m_iDocIndex, m_iItemIndex, 
					anchor.Clone() as AnchorItem, m_iAnchorIndex
				);

			//Now restore the old Anchor
			anchor.InUndoRedo = true;
			// The anchor is updated in place, with its InUndoRedo flag raised so the edit is not
			// recorded as a new step.
			anchor.SetAnchorItemProps(m_Item);
			anchor.InUndoRedo = false;

			// The reverse step holds a clone of the anchor taken before the restore, keeping the
			// same item and anchor slots.
			return m;
		}

		public AnchorItem AnchorItem { get { return m_Item; } }
		public int AnchorIndex { get { return m_iAnchorIndex; } }

		#endregion
	}
}
