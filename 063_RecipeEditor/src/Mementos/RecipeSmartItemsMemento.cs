using System.Collections;
using Memento;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor.Mementos
{
	/// <summary>
	/// Implements IMemento for restoring the changes to the RecipeDocument view model.
	/// </summary>
	public class RecipeSmartItemsMemento : RecipeMemento
	{
		private SmartConfig m_config;
		private int m_iDocumentIndex;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="index">The index of the RecipeDocument view model</param>
		/// <param name="config">A config holding the SmartItems representing the saved collection</param>
		public RecipeSmartItemsMemento(int index, SmartConfig config)
		{
			m_config = config;
			m_iDocumentIndex = index;
		}

		#region IMemento Members

		/// <summary>
		/// Restore the Smart Items to the state saved in the Memento.
		/// </summary>
		public override IMemento<ArrayList> Restore(ArrayList target) 
		{
			// The document at m_iDocumentIndex is the one read and restored; unlike the control
			// mementos this one raises no document-level flag.
			RecipeDocument document = (RecipeDocument)target[ m_iDocumentIndex ];

			//Get the config currently being the RecipeDocument view model.
			SmartConfig conCurrent = document.SmartConfig;

			//Create a new RecipeSmartItemsMemento to return with the config.
			IMemento<ArrayList> m =
				new RecipeSmartItemsMemento( m_iDocumentIndex,
					conCurrent.Clone() as SmartConfig
				);

			//Now restore the old collection of SmartItems to the view model.
			document.SmartConfig.InUndoRedo = true;
			// InUndoRedo is set on the SmartConfig itself, not on the document, so the suppression
			// is scoped to smart item changes.
			document.SmartConfig.SetItems( m_config.SmartItems );
			document.SmartConfig.InUndoRedo = false;

			// The reverse step holds a clone of the config taken before SetItems, so it keeps the
			// pre-restore items.
			return m;
		}

		#endregion
	}
}
