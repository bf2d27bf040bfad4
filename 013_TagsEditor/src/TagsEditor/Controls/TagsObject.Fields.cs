using WPFHelpers.Controls;

namespace TagsEditor.Controls
{
    public partial class TagsObject
    {
        /// <summary>
        /// The grid of controls/tagsobject.xaml; IComponentConnector.Connect (TagsObject.6.2.xaml.cs)
        /// sets it as connection 1.
        /// </summary>
        internal DataGridFix dgTags;

        /// <summary>
        /// Set once InitializeComponent has loaded the view.
        /// </summary>
        private bool contentLoaded;
    }
}
