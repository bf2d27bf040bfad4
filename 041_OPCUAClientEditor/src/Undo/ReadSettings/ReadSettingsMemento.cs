/*
 * Reverts a document's read type and read interval together, so one undo step covers both.
 */
using System.Collections;
using System.Windows;
using Memento;
using OPCUAClientEditor;

namespace Undo.ReadSettings
{
	internal class ReadSettingsMemento : PropertyMemento
	{
		private int ReadType;
		private int ReadInterval;

		private int PropertiesIndex;

		public ReadSettingsMemento(int PropertiesIndex, int PreviousReadType, int PreviousReadInterval)
		{
			//Capture memento
			this.PropertiesIndex = PropertiesIndex;
			ReadType = PreviousReadType;
			ReadInterval = PreviousReadInterval;
		}

		public override IMemento<ArrayList> Restore(ArrayList State)
		{
			OPCUADocument Document = (OPCUADocument)State[PropertiesIndex];
			// The current values must be captured before the saved ones are written; otherwise the
			// returned memento would hold the restored values and undoing it would change nothing.
			ReadSettingsMemento DocumentMemento = new ReadSettingsMemento(PropertiesIndex, Document.ReadType, Document.ReadInterval);
			Document.InUndoRedo = true;
			Document.ReadType = ReadType;
			Document.ReadInterval = ReadInterval;
			Document.InUndoRedo = false;

			return DocumentMemento;
		}
	}
}
