/*
 * Reverts a document's array browse mode. Restore takes the document at the stored index in the
 * state list, records its current mode in a new memento, writes back the saved mode, and returns
 * that memento as the reverse step.
 */
using System.Collections;
using System.Windows;
using Memento;
using OPCUAClientEditor;

namespace Undo.ArrayBrowse
{
	internal class ArrayBrowseMemento : PropertyMemento
	{
		private int PropertiesIndex;
		private int PreviousArrayBrowseMode;

		public ArrayBrowseMemento(int PropertiesIndex, int PreviousArrayBrowseMode)
		{
			this.PropertiesIndex = PropertiesIndex;
			this.PreviousArrayBrowseMode = PreviousArrayBrowseMode;
		}

		public override IMemento<ArrayList> Restore(ArrayList State)
		{
			OPCUADocument Document = (OPCUADocument)State[PropertiesIndex];
			ArrayBrowseMemento DocumentMemento = new ArrayBrowseMemento(PropertiesIndex, Document.ArrayBrowseMode);
			// InUndoRedo is true only during the write of the saved mode.
			Document.InUndoRedo = true;
			Document.ArrayBrowseMode = PreviousArrayBrowseMode;
			Document.InUndoRedo = false;
			return DocumentMemento;
		}
	}
}
