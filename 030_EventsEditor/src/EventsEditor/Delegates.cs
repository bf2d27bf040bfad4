using System.Collections.Generic;

namespace EventsEditor.Controls
{
    /// <summary>A row's wrapper was cloned: clone is the copy that stands in the view's list.</summary>
    public delegate void CloneEventDelegate(EventsWrapper oldWrapper, object clone);

    /// <summary>Builds the wrappers of count rows from index (EventsWrapperItemProvider.FetchRange).</summary>
    public delegate IList<EventsWrapper> FetchRangeDelegate(int index, int count);

    /// <summary>A page of wrappers starting at index leaves the view.</summary>
    public delegate void UnloadPageDelegate(int index, IList<EventsWrapper> page);

    /// <summary>A wrapper was added at the end of the list.</summary>
    public delegate void AddChangedEventDelegate(EventsWrapper item);

    /// <summary>A wrapper was inserted at index.</summary>
    public delegate void InsertChangedEventDelegate(int index, EventsWrapper item);

    /// <summary>The wrapper at index was removed.</summary>
    public delegate void RemoveChangedEventDelegate(int index, EventsWrapper item);
}

namespace EventsEditor.DockableWindows
{
    /// <summary>An events view got the focus (EventsDock.GotFocusEvent).</summary>
    public delegate void GotFocusHandler(EventsView view);
}

namespace EventsEditor
{
    public partial class EventsView
    {
        /// <summary>The view asks for its document's properties (EventsDock shows them).</summary>
        public delegate void SelectDocPropertiesHandler();
    }
}
