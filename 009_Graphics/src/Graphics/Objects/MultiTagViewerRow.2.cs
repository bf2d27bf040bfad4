/*
 * Represents one grid row as a map from item ID to a wrapper that pairs a configured viewer item
 * with a tag property. One constructor resolves each item's dotted path against a tag, falling
 * back to its parent tags. The other pairs items with a supplied property array by position.
 * subscribe then records one property-change event per resolved item and removes them all on
 * deactivation. The row is also its own enumerator, so the enumeration position lives in the row
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Graphics.Objects
{
    class MultiTagViewerRow : INotifyPropertyChanged, IEnumerable<KeyValuePair<Guid, MultiTagViewerRowItemWrapper>>, IEnumerator<KeyValuePair<Guid, MultiTagViewerRowItemWrapper>>
    {
        /// <summary>
        /// Grid row index; it is handed to every wrapper when the wrapper is created and again on
        /// RefreshIndex.
        /// </summary>
        private int m_nIndex;
        /// <summary>
        /// Stored as object and cast back by the Tag getter; it stays null for rows built from a
        /// property array.
        /// </summary>
        private object m_oTag;
        private bool m_bIsHandlerRegistered;       // Used to prevent multiple registrations.
        private bool m_bHasItemChangedByScript;    // Used to inform that a script have changed a processvalue.
        private PropertyChangedEventHandler m_propertyChanged;
        /// <summary>
        /// Enumeration position, where -1 means before the first entry; Current reads the entry at
        /// this position with ElementAt.
        /// </summary>
        private int m_iSelectedIndex;
        /// <summary>
        /// For each item ID, holds the property and the event subscribed on it, so deactivation can
        /// unsubscribe with the very same event object.
        /// </summary>
        private Dictionary<Guid, KeyValuePair<Kernel.Tag.ITagProperty, Kernel.Tag.IEvent>> m_events = new Dictionary<Guid, KeyValuePair<Kernel.Tag.ITagProperty, Kernel.Tag.IEvent>>();
        /// <summary>
        /// Wrappers keyed by item ID; an item whose property cannot be resolved gets no entry.
        /// </summary>
        private Dictionary<Guid, MultiTagViewerRowItemWrapper> m_mProps = new Dictionary<Guid, MultiTagViewerRowItemWrapper>();

        /// <summary>
        /// Index is assigned before addItemsToRow because each wrapper is created with the current
        /// Index value.
        /// </summary>
        public MultiTagViewerRow(IList<MultiTagViewerItem> items, Kernel.Tag.ITypeString oTag, int index, int[] indexes)
        {
            Index = index;
            Tag = oTag;
            addItemsToRow(items, oTag, indexes);
        }

        /// <summary>
        /// items[i] is paired with properties[i]; Tag is left null for this kind of row.
        /// </summary>
        public MultiTagViewerRow(IList<MultiTagViewerItem> items, Kernel.Tag.ITagProperty[] properties, int index)
        {
            Index = index;
            addItemsToRow(items,  properties);
        }

        /// <summary>
        /// Reading an unknown key returns null instead of throwing, and assigning null removes the
        /// key.
        /// </summary>
        public MultiTagViewerRowItemWrapper this[Guid key]
        {
            get
            {
                MultiTagViewerRowItemWrapper item;
                this.m_mProps.TryGetValue(key, out item);
                return item;
            }
            set
            {
                if (value == null)
                {
                    m_mProps.Remove(key);
                    return;
                }
                m_mProps[key] = value;
            }
        }

        /// <summary>
        /// The row's index in the grid
        /// </summary>
        public int Index
        {
            get
            {
                return m_nIndex;
            }
            private set
            {
                m_nIndex = value;
                
            }
        }

        /// <summary>
        /// The tag for this row, or null, if this is not a row associated with a tag
        /// </summary>
        public Kernel.Tag.ITypeString Tag
        {
            get
            {
                return m_oTag as Kernel.Tag.ITypeString;
            }
            private set
            {
                m_oTag = value;
            }
        }

        public bool IsHandlerRegistered
        {
            get { return m_bIsHandlerRegistered; }
            set { m_bIsHandlerRegistered = value; }
        }

        public bool HasItemChangedByScript
        {
            get { return m_bHasItemChangedByScript; }
            set { m_bHasItemChangedByScript = value; }
        }

        /// <summary>
        /// Add the item to the row. Messy function.
        /// </summary>
        private void addItemsToRow(IList<MultiTagViewerItem> items, Kernel.Tag.ITypeString oTag, int[] indexes)
        {
            foreach (MultiTagViewerItem item in items)
            {
                try
                {
                    // findItem throws ArgumentException with the message "sPath" or "oTag" on bad
                    // input, and the catch below maps those messages to log entries.
                    Kernel.Tag.ITagProperty oProp = findItem(item.Path, oTag, indexes);

                    // If not found, and there exist a parent, then get the prop from the parent.
                    // This is true, if we have a process value from a super tag.
                    if (oProp == null)
                    {
                        // Walks up the parent chain and stops at the first tag that resolves the
                        // path or when no parent is left. For example, a value found only on the
                        // grandparent is tried on the parent first, then on the grandparent.
                        Kernel.Tag.ITypeString oParent = oTag.GetParent();
                        while (oParent != null && oProp == null)
                        {
                            oProp = findItem(item.Path, oParent, indexes);
                            oParent = oParent.GetParent();

                        }
                    }

                    if (oProp != null)
                    {
                        MultiTagViewerRowItemWrapper wrapper = new MultiTagViewerRowItemWrapper(item, oProp, Index);
                        // The row's own indexer is used, so a duplicate ItemID replaces the
                        // earlier wrapper.
                        this[item.ItemID] = wrapper;
                    }
                    else
                    {
                        // Added logging if item was subscribed
                        if (item.IsSubscribed)
                        {
                            // An unresolved item is logged only when it is subscribed; otherwise
                            // it is skipped without a message.
                            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.MultiColumnViewer, ConfigSuite.Internationalization.StringTable.MultiTagViewer_ConfiguredItemNotFound);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only these two messages from findItem are logged; any other exception is
                    // caught without logging, and the loop continues with the next item.
                    if (ex.Message == "sPath")
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.MILD, ConfigSuite.Internationalization.StringTable.MTV_AddRowErrorPath);
                    else if (ex.Message == "oTag")
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.MILD, ConfigSuite.Internationalization.StringTable.MTV_AddRowErrorTag);
                }

            }

        }

        private void addItemsToRow(IList<MultiTagViewerItem> items, Kernel.Tag.ITagProperty[] properties)
        {
            // counter advances in finally, so a failed wrapper does not shift later items onto the
            // wrong property. If the array is shorter than items, the resulting index exceptions
            // are caught and not logged.
            int counter = 0;
            foreach (MultiTagViewerItem item in items)
            {
                try
                {
                    MultiTagViewerRowItemWrapper wrapper = new MultiTagViewerRowItemWrapper(item, properties[counter], Index);
                    this[item.ItemID] = wrapper;
                }
                catch (Exception ex)
                {
                    if (ex.Message == "sPath")
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.MILD, ConfigSuite.Internationalization.StringTable.MTV_AddRowErrorPath);
                    else if (ex.Message == "oTag")
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.MILD, ConfigSuite.Internationalization.StringTable.MTV_AddRowErrorTag);
                }
                finally
                {
                    counter++;
                }
            }
        }

        /// <summary>
        /// Resolves a dotted path recursively. A TagManager consumes the first segment by name, a
        /// vector picks an element and passes the whole path on, and a plain tag either drops the
        /// first segment or looks up the final name as a property.
        /// </summary>
        private Kernel.Tag.ITagProperty findItem(string sPath, object oTag, int[] indexes)
        {
            string sMain;
            string sRemainder = string.Empty;
            object oSubTag;
            object oPropOrSub;
            Kernel.Tag.ITag oTempTag;

            // Checked before anything else, so a lookup that returned null in the previous
            // recursion step ends here with "oTag".
            if (oTag == null)
                throw new ArgumentException("oTag");

            // Also reached for a single-segment path on a TagManager: "Speed" leaves an empty
            // remainder, so the next call throws "sPath".
            if (string.IsNullOrEmpty(sPath))
                throw new ArgumentException("sPath");

            //-----------------------------------------------------------------------------------
            // Extract the first tag. Find the index of the dot as separator.
            //-----------------------------------------------------------------------------------
            int iCharIndex = sPath.IndexOf('.');
            // For "Motor.Speed" this gives sMain "Motor" and remainder "Speed"; for "Speed" it
            // gives sMain "Speed" and an empty remainder.
            if (iCharIndex >= 0)
            {
                // The Item is divided into a main- and a sub-tag
                sMain = sPath.Substring(0, iCharIndex);
                sRemainder = sPath.Substring(iCharIndex + 1);
            }
            else
            {
                // The item is not divided into sub-tags or single property
                sMain = sPath;
                sRemainder = string.Empty;
            }


            //-----------------------------------------------------------------------------------
            // Get the sub tag object and continue with the remainder.
            //-----------------------------------------------------------------------------------
            if (oTag is Kernel.Tag.TagManager)
            {
                oSubTag = ((Kernel.Tag.TagManager)oTag).Get(sMain);
                return findItem(sRemainder, oSubTag, indexes);
            }

            // Without indexes the sample element is used; otherwise indexes must hold at least as
            // many entries as the vector has dimensions.
            if (oTag is Kernel.Tag.AbstractVector)
            {
                //------------------------------------------------------------------
                // Without indexes, set the target tag to the sample vector.
                // Otherwise handle one, two and three dimensions.
                //------------------------------------------------------------------
                if (indexes == null)
                    oPropOrSub = ((Kernel.Tag.AbstractVector)oTag).getSample();
                else if (oTag is Kernel.Tag.Vector1Dim)
                    oPropOrSub = ((Kernel.Tag.Vector1Dim)oTag)[indexes[0]];
                else if (oTag is Kernel.Tag.Vector2Dim)
                    oPropOrSub = ((Kernel.Tag.Vector2Dim)oTag)[indexes[0], indexes[1]];
                else if (oTag is Kernel.Tag.Vector3Dim)
                    oPropOrSub = ((Kernel.Tag.Vector3Dim)oTag)[indexes[0], indexes[1], indexes[2]];
                else
                    throw new ArgumentException("oTag");

                // The path is rebuilt unchanged for the element. A path "Speed" becomes "Speed.",
                // which the next call splits into "Speed" and an empty remainder, so the lookup
                // ends on the element.
                return findItem(sMain + "." + sRemainder, oPropOrSub, indexes);
            }

            oTempTag = oTag as Kernel.Tag.ITag;
            // On a plain tag with a remainder, the first segment is discarded and the rest is
            // resolved on the same tag with indexes cleared. For example, "B.C" on tag A continues
            // as "C" on A.
            if (!string.IsNullOrEmpty(sRemainder))
                return findItem(sRemainder, oTag, null);

            // Get the property by name, There is a problem with case sensitive names here!!!
            oPropOrSub = oTempTag.GetProperty(oTempTag.GetPropertyIndex(sMain.ToUpper()));
            if (oPropOrSub is Kernel.Tag.ITagProperty)
                return oPropOrSub as Kernel.Tag.ITagProperty;

            return null;
        }


        public void subscribe(Kernel.Engine.IEngine eng, bool activate)
        {
            // Deactivating through this overload also unsubscribes every wrapper.
            subscribe(eng, activate, true);
        }

        /// <summary>
        /// bPropsAlso only matters when deactivating.
        /// </summary>
        public void subscribe(Kernel.Engine.IEngine eng, bool activate, bool bPropsAlso)
        {
            if (activate)
            {
                foreach (var item in m_mProps)
                {
                    // Entries without a property or without an InternalPath get no event.
                    if (item.Value == null || item.Value.Prop == null)
                        continue;

                    if (string.IsNullOrEmpty(item.Value.MultiTagItem.InternalPath))
                        continue;

                    // The events are keyed by item ID, so activating again does not subscribe the
                    // same property twice. Deactivating unsubscribes the events and clears these
                    // entries, so a later activation creates new events for them.
                    if (!m_events.ContainsKey(item.Key))
                    {
                        // Each event carries the item's internal path as Info and the property
                        // index as Id, with the wrapper itself as its handler.
                        Kernel.Tag.IEvent sleep = eng.CreateEvent(Kernel.Engine.EngEventType.WaitSleepToAppModel, Kernel.Tag.TagEventType.PROPERTIESCHANGED);
                        sleep.Info = item.Value.MultiTagItem.InternalPath;
                        sleep.Id = item.Value.Prop.Index;
                        sleep.Handler = item.Value;

                        item.Value.Prop.Subscribe(sleep, true, false);
                        m_events.Add(item.Key, new KeyValuePair<Kernel.Tag.ITagProperty, Kernel.Tag.IEvent>(item.Value.Prop, sleep));
                    }

                    // Runs on every activation, even when an event already exists for this key.
                    item.Value.Subscribe(eng, activate);
                }
            }
            else
            {
                // Unsubscribes with the same event objects created on activation before clearing
                // them. With bPropsAlso false, the wrappers' own subscriptions stay active.
                foreach (var item in m_events)
                {
                    item.Value.Key.Subscribe(item.Value.Value, false, false);
                }
                m_events.Clear();
                if (bPropsAlso)
                {
                    foreach (var item in m_mProps)
                    {
                        item.Value.Subscribe(eng, false);
                    }
                }
            }
        }

        /// <summary>
        /// Update the index.
        /// </summary>
        public void RefreshIndex(int newIndex)
        {
            // Index is assigned inside the loop, so a row with no wrappers keeps its old Index.
            foreach (MultiTagViewerRowItemWrapper w in m_mProps.Values)
            {
                this.Index = newIndex;
                w.RefreshIndex(newIndex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: the current delegate is combined with the new handler and stored only
            // if the field is still unchanged; otherwise the loop retries with the newer value.
            add
            {
                PropertyChangedEventHandler handler1 = m_propertyChanged;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler1;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)System.Delegate.Combine(handler2, value);
                    handler1 = Interlocked.CompareExchange(ref m_propertyChanged, combined, handler2);
                } while (handler1 != (object)handler2);
            }
            remove
            {
                // The same retry pattern as add, but with Delegate.Remove.
                PropertyChangedEventHandler handler1 = m_propertyChanged;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler1;
                    PropertyChangedEventHandler removed = (PropertyChangedEventHandler)System.Delegate.Remove(handler2, value);
                    handler1 = Interlocked.CompareExchange(ref m_propertyChanged, removed, handler2);
                } while (handler1 != (object)handler2);
            }
        }
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void setChanged(string prop)
        {
            if (m_propertyChanged != null)
                m_propertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #region IEnumerable<KeyValuePair<Guid,MultiTagViewerRowItemWrapper>> Members
        public KeyValuePair<Guid, MultiTagViewerRowItemWrapper> Current
        {
            get
            {
                // At -1, before any MoveNext, the first entry is returned; on an empty row
                // ElementAt throws.
                if (m_iSelectedIndex == -1)
                    return m_mProps.ElementAt(0);
                return m_mProps.ElementAt(m_iSelectedIndex);
            }
        }

        /// <summary>
        /// Nothing to release, so the row stays usable after a foreach finishes with it.
        /// </summary>
        public void Dispose()
        {
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                // Same choice as the generic Current, with the conditions in reverse order.
                if (m_iSelectedIndex != -1)
                    return m_mProps.ElementAt(m_iSelectedIndex);
                return m_mProps.ElementAt(0);
            }
        }

        public bool MoveNext()
        {
            // With three entries, starting from -1, this returns true three times (positions 0, 1,
            // 2) and then false. On an empty row, -1 < -1 is false, so it returns false
            // immediately.
            if (m_iSelectedIndex < m_mProps.Count - 1)
            {
                m_iSelectedIndex++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            // Sets the position back to before the first entry, so the next MoveNext lands on
            // entry 0.
            m_iSelectedIndex = -1;
        }
        #endregion

        #region IEnumerable Members
        public IEnumerator<KeyValuePair<Guid, MultiTagViewerRowItemWrapper>> GetEnumerator()
        {
            // The row is its own enumerator, so two enumerations over one row share the same
            // position and disturb each other. Both overloads reset the position first.
            Reset();
            return this;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // This overload also resets, so each non-generic enumeration starts from the first entry.
            Reset();
            return this;
        }
        #endregion
    }
}
