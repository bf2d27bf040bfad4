using System.Collections;
using Memento;
using WPFHelpers.Collections;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the changes to the RecipeDocument view model.
	/// </summary>
	public class RecipeItemsMemento : RecipeMemento
	{
		private PHIObservableCollectionWpf<RcpItem> m_recipeItems;
		private int m_iDocumentIndex;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index of the RecipeDocument view model</param>
		/// <param name="items">A collection of RcpItem representing the saved recipe item</param>
		public RecipeItemsMemento(int index, PHIObservableCollectionWpf<RcpItem> items)
		{
			m_recipeItems = items;
			m_iDocumentIndex = index;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the recipe items
		/// </summary>
		public override IMemento<ArrayList> Restore( ArrayList target )  //RecipeItemsMemento
		{
			// The document at m_iDocumentIndex receives the items; the one at
			// m_iRecipeDocumentIndex only gets the InUndoRedo flag.
			RecipeDocument document = (RecipeDocument)target[ m_iDocumentIndex ];

			//Get the collection currently being the RecipeDocument view model.
			PHIObservableCollectionWpf<RcpItem> iRecipeItemCurrent = document.RecipeViewItems;

			//Create a new RecipeItemsMemento to return with the collection.
			IMemento<ArrayList> m =
				new RecipeItemsMemento( m_iDocumentIndex,
					iRecipeItemCurrent.Clone() as
					PHIObservableCollectionWpf<RcpItem>
				);

			//Set the ID to the same, this memento type operates on a view model within the Recipe Document.
			( m as RecipeMemento ).RecipeDocumentIndex = this.m_iRecipeDocumentIndex;

			//Set the flag in the Recipe Document to prevent multiple undo entries
			//for the same event.
			RecipeDocument doc = null;
			// Without a valid document index the flag is not raised, so collection change events
			// during SetCollection are not suppressed.
			if ( m_iRecipeDocumentIndex > -1 )
			{
				//Notify the Document that we are in an Undo/Redo cycle.
				doc = target[ m_iRecipeDocumentIndex ] as RecipeDocument;
				if ( doc != null )
				{
					// The flag must be set before SetCollection so that the collection's change
					// notifications do not queue extra undo entries.
					doc.InUndoRedo = true;
				}
			}

			//Now restore the old collection of RcpItem to the view model.
			document.RecipeViewItems.SetCollection(this.m_recipeItems);

			//Release the flag in the Recipe Document to allow further undo entries.
			if ( doc != null )
			{
				doc.InUndoRedo = false;
			}

			// The returned memento owns a clone of the pre-restore items, so later edits to the
			// live collection do not alter it.
			return m;
		}

		#endregion
	}
}
