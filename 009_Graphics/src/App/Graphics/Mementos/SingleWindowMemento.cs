using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Memento;

namespace App.Graphics.Mementos
{
	/// <summary>
	/// Undo/Redo for the single window setting
	/// </summary>
	// ReSharper disable once UnusedMember.Global
	internal class SingleWindowMemento : GraphicsMemento
	{
		#region Constructor, Initialization
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="columnI"></param>
		/// <param name="valueDefault"></param>
		// ReSharper disable once SuggestBaseTypeForParameterInConstructor
		// ReSharper disable once TooManyDependencies
		public SingleWindowMemento( int columnI, bool valueDefault )
		{
			singleWindowValue = valueDefault;
			propertyIndex = columnI;
		}

		#endregion

		#region Overridden Methods 

		/// <summary>
		/// Set the values
		/// </summary>
		/// <param name="aoValues"></param>
		/// <returns></returns>
		public override IMemento<List<object>> Restore( List<object> aoValues )
		{
			// The index picks the document property out of the supplied list.
			var prop = (GraphicsDocProperty)aoValues[ propertyIndex ];
			// The current value is read before overwriting so the returned memento can undo this
			// restore.
			var old = prop.SingleWindow.Value;
			// The flag is raised only around the assignment, marking the change as coming from
			// undo or redo.
			prop.InUndoRedo = true;
			var lmemento = new SingleWindowMemento( propertyIndex, old );
			prop.SingleWindow.Value = singleWindowValue;
			prop.InUndoRedo = false;
			return lmemento;
		}
		#endregion

		#region Data Members

		private readonly bool singleWindowValue;
		private readonly int propertyIndex;
		#endregion
	}
}
