/*
 * Handles the editing work of the events view outside its layout: undo snapshots for monthly
 * weekday flags, finding and selecting the row that matches an editor reference, passing selection
 * to the document property handler, renaming services in loaded rows, and paging rows in and out
 * of a virtualized list. GetWrappersRange builds a page of EventsWrapper rows from
 * m_listChangedEvents. It prefers a stored edited wrapper over the raw item in m_lsItems.
 * DetachWrappers unhooks a page that is leaving and puts cloned wrappers back into
 * m_listChangedEvents, so edits survive until the page is built again.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Kernel.Messages;
using Editors;
using EventsEditor.Controls;
using EventsEditor.Objects.Properties;
using Memento;
using System.Linq;
using System.Collections;
using WPFHelpers.DataVirtualization;

namespace EventsEditor
{
    /// <summary>
    /// Interaction logic for EventsView.xaml
    /// </summary>
    public partial class EventsView : ScrollViewer, IView, ISelectable, IDisposable
    {

        #region PushEventMemento

        /// <summary>
        /// Records the trigger list's position in triggerItems, the row index and all seven weekday
        /// flags, then pushes the snapshot for undo. The wrapper must hold a calendar event whose
        /// type is monthly and whose monthly type is the "on" variant, or one of the casts throws.
        /// </summary>
        public void PushCalendarMlDaysOfWeekOnMemento(EventsWrapper oEventWrapper)
        {
            MementoHost.MonthlyDaysMemento oMemento;
            int i;

            i = oEventWrapper.Index;
            oMemento = new MementoHost.MonthlyDaysMemento(triggerItems.IndexOf(TriggersList), i, ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)(oEventWrapper.Wrapper)).TypeWrapper).MthlyTypeWrapper).cbSunday,
                ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)(oEventWrapper.Wrapper)).TypeWrapper).MthlyTypeWrapper).cbMonday,
                ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)(oEventWrapper.Wrapper)).TypeWrapper).MthlyTypeWrapper).cbTuesday,
                ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)(oEventWrapper.Wrapper)).TypeWrapper).MthlyTypeWrapper).cbWednesday,
                ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)(oEventWrapper.Wrapper)).TypeWrapper).MthlyTypeWrapper).cbThursday,
                ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)(oEventWrapper.Wrapper)).TypeWrapper).MthlyTypeWrapper).cbFriday,
                ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)(oEventWrapper.Wrapper)).TypeWrapper).MthlyTypeWrapper).cbSaturday);
            PushEventMemento(oMemento);
        }

        #endregion

        /// <summary>
        /// Plain access to editorReference with no side effects. Setting it does not highlight
        /// anything by itself.
        /// </summary>
        public EditorReference LateHighlight
        {
            get { return editorReference; }
            set { editorReference = value; }
        }

        /// <summary>
        /// Selects the first loaded row whose event matches the reference, then stops. An event
        /// matches if its own Id equals m_oEventId, or if its logical expression, condition trigger
        /// expression or tag trigger expression has an Id equal to LogicalUnitId. Rows whose Data
        /// is null, such as pages not yet loaded, are skipped. Any exception, including a failed
        /// cast of the reference or of Selected, is swallowed, and the selection stays as it was.
        /// </summary>
        public void Highlight(EditorReference reference)
        {
            Guid EventId = new Guid();

            if (!(reference != null)) return;
            else
            {
                if (!(Items != null))
                {
                    return;
                }

                try
                {
                    IEnumerator<DataWrapper<EventsWrapper>> enm = Items.GetEnumerator();
                    DataWrapper<EventsWrapper> item = null;

                    while (enm.MoveNext())
                    {
                        item = enm.Current;
                        if (item.Data != null)
                        {
                            if (item.Data.ItemAllocator != null)
                            {
                                EventId = ((AbstractEvent)item.Data.ItemAllocator.Selected).Id;
                                if (EventId.Equals(((EventsEditorReference)reference).m_oEventId))
                                {
                                    TriggersList.ScrollIntoView(item);
                                    TriggersList.SelectedItem = item;
                                    break;
                                }
                                else if (((AbstractEvent)item.Data.ItemAllocator.Selected).LogicalExpression != null)
                                {
                                    if (((AbstractEvent)item.Data.ItemAllocator.Selected).LogicalExpression.Id.Equals(((EventsEditorReference)reference).LogicalUnitId))
                                    {
                                        TriggersList.ScrollIntoView(item);
                                        TriggersList.SelectedItem = item;
                                        break;
                                    }
                                }

                                // Condition and tag triggers are tested one after the other. An
                                // event that is a condition trigger never has its tag expression
                                // examined.
                                if (item.Data.ItemAllocator.Selected is IEventConditionTrigger)
                                {
                                    if (((IEventConditionTrigger)item.Data.ItemAllocator.Selected).ConditionTriggerExpression.Id.Equals(((EventsEditorReference)reference).LogicalUnitId))
                                    {
                                        TriggersList.ScrollIntoView(item);
                                        TriggersList.SelectedItem = item;
                                        break;
                                    }
                                }
                                else if (item.Data.ItemAllocator.Selected is IEventTagTrigger)
                                {
                                    if (((IEventTagTrigger)item.Data.ItemAllocator.Selected).TagTriggerExpression.Id.Equals(((EventsEditorReference)reference).LogicalUnitId))
                                    {
                                        TriggersList.ScrollIntoView(item);
                                        TriggersList.SelectedItem = item;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    //ignored
                }
                return;
            }
        }

        public void SelectEvent(object Event)
        {
        }

        #region OnTriggerSelectionChanged

        /// <summary>
        /// Clearing the selection produces a null SelectedItem, so nothing happens then. For a real
        /// selection, the document property handler is told first. Then the row's wrapper is stored
        /// in wrapperByIndex under its own Index, replacing any earlier entry for that index.
        /// </summary>
        private void OnTriggerSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).SelectedItem != null)
            {
                OnSelected();
                wrapperByIndex[(((ListBox)sender).SelectedItem as DataWrapper<EventsWrapper>).Data.Index] = (((ListBox)sender).SelectedItem as DataWrapper<EventsWrapper>).Data;
            }
        }

        #endregion

        #region getPropertyForDoc

        /// <summary>
        /// Created on first use and reused after that. Document must be an EventsDocument.
        /// </summary>
        public IPropertyContainer getPropertyForDoc()
        {
            if (docProperty == null)
                docProperty = new EventsDocProperty((EventsDocument)Document);
            return docProperty;
        }


        #endregion

        #region OnSelected

        /// <summary>
        /// Sends the shared document property container as the sender. If no handler is set,
        /// nothing happens.
        /// </summary>
        public void OnSelected()
        {
            if (mouseDownHandler == null)
            {
                return;
            }
            mouseDownHandler(getPropertyForDoc(), null);
        }

        #endregion

        #region OnSelected (with param)

        /// <summary>
        /// Setting SelectedIndex to -1 raises SelectionChanged with a null item, which
        /// OnTriggerSelectionChanged ignores, so this does not call OnSelected again.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            if (e.ViewChanged == false)
            {
                TriggersList.SelectedIndex = -1;
            }
        }
        #endregion

        #region UpdateServices

        /// <summary>
        /// Only rows that are loaded and whose action wrapper is an EventServiceWrapper get the
        /// rename. Items is used without a null check.
        /// </summary>
        public void UpdateServices(string newName, string oldName)
        {
            IEnumerator<DataWrapper<EventsWrapper>> enm = Items.GetEnumerator();

            while (enm.MoveNext())
            {
                DataWrapper<EventsWrapper> item = enm.Current;
                if (item.Data != null && item.Data.ActionWrapper is EventServiceWrapper)
                {
                    ((EventServiceWrapper)item.Data.ActionWrapper).UpdateServices(newName, oldName);
                }
            }
        }

        #endregion

        #region GetWrappersRange

        /// <summary>
        /// Reads positions p_iIndex through p_iIndex + p_iCount - 1. For example, index 10 and
        /// count 3 read positions 10, 11 and 12. A position is dropped when it is past the end of
        /// m_listChangedEvents, or when its entry has no stored wrapper and an Index outside
        /// m_lsItems. The returned list can therefore be shorter than p_iCount.
        /// </summary>
        IList<EventsWrapper> GetWrappersRange(int p_iIndex, int p_iCount)
        {
            List<EventsWrapper> lsNewItems = new List<EventsWrapper>();
            EventsWrapper oEvent;
            object oItem;
            int indx;
            int max;

            max = p_iCount;

            for (int i = 0; i < max; i++)
            {
                oItem = null;
                indx = (p_iIndex + i);

                if (m_listChangedEvents.Count > indx)
                {
                    IndexEventsWrapper wrapper = m_listChangedEvents[indx];
                    if (wrapper != null)
                    {
                        if (wrapper.Wrapper != null)
                        {
                            oItem = wrapper.Wrapper;
                        }
                        else if (wrapper.Index >= 0 && wrapper.Index < m_lsItems.Count)
                        {
                            oItem = m_lsItems[wrapper.Index];
                        }
                    }
                }

                if (oItem != null)
                {
                    // A stored wrapper is reused as it is. It already went through the clone hook
                    // when it was first created.
                    if (oItem is EventsWrapper)
                    {
                        oEvent = (EventsWrapper)oItem;
                    }
                    else
                    {
                        // Only newly built wrappers get the clone callback. OnWrapperCloned uses
                        // it to move the wrapper into m_listChangedEvents once it is edited.
                        oEvent = new EventsWrapper(oItem, this);
                        oEvent.RegisterOnCloneEvent(OnWrapperCloned);
                    }

                    // Every returned wrapper gets the property-changed hook. DetachWrappers
                    // removes it when the page leaves.
                    oEvent.RegisterOnPropertyChanged(OnWrapperPropertyChanged);

                    lsNewItems.Add(oEvent);
                }
            }
            return lsNewItems;
        }

        #endregion

        #region DetachWrappers

        /// <summary>
        /// Reverses GetWrappersRange for a page that starts at p_iOldIdx. Item i is taken to belong
        /// at position p_iOldIdx + i. Cloned wrappers are written back at that position so the next
        /// page build returns the edited wrapper. Positions past the end of m_listChangedEvents are
        /// skipped.
        /// </summary>
        void DetachWrappers(int p_iOldIdx, IList<EventsWrapper> p_lsOldWrappers)
        {
            for (int i = 0; i < p_lsOldWrappers.Count; i++)
            {
                if (p_lsOldWrappers[i] != null)
                {
                    p_lsOldWrappers[i].UnregisterOnPropertyChanged(OnWrapperPropertyChanged);
                    if (p_lsOldWrappers[i].IsCloned)
                    {
                        if (p_iOldIdx + i < m_listChangedEvents.Count)
                        {
                            m_listChangedEvents[p_iOldIdx + i].Wrapper = p_lsOldWrappers[i];
                        }
                    }
                }
            }
        }

        #endregion

        #region OnWrapperCloned

        /// <summary>
        /// Null arguments throw ArgumentException. The callback unregisters itself first, so it
        /// runs at most once per wrapper even when no slot is found.
        /// </summary>
        void OnWrapperCloned(EventsWrapper oldWrapper, object clone)
        {
            int idx;
            int cloneIndex;

            if (oldWrapper == null || clone == null)
            {
                throw new ArgumentException();
            }
            else
            {
                oldWrapper.UnregisterOnCloneEvent(OnWrapperCloned);

                // The clone is looked up in m_lsItems. If it is not there, the method returns
                // without storing anything.
                idx = m_lsItems.IndexOf(clone);
                if (idx < 0)
                {
                    return;
                }

                // Finds the change entry whose Index points at the clone's position in m_lsItems.
                cloneIndex = m_listChangedEvents.FindIndex(delegate (IndexEventsWrapper Wr)
                {
                    return Wr.Index == idx;
                });

                if (cloneIndex >= 0)
                {
                    if (m_listChangedEvents[cloneIndex] == null)
                    {
                        return;
                    }
                    else
                    {
                        // The wrapper takes the entry's position in m_listChangedEvents as its
                        // Index, and the entry now holds the wrapper.
                        oldWrapper.Index = cloneIndex;

                        m_listChangedEvents[cloneIndex].Wrapper = oldWrapper;
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        #endregion

        #region AddChangedEvent

        /// <summary>
        /// Appends an entry built from the wrapper alone. The index it carries is set by
        /// IndexEventsWrapper.
        /// </summary>
        void AddChangedEvent(EventsWrapper p_oNew)
        {
            m_listChangedEvents.Add(new IndexEventsWrapper(p_oNew));
        }

        #endregion

        #region InsertChangedEvent

        /// <summary>
        /// Inserts at p_iIndex and records p_iIndex in the new entry. Entries after it move up one
        /// position, but their stored Index values are not changed here.
        /// </summary>
        void InsertChangedEvent(int p_iIndex, EventsWrapper p_oNew)
        {
            m_listChangedEvents.Insert(p_iIndex, new IndexEventsWrapper(p_iIndex, p_oNew));
        }

        #endregion

        #region RemoveChangedEvent

        /// <summary>
        /// Removes only by position. Entries after it move down one position.
        /// </summary>
        void RemoveChangedEvent(int p_iIndex, EventsWrapper p_uItem)
        {
            m_listChangedEvents.RemoveAt(p_iIndex);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Finalization is suppressed before the Dispose(true) overload runs.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion
    }
}
