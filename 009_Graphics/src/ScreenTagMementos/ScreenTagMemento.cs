/*
 * Undoes or redoes a change to a document's screen tag list by swapping the stored collection back
 * in. The current collection is returned, inside a new memento, as the inverse.
 */
using Graphics;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Memento;
using WPFHelpers.Collections;

namespace ScreenTagMementos
{
    class ScreenTagMemento : GraphicsMemento
    {
        PHIObservableCollectionWpf<ScreenTagItem> oldScreenTags;
        int i;
        public ScreenTagMemento(int ii, PHIObservableCollectionWpf<ScreenTagItem> oldREsourcesParam)
        {
            // The collection is kept as passed in. Restore puts the live items through Clone
            // before keeping them.
            oldScreenTags = oldREsourcesParam;
            i = ii;
        }

        public override IMemento<System.Collections.Generic.List<object>> Restore(System.Collections.Generic.List<object> mementoParam)
        {
            GDocument obj = (GDocument)mementoParam[i];
            PHIObservableCollectionWpf<ScreenTagItem> currentTags = obj.ScreenTags.Items.Clone() as PHIObservableCollectionWpf<ScreenTagItem>;
            IMemento<System.Collections.Generic.List<object>> memento = new ScreenTagMemento(i, currentTags);
            obj.InUndoRedo = true;
            obj.ScreenTags.Items.SetCollection(oldScreenTags);
            // SetEvents runs after SetCollection, while InUndoRedo is still set, so it applies to
            // the restored items.
            obj.ScreenTags.SetEvents();
            obj.InUndoRedo = false;
            return memento;
        }
    }
}
