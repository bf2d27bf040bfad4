/*
 * Handles edits to the trigger list: inserting and removing entries, selecting and focusing a row,
 * marking the document dirty, and running undo and redo through the shared history. Insert and
 * remove record mementos in that history, and a removal of several rows is grouped into one
 * compound step. Property-change handlers set the document's dirty flag, except for "ActionType"
 * changes and service wrappers that have cantDirty set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EventsEditor.Mementos;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;
using Memento;
using EventsEditor.Controls;
using Editors;


namespace EventsEditor
{
	public partial class EventsView : ScrollViewer, IView, ISelectable
	{
		void OnPropertyChanging(object _event, PropertyChangingEventArgs _args)
		{
			// string.Compare returns 0 only on equality, so any property other than "Enable"
			// returns here without recording anything.
			if (string.Compare(_args.PropertyName, "Enable") != 0)
				return;
			
			// This is a PropertyChanging handler, so it runs while the old value is still in
			// place.
			PushEventEnableMemento((EventsHeaderWrapper)FindResource("eventWrapper"));
		}

		void OnWrapperPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A service wrapper with cantDirty set leaves the document's dirty flag untouched.
			if ((sender is EventsWrapper) && (((EventsWrapper)sender).ActionWrapper is EventServiceWrapper))
			{
				if (((EventServiceWrapper)((EventsWrapper)sender).ActionWrapper).cantDirty) {
					return;
				}
			}

			if (e.PropertyName == "ActionType")
				return;

			document.IsDirty = true;
		}

		#region call back

		void InsertEvent()
		{
			EventsWrapper item = null;

			item = Insert(null);

			// Lets the new item report its clones back to this view through OnWrapperCloned.
			item.RegisterOnCloneEvent(new CloneEventDelegate(OnWrapperCloned));

			SetSelectedItem(item);

			// The memento stores the position of this list within triggerItems.
			history.Do(new SelectionMemento(triggerItems.IndexOf(TriggersList)));

			document.IsDirty = true;
		}

		public void SetSelectedItem(EventsWrapper item)
		{			
			int inFocusIndex = item.Index;

			// A negative Index means no position is stored yet. It is looked up in the
			// cloned-changes list or in m_lsItems, then written back so later calls skip the
			// search.
			if (inFocusIndex < 0) {
				if (item.IsCloned)
					inFocusIndex = m_listChangedEvents.IndexOf(new IndexEventsWrapper(item));
				else
					inFocusIndex = m_lsItems.IndexOf((EventsWrapper)item.ActionWrapper);

				item.Index = inFocusIndex;
			}
			
			DataWrapper<EventsWrapper> target_wrapper = new DataWrapper<EventsWrapper>(inFocusIndex);

			TriggersList.SelectedIndex = inFocusIndex;

			// Any failure while scrolling, finding the row container or focusing is swallowed, so
			// SelectedIndex stays set even when the row has no container.
			try {
				TriggersList.ScrollIntoView(target_wrapper);
				// Layout is updated before the container lookup so the scrolled-to row has been
				// generated.
				TriggersList.UpdateLayout();
				ListBoxItem itemNode = (ListBoxItem)WPFHelpers.MockHelper.Mock.ContainerFromIndex(TriggersList.ItemContainerGenerator, inFocusIndex, true);
				itemNode.IsSelected = true;
				PhiTextBox textBox = WPFHelper.FindVisualChild<PhiTextBox>(WPFHelper.FindVisualChild<ContentPresenter>(itemNode));
				textBox.Focus();
				textBox.SelectAll();
			} catch (Exception) {
			}
		}

		void RemoveEvent()
		{
			if (TriggersList.SelectedItems.Count <= 0)
			{
				WPFHelpers.MockHelper.Mock.notification.Show(GetWindow(this), ConfigSuite.Internationalization.StringTable.Events_SelectOne, ConfigSuite.Internationalization.StringTable.Notification, MessageBoxButton.OK);
				return;
			}

			VirtualizingCollection<EventsWrapper> dataRouter = TriggersList.ItemsSource as VirtualizingCollection<EventsWrapper>;

			string confirmMessage = "";

			if (TriggersList.SelectedItems.Count == 1)
			{
				confirmMessage = ConfigSuite.Internationalization.StringTable.RemoveTrigger_Confirm_Text;
			}
			else
			{
				confirmMessage = ConfigSuite.Internationalization.StringTable.RemoveTriggers_Confirm_Text;
			}

			if (WPFHelpers.MockHelper.Mock.notification.Show(GetWindow(this), confirmMessage, ConfigSuite.Internationalization.StringTable.RemoveTrigger_Confirm_Caption, MessageBoxButton.YesNo) == MessageBoxResult.No)
			{
				return;
			}

			int selectedIndex = -1;
			DataWrapper<EventsWrapper> item = null;

			IList collection = TriggersList.SelectedItems;

			if (dataRouter == null)
				return;

			// Grouping the removals lets a single Undo restore every removed row.
			history.BeginCompoundDo();

			List<DataWrapper<EventsWrapper>> ordered = new List<DataWrapper<EventsWrapper>>();
			foreach (object selected in collection)
				ordered.Add(selected as DataWrapper<EventsWrapper>);
			// Null entries sort with key -1, ahead of index 0. For example, indices 5, null and 2
			// become null, 2, 5.
			ordered.Sort((a, b) => (a == null ? -1 : a.Index).CompareTo(b == null ? -1 : b.Index));

			selectedIndex = ordered.Count - 1;

			// Walks the selection from the highest index to the lowest, so removing one entry does
			// not shift the positions of the entries still to be visited.
			while (selectedIndex >= 0) {
				item = ordered[selectedIndex];
				
				if (item != null) {
					if (dataRouter.Contains(item))
					{
						// The same index is removed from both the virtualized source and
						// m_lsItems, which keeps the two lists aligned.
						dataRouter.RemoveAt(item.Index);
						m_lsItems.RemoveAt(item.Index);
						history.Do(new RemovalMemento(triggerItems.IndexOf(TriggersList), item.Index, item.Data));
					}
					else
					{
						// A selected entry that is no longer in the source is dropped from the
						// front of the selection.
						collection.RemoveAt(0);
					}
				}

				--selectedIndex;
			}

			history.EndCompoundDo();

			document.IsDirty = true;
		}

		#endregion

		public Editors.IDocument Document { get {return document;} set {document = value as EventsDocument;} }

		public void UpdateData() { Keyboard.Focus(this); }

		void HandleIgnoredPropertyChanging(object sender, PropertyChangingEventArgs e) { }

		#region UndoRedo

		public int UndoCount { get { return history.UndoCount; } }
		public int RedoCount { get { return history.RedoCount; } }

		public void Undo()
		{
			if (history.CanUndo)
			{
				history.Undo();
				document.IsDirty = true;
				history.ClearIsDirty(document);
			}
		}

		public void Redo()
		{
			if (history.CanRedo)
			{
				history.Redo();
				document.IsDirty = true;
			}
		}

		public event MouseButtonEventHandler Selected
		{
			// Subscribers to Selected are stored in mouseDownHandler.
			add { mouseDownHandler += value; }
			remove { mouseDownHandler -= value; }
		}

		public void PushEventMemento(EventsMemento memento)
		{
			// Mementos are ignored while an undo or redo is running, so replaying a step does not
			// record a new one.
			if (history.InUndoRedo)
				return;

			history.Do(memento);			
		}

		#endregion

	}
}
