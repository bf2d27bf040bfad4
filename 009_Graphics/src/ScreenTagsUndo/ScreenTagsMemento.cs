/*
 * Undoes a change to a document's screen tag list. Restore clones the current items into a new
 * memento and puts the stored collection into the live one with the GDocument's InUndoRedo raised.
 * It then calls SetEvents on the screen tags and returns the new memento.
 */
using Editors;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Memento;
using System.Collections.Generic;
using WPFHelpers.Collections;
using Graphics.Objects;

namespace ScreenTagsUndo
{
	class ScreenTagsMemento : GraphicsMemento
	{
        private int ObjectIndex;
        private PHIObservableCollectionWpf<ScreenTagItem> PrevItems;

        /// <summary>
        /// Keeps the given collection reference as it is; Restore passes the result of Clone here,
        /// not the live collection.
        /// </summary>
        public ScreenTagsMemento(int objectIndex, PHIObservableCollectionWpf<ScreenTagItem> prevItems)
        {
            this.ObjectIndex = objectIndex;
            this.PrevItems = prevItems;
        }

		#region Overrides of Memento

		public override Memento.IMemento<List<object>> Restore(List<object> obj)
		{
            GDocument graphDoc = (GDocument)obj[ObjectIndex];
            PHIObservableCollectionWpf<ScreenTagItem> items = (graphDoc.ScreenTags.Items.Clone() as PHIObservableCollectionWpf<ScreenTagItem>);
            IMemento<List<object>> newMemento = new ScreenTagsMemento(this.ObjectIndex, items);
            graphDoc.InUndoRedo = true;
            graphDoc.ScreenTags.Items.SetCollection(this.PrevItems); 
            graphDoc.ScreenTags.SetEvents();
			graphDoc.InUndoRedo = false;
			return newMemento;
		}
		#endregion
		
	}
}
