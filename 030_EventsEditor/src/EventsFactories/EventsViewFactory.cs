/*
 * Creates the view as an EventsDock that builds itself from the document. An "as" cast passes null
 * for any other document type.
 */
using System;
using Editors;
using EventsEditor;

namespace EventsFactories
{
	internal class EventsViewFactory : IViewFactory
	{
		public IView Create(ref IDocument c)
		{
			EventsEditor.DockableWindows.EventsDock oDock = new EventsEditor.DockableWindows.EventsDock();
			oDock.CreateView(c as EventsDocument);
			return oDock;
		}
		
		public Type ViewType
		{
			get { return typeof(EventsEditor.DockableWindows.EventsDock); }
		}
	}
}
