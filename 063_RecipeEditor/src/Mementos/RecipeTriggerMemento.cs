using System.Collections;
using Memento;
using Editors.Controls;
using System.Windows.Controls;
using WPFHelpers.Collections;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the changes to the trigger text.
	/// </summary>
	public class RecipeTriggerMemento : RecipeMemento
	{
		private string m_strTriggerText;
		private int m_iTriggerIndex;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index into origin.</param>
		/// <param name="trigger">A string representing the Trigger value.</param>
		public RecipeTriggerMemento(int index,string trigger)
		{
			m_strTriggerText = trigger;
			m_iTriggerIndex = index;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the trigger.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target)  //Memento.RecipeTriggerMemento
		{
			// The index is a slot in the target list holding a TagPicker; a different type there
			// throws InvalidCastException before anything is captured.
			TagPicker triggerToEdit = (TagPicker)target[ m_iTriggerIndex ];

			//Get the string that's currently being displayed in the Trigger display box.
			string strTriggerCurrent = triggerToEdit.NameTag;

			//Create a new RecipeTriggerMemento to return with the Trigger display string.
			IMemento<ArrayList> m = new RecipeTriggerMemento(m_iTriggerIndex, strTriggerCurrent);

			//Set the ID to the same, this memento type operates on a single control
			//and not on a view model within the Recipe Document.
			( m as RecipeMemento ).RecipeDocumentIndex = this.m_iRecipeDocumentIndex;

			//Set the flag in the Recipe Document to prevent multiple undo entries
			//for the same event.
			RecipeDocument doc = null;
			// A RecipeDocumentIndex of -1 or below means no document to notify, so the restore
			// runs without raising the InUndoRedo flag.
			if ( m_iRecipeDocumentIndex > -1 )
			{
				//Notify the Document that we are in an Undo/Redo cycle.
				doc = target[ m_iRecipeDocumentIndex ] as RecipeDocument;
				if ( doc != null )
				{
					doc.InUndoRedo = true;
				}
			}

			//Now restore the old string to the textbox.
			triggerToEdit.TPNameTag = m_strTriggerText;
			// Focus is moved to the picker after the value is written, so the restored tag is what
			// the user sees selected.
			triggerToEdit.GetFocus();

			//Release the flag in the Recipe Document to allow further
			//undo entries.
			if ( doc != null )
			{
				doc.InUndoRedo = false;
			}

			// Returning a memento built from the pre-restore text lets the caller push it as the
			// opposite step, so undo and redo alternate.
			return m;
		}

		#endregion
	}
}
