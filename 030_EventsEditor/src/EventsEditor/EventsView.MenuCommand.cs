using System.Windows;
using Editors;
using Microsoft.Win32;
using Memento;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using WPFHelpers.DataVirtualization;
using EventsEditor.Controls;

namespace EventsEditor 
{
	/// <summary>
	/// Interaction logic for EventsView.xaml
	/// </summary>
	public partial class EventsView : ScrollViewer, IView, ISelectable, System.IDisposable
	{
		/// <summary>
		/// Adds an event to the open list and returns its wrapper; null creates a blank event that
		/// is also added to the document's serialization list.
		/// </summary>
		public EventsWrapper Insert(object newEvent)
		{
			
            EventsWrapper eventWrapper;
			if (newEvent == null)
			{
				eventWrapper = new EventsWrapper(this);
				m_objEventTagHeader = eventWrapper.Wrapper as EventTagWrapper;
				((EventsDocument)Document).eventsList._eventsSerialization.Add(m_objEventTagHeader.Event);
			}
			else
			{
				eventWrapper = new EventsWrapper(newEvent, this, true);
			}
			
			m_lsItems.Add(eventWrapper);
			itemBuffer.Add(eventWrapper);
			
			//In order to keep track on the order of the original event list, instead of using the orgIndex we now get this
			eventWrapper.Index = m_lsItems.IndexOf(eventWrapper);
			eventWrapper.RegisterOnCloneEvent(new CloneEventDelegate(OnWrapperCloned));
			
			var vc = (VirtualizingCollection<EventsWrapper>) TriggersList.ItemsSource;
			// ItemsSource may not be set yet; then only the internal lists are updated.
			if (vc != null)
			{
				vc.ItemsProvider.InsertElement(eventWrapper.Index, eventWrapper);
			}
			eventWrapper.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnWrapperPropertyChanged));
            return eventWrapper;
		}

		public FrameworkElement Container
		{
			get { return this; }
		}

		/// <summary>
		/// Event Called and Raised when we mannually trigger an event saying that
		/// a file got saved. The editor will catch this and make sure to clear any needed
		/// progress from the memory. And because this file will not need to save until
		/// another change is made.
		/// </summary>
		public event System.EventHandler Saved
		{
			add
			{
				// Lock-free subscribe: combine into a new delegate and publish it only if the
				// field still holds the snapshot; otherwise retry with the value another thread
				// stored.
				System.EventHandler current = eventHandler;
				System.EventHandler previous;
				do
				{
					previous = current;
					System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref eventHandler, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				// Same lock-free loop for removal; if no subscriber matches, Delegate.Remove
				// returns the list unchanged and the exchange still completes.
				System.EventHandler current = eventHandler;
				System.EventHandler previous;
				do
				{
					previous = current;
					System.EventHandler reduced = (System.EventHandler)System.Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref eventHandler, reduced, previous);
				}
				while (current != previous);
			}
		}

		public void MenuCommand(string cmd)
		{
			if(cmd == "InsertEvent")
			{
				InsertEvent();
			}
			else if (cmd == "RemoveEvent")
			{
				RemoveEvent();
			}
			else if (cmd == "Save") 
			{
				// Pushes pending edits into the data before it is written.
				UpdateData();
				
				document.Save(Items, headerWrapper.HeaderProperties, itemBuffer, m_listChangedEvents);
				
				// Undo history is kept and Saved is not raised when the save was
				// cancelled.
				if (((EventsDocument)Document).SaveCancel == false) 
				{
					history.Clear();
				}
				if (((EventsDocument)Document).SaveCancel == false && eventHandler != null)
				{
					eventHandler(this, null);
				}
			}
			else if (cmd == "SaveAll") 
			{
				UpdateData();
				
				document.Save(Items, headerWrapper.HeaderProperties, itemBuffer, m_listChangedEvents);
				
				if (((EventsDocument)Document).SaveCancel == false) 
				{
					history.Clear();
				}
				if (((EventsDocument)Document).SaveCancel == false && eventHandler != null)
				{
					eventHandler(this, null);
				}
			}
			else if (cmd == "SaveAs")
			{
				UpdateData();
				
				// SaveAs passes m_lsItems where Save passes itemBuffer.
				document.SaveAs(Items, headerWrapper.HeaderProperties, m_lsItems, m_listChangedEvents);
				
				if (((EventsDocument)Document).SaveCancel == false) 
				{	
					history.Clear();
				}
				if (((EventsDocument)Document).SaveCancel == false && eventHandler != null)
				{
					eventHandler(this, null);
				}
			}
			else if (cmd == "ExportTrigger") 
			{
				ExportTrigger();
			}
			else if (cmd == "ImportTrigger")
			{
				ImportTrigger();
			}
		}
	}
}
