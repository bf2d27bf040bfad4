using System.Collections;
using Memento;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the changes to the RecipeDocument view model.
	/// </summary>
	public class RecipeSmartItemMemento : RecipeMemento
	{
		protected int m_iItemIndex;

		/// <summary>
		/// Derived mementos use this slot index to locate the SmartItem in SmartConfig.SmartItems.
		/// </summary>
		public int ItemIndex { get { return m_iItemIndex; } }

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="itemIndex">Index of SmartItem slot an insertion occurred in</param>
		public RecipeSmartItemMemento(int itemIndex)
		{
			m_iItemIndex = itemIndex;
		}

		#region IMemento Members

		/// <summary>
		/// Returns null, so callers must only push derived types whose Restore is overridden.
		/// </summary>
		public override IMemento<ArrayList> Restore( ArrayList target )
		{
			//Unimplemented by this base class.  See derived classes.
			return null;
		}

		#endregion
	}
}
