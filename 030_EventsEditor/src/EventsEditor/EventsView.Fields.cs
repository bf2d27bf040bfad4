using System.Windows;
using System.Windows.Controls;
using EventsEditor.Controls;

namespace EventsEditor
{
    /// <summary>
    /// The members of EventsView that its pieces use and none declares: the two controls its
    /// InitializeComponent builds, the scrambled name of the new row's trigger wrapper, and
    /// GetWindow as the pieces call it.
    /// </summary>
    public partial class EventsView
    {
        internal Editors.Controls.BoolControl EnableControl;

        internal ListBox TriggersList;

        private ref EventTagWrapper fTowcdR9J9f => ref m_objEventTagHeader;

        private static Window GetWindow(DependencyObject element)
        {
            return Window.GetWindow(element);
        }
    }
}
