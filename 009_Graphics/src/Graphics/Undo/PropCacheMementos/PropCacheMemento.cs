/*
 * Undo record holding a property cache snapshot. Restoring finds the property at the stored index
 * in the list and clones its current cache as the inverse memento. It then writes the saved
 * snapshot into the live cache, with InUndoRedo set around the write.
 */
using System.Collections.Generic;
using Memento;
using Graphics.Objects.Properties;

namespace Graphics.Undo.PropCacheMementos
{
    class PropCacheMemento : Graphics.Mementos.GraphicsMemento
    {
        int propertyIndex;
        object savedCache;
        public PropCacheMemento(int index, Graphics.Objects.Properties.GPropCache cache)
        {
            propertyIndex = index;
            savedCache = cache;
        }
        public override Memento.IMemento<System.Collections.Generic.List<object>> Restore(System.Collections.Generic.List<object> list)
        {
            Graphics.Objects.Properties.GraphicsDocProperty prop = (Graphics.Objects.Properties.GraphicsDocProperty)list[propertyIndex];
            var currentCache = prop.Cache;
            prop.Cache.InUndoRedo = true;

            // Cloned before SetValue so the returned inverse captures the state that this restore
            // replaces.
            PropCacheMemento result = new PropCacheMemento(propertyIndex, currentCache.Clone() as GPropCache);
            prop.Cache.SetValue(savedCache, "");

            prop.Cache.InUndoRedo = false;
            return result;
        }
    }
}
