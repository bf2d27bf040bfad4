using System.Windows;
using System.Windows.Controls;
using EventsEditor.Controls;

namespace EventsEditor
{
    /// <summary>
    /// The members of EventsView that its pieces use and none declares: the two controls its
    /// InitializeComponent builds and GetWindow as the pieces call it.
    /// </summary>
    public partial class EventsView
    {
        internal Editors.Controls.BoolControl EnableControl;

        internal ListBox TriggersList;

        private static Window GetWindow(DependencyObject element)
        {
            return Window.GetWindow(element);
        }
    }
}
