using System.Windows.Markup;

namespace TagsEditor.Controls
{
    public partial class AlarmsObject
    {
        /// <summary>
        /// The control has no markup: InitializeComponent (AlarmsObject.8.xaml.cs) builds it in
        /// code, sets its elements and attaches its handlers itself, so there is no connection to
        /// make.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }

        void IStyleConnector.Connect(int connectionId, object target)
        {
        }
    }
}
