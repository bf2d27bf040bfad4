/*
 * Builds the view's controls (a bool control stacked above a trigger list, inside a scroll viewer)
 * and tears the view down once on dispose. Teardown unhooks the time-format, key and mouse
 * handlers. It empties and drops the undo history, the trigger items, both item lists and the
 * changed-event list. It also disposes the document and the header wrapper.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Resources;
using Editors;
using EventsEditor.Controls;
using Memento;

namespace EventsEditor
{
	public partial class EventsView : ScrollViewer, IView, ISelectable, IDisposable
	{
		#region Layout
		/// <summary>
		/// Each call creates new controls and replaces Content, and the selection handler is
		/// attached to the new list.
		/// </summary>
		public void InitializeComponent()
		{
			Resources = new Templates();

			EnableControl = new Editors.Controls.BoolControl();

			TriggersList = new ListBox();
			TriggersList.SelectionChanged += new SelectionChangedEventHandler(OnTriggerSelectionChanged);

			StackPanel oPanel = new StackPanel();
			oPanel.Children.Add(EnableControl);
			oPanel.Children.Add(TriggersList);

			Content = oPanel;
		}
		#endregion Layout

		#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
			// This flag is set at the end of every call, so any later call returns here. A call
			// with disposing false only sets the flag.
			if (enableFlag)
			{
				return;
			}

			if (disposing)
			{
				#region Unregister handlers
				ConfigSuite.Configuration.ConfigHelper.UnregisterUpdateTimeFormatEvent(new ConfigSuite.Configuration.ConfigHelper.UpdateTimeFormatHandler(RefreshOnTimeFormat));

				// A new delegate over the same method is equal to the one added earlier, so this
				// removes the original subscription.
				PreviewKeyDown -= new KeyEventHandler(OnPreviewKeyDown);

				PreviewMouseDown -= new MouseButtonEventHandler(OnPreviewMouseDown);
				#endregion

				#region Undo Redo history
				if (history != null)
				{
					history.Clear();
				}
				history = null;
				#endregion

				#region Trigger items
				if (triggerItems != null)
				{
					triggerItems.Clear();
				}
				triggerItems = null;
				#endregion

				#region Document
				if (document != null)
				{
					// The handlers are detached before Dispose so the document no longer holds
					// references back to this view.
					document.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(HandleIgnoredPropertyChanging));
					document.UnregisterFillViewEvent(new EventsDocument.FillView(OnFillView));
					document.Dispose();
				}
				document = null;
				#endregion

				#region EventsList
				if (m_lsItems != null)
				{
					// Entries are nulled one by one before Clear, and then the list reference
					// itself is dropped.
					for (int i = 0; i < m_lsItems.Count; i++)
					{
						m_lsItems[i] = null;
					}
					m_lsItems.Clear();
				}
				m_lsItems = null;

				if (itemBuffer != null)
				{
					for (int i = 0; i < itemBuffer.Count; i++)
					{
						itemBuffer[i] = null;
					}
					itemBuffer.Clear();
				}
				itemBuffer = null;
				#endregion EventsList

				#region Changed events
				if (m_listChangedEvents != null)
				{
					m_listChangedEvents.Clear();
				}
				m_listChangedEvents = null;
				#endregion

				#region Header
				if (headerWrapper != null)
				{
					headerWrapper.Dispose();
				}
				headerWrapper = null;
				#endregion
			}

			enableFlag = true;
		}
		#endregion IDisposable Members
	}
}
