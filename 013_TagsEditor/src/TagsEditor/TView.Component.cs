using System.Windows.Markup;

namespace TagsEditor
{
    public partial class TView
    {
        /// <summary>
        /// The view has no markup: InitializeComponent (TView.SelectViewInit.cs) builds it in code and
        /// sets its elements itself, so there is no connection to make.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }
    }
}
