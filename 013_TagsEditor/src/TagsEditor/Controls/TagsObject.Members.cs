using WPFHelpers.Controls;

namespace TagsEditor.Controls
{
    public partial class TagsObject
    {
        /// <summary>
        /// The grid of controls/tagsobject.xaml; IComponentConnector.Connect (TagsObject.Connect.cs)
        /// sets it as connection 1.
        /// </summary>
        internal DataGridFix dgTags;

        /// <summary>
        /// Set once InitializeComponent has loaded the view.
        /// </summary>
        private bool contentLoaded;

        /// <summary>
        /// True when exactly one tag is selected (as CompareSelectedItemsWithOne(equal, false, false)).
        /// </summary>
        public bool CompareSelectedItemsWithOne(bool equal)
        {
            return CompareSelectedItemsWithOne(equal, false, false);
        }
    }
}
