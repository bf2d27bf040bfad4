/*
 * Shows an events document as a paged, virtualized list of event wrappers, with undo/redo history
 * kept over a list of tracked objects. The document constructor registers document callbacks,
 * takes the header wrapper from resources and seeds the tracked objects. FillView is reached from
 * the document's fill-view event, the time-format callback or direct calls; it rebuilds the cached
 * item list and sets a paging collection as DataContext, which Items reads back. Delete removes
 * the selected event unless an editor inside its row has focus, and any mouse press activates the
 * enclosing dock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using EventsEditor.Controls;
using EventsEditor.DockableWindows;
using EventsEditor.Objects;
using EventsEditor.Objects.Properties;
using WPFHelpers;
using ConfigSuite.Configuration;
using Editors;
using Kernel.Messages;
using Memento;
using Microsoft.Win32;
using WPFHelpers.DataVirtualization;

namespace EventsEditor
{
	/// <summary>
	/// Interaction logic for EventsView.xaml
	/// </summary>
	public partial class EventsView : ScrollViewer, IView, ISelectable, IDisposable
	{
		public event SelectDocPropertiesHandler SelectDocPropertiesEvent;
		private EventsDocument document;
		public string Enable
		{
			get { return document.Enable; }
			set { document.Enable = value; }
		}

		public IList<object> m_lsItems; // A cached list of events
		private IList<object> itemBuffer;
		//Memento
		private ArrayList triggerItems;
		EventsHeaderWrapper headerWrapper;
		Dictionary<int, EventsWrapper> wrapperByIndex = new Dictionary<int, EventsWrapper>();
		EventTagWrapper m_objEventTagHeader;
		public List<IndexEventsWrapper> m_listChangedEvents;
		private UndoRedoHistory<ArrayList> history;
		private EventHandler eventHandler;
		private MouseButtonEventHandler mouseDownHandler;
		private EditorReference editorReference;

		private EventsDocProperty docProperty;

		private bool enableFlag;

		public EventsView()
		{
			InitializeComponent();
			
		    // Removing these local overrides makes lookups of the highlight and control brush keys
		    // resolve further up the resource tree.
		    if (this.Resources.Contains(SystemColors.HighlightBrushKey))
				this.Resources.Remove(SystemColors.HighlightBrushKey);

			if (this.Resources.Contains(SystemColors.ControlBrushKey))
				this.Resources.Remove(SystemColors.ControlBrushKey);
		}

		public EventsView(EventsDocument doc) : this()
		{
			document = doc;
			// Both callbacks are registered before any items exist, so the first list appears only
			// when the document raises fill-view or FillView is called.
			document.RegisterOnPropertyChanging(HandleIgnoredPropertyChanging);

			document.RegisterFillViewEvent(OnFillView);

			InitializeComponent();

			headerWrapper = (EventsHeaderWrapper) FindResource("eventWrapper");
			headerWrapper.View = this;
			triggerItems = new ArrayList();
			// The history tracks the objects in triggerItems; each FillView replaces the cached
			// list in it.
			history = new UndoRedoHistory<ArrayList>(triggerItems);

			// The two controls are tracked from the start; the item list joins them later and is
			// swapped by each FillView.
			triggerItems.Add(EnableControl);
			triggerItems.Add(TriggersList);

			this.PreviewKeyDown += OnPreviewKeyDown;
			PreviewMouseDown += OnPreviewMouseDown;

			ConfigHelper.RegisterUpdateTimeFormatEvent(RefreshOnTimeFormat);
		}
		private void RefreshOnTimeFormat()
		{
			FillView(document);
		}

		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// ContainerFromItem gives null when nothing is selected or the row has no generated
			// container, so the key passes through untouched.
			var container = 
				TriggersList.ItemContainerGenerator.ContainerFromItem(TriggersList.SelectedItem) as ListBoxItem;
			if (container == null)
				return;

			if (e.Key != Key.Delete)
				return;

			List<UIElement> lBoxList = WPFHelper.FindAllVisualChildFromTypes<UIElement>(container, new List<Type> {typeof (CheckBox)})
				.Where(x => x != null).ToList();
			List<UIElement> lPickerObjList = WPFHelper.FindAllVisualChildFromTypes<UIElement>(container, new List<Type> { typeof(Microsoft.Windows.Controls.DateTimePicker) })
				.Where(x => x != null).ToList();
			// Delete typed into a focused check box or date picker, including its inner text box
			// via IsKeyboardFocusWithin, stays with that control instead of removing the event.
			bool flagFocused = false;

			if (lBoxList != null)
			{
				for (int i = 0; i < lBoxList.Count; i++) 
					flagFocused |= lBoxList[i].IsFocused;

				if (lPickerObjList != null)
				{
					for (int i = 0; i < lPickerObjList.Count; i++)
					{
						flagFocused |= lPickerObjList[i].IsFocused;
						flagFocused |= lPickerObjList[i].IsKeyboardFocusWithin;
					}
				}
			}

			if (!flagFocused)
				RemoveEvent();
		}

		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			EventsDock result;

			// The view may sit directly in the dock or inside a Grid within it; any other parent
			// leaves result null and the press only activates nothing.
			if (this.Parent is Grid)
				result = ((Grid)this.Parent).Parent as EventsDock;
			else
				result = this.Parent as EventsDock;
			
			if (result != null)
			{
				result.Activate();
				result.Manager.SelectDocument(result);
				if (SelectDocPropertiesEvent != null)
					SelectDocPropertiesEvent();
			}
		}

		private void OnFillView(EventsDocument doc)
		{
			FillView(doc);
		}

		public void FillView(EventsDocument doc)
		{
			EventsHeaderWrapper eventsHeaderWr = FindResource("eventWrapper") as EventsHeaderWrapper;
			// The header's Enable is copied before the items are rebuilt.
			eventsHeaderWr.Enable = ((EventsDocument)Document).eventsList.EventsHeader.Enable;
			IList<IEvent> eventsList = ((EventsDocument)Document).eventsList._eventsSerialization;

			// Removing the old list first keeps only the current list among the tracked objects;
			// the new one is added after the collection is built.
			triggerItems.Remove(m_lsItems);
			m_lsItems = new List<object>();
			itemBuffer = new List<object>();
			
			for (int i = 0; i < eventsList.Count; i++)
			{
				IEvent curEvent = eventsList[i];
				Insert(curEvent);	
			}

			// Each cached position gets an IndexEventsWrapper with its index, and a wrapper stored
			// for that index replaces the cached entry.
			m_listChangedEvents = new List<IndexEventsWrapper>(m_lsItems.Count);
			for (int i = 0; i < m_lsItems.Count; i++)
			{
				m_listChangedEvents.Add(new IndexEventsWrapper(i));
				if (wrapperByIndex.Count != 0 && wrapperByIndex.ContainsKey(i))
					m_lsItems[i] = wrapperByIndex[i];
			}

			// With 120 events and pages of 50, positions 0–49 form the first page, 50–99 the
			// second and 100–119 the third, each loaded through GetWrappersRange.
			const int fetchPageSize = 50;
			// How long to keep an item in memory when it is not required
			const int fetchTimeout = 5000; // milliseconds

			var m_eventsWrapperItemProvider = new EventsWrapperItemProvider(m_lsItems.Count, GetWrappersRange, DetachWrappers,
				AddChangedEvent, InsertChangedEvent, RemoveChangedEvent);

			DataContext = new VirtualizingCollection<EventsWrapper>(m_eventsWrapperItemProvider, fetchPageSize, fetchTimeout);
			triggerItems.Add(m_lsItems);

			// Header property changes are routed to this view's changing and changed handlers.
			eventsHeaderWr.RegisterOnPropertyChanging(OnPropertyChanging);
			eventsHeaderWr.RegisterOnPropertyChanged(OnWrapperPropertyChanged);
		}
	}
	#region VM
	public partial class EventsView
	{
		/// <summary>
		/// The cast yields null before the first FillView and throws if DataContext holds another
		/// type.
		/// </summary>
		public WPFHelpers.DataVirtualization.VirtualizingCollection<EventsWrapper> Items
		{
			get { return (WPFHelpers.DataVirtualization.VirtualizingCollection<EventsWrapper>)this.DataContext; }
		}
	}
	#endregion
}
