using System.Collections;
using Memento;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the values of the Relative Path CheckBox.
	/// </summary>
	public class RecipeRelativePathMemento : RecipeMemento
	{
		private bool m_bRelativePath;
		private int m_iChkRelativePathIndex;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index of the CheckBox to restore with this memento.</param>
		/// <param name="relativePath">The IsChecked value of the check box at the time of capture.</param>
		public RecipeRelativePathMemento( int index, bool relativePath )
		{
			m_iChkRelativePathIndex = index;
			m_bRelativePath = relativePath;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the old IsChecked value.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target)
		{
			//Get the bool that's currently in force in the relative path checkbox.
			System.Windows.Controls.CheckBox chkbx =
				(System.Windows.Controls.CheckBox)target[ m_iChkRelativePathIndex ];
			// IsChecked is nullable; reading .Value below throws if the box is in the
			// indeterminate state, so a three-state box cannot be captured here.
			bool? bChkBx = chkbx.IsChecked;

			//Create a new RecipeRelativePathMemento to return with the current bool. (yes or no)
			IMemento<ArrayList> m = new RecipeRelativePathMemento( m_iChkRelativePathIndex, bChkBx.Value );

			//Set the ID to the same, this memento type operates on a single control
			//and not on a view model within the Recipe Document.
			( m as RecipeMemento ).RecipeDocumentIndex = this.m_iRecipeDocumentIndex;

			//Set the flag in the Recipe Document to prevent multiple undo entries
			//for the same event.
			RecipeDocument doc = null;
			// A RecipeDocumentIndex of -1 or below skips the document flag entirely; the checkbox
			// is still restored.
			if ( m_iRecipeDocumentIndex > -1 )
			{
				//Notify the Document that we are in an Undo/Redo cycle.
				doc = target[ m_iRecipeDocumentIndex ] as RecipeDocument;
				if ( doc != null )
				{
					doc.InUndoRedo = true;
				}
			}

			//Now restore the old bool value.
			chkbx.IsChecked = m_bRelativePath;

			//Release the flag in the Recipe Document to allow further
			//undo entries.
			if ( doc != null )
			{
				// The flag is cleared only if it was set; an exception while setting IsChecked
				// leaves it true, since there is no finally block.
				doc.InUndoRedo = false;
			}

			// The returned memento holds the value seen before the restore, so restoring it
			// reverses this one.
			return m;
		}

		#endregion
	}
}
