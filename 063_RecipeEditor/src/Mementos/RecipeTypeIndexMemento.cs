using System.Collections;
using Memento;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the changes to the TypeIndex of RecipeDocument.
	/// </summary>
	public class RecipeTypeIndexMemento : RecipeMemento
	{
		private int m_iTypeIndex;
		private int m_iDocumentIndex;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index of the RecipeDocument view model</param>
		/// <param name="typeIndex">A int representing the saved TypeIndex</param>
		public RecipeTypeIndexMemento(int index,int typeIndex)
		{
			m_iTypeIndex = typeIndex;
			m_iDocumentIndex = index;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the TypeIndex.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target)  //RecipeTypeIndexMemento
		{
			// Two indices are used: m_iDocumentIndex picks the document whose TypeIndex changes,
			// m_iRecipeDocumentIndex picks the document that gets the InUndoRedo flag; they may
			// point to the same entry.
			RecipeDocument document = (RecipeDocument)target[m_iDocumentIndex];

			//Get the int currently being the TypeIndex of RecipeDocument.
			int iTypeIndexCurrent = document.TypeIndex;

			//Create a new RecipeTypeIndexMemento to return with the int field.
			IMemento<ArrayList> m = new RecipeTypeIndexMemento(m_iDocumentIndex, iTypeIndexCurrent);

			//Set the ID to the same, this memento type operates on a view model within the Recipe Document.
			(m as RecipeMemento).RecipeDocumentIndex = this.m_iRecipeDocumentIndex;

			//Set the flag in the Recipe Document to prevent multiple undo entries
			//for the same event.
			RecipeDocument doc = null;
			// With -1 no document is flagged, so a change handler on TypeIndex may record a fresh
			// undo step for this restore.
			if (m_iRecipeDocumentIndex > -1)
			{
				//Notify the Document that we are in an Undo/Redo cycle.
				doc = target[m_iRecipeDocumentIndex] as RecipeDocument;
				if (doc != null)
				{
					doc.InUndoRedo = true;
				}
			}

			//Now restore the old int TypeIndex to the view model.
			document.TypeIndex = m_iTypeIndex;

			//Release the flag in the Recipe Document to allow further undo entries.
			if (doc != null)
			{
				doc.InUndoRedo = false;
			}

			// The reverse step carries the TypeIndex read before the write, e.g. restoring 2 over
			// a current 5 returns a memento holding 5.
			return m;
		}

		#endregion
	}
}
