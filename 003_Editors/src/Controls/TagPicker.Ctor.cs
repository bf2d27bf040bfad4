namespace Editors.Controls
{
    public partial class TagPicker
    {
        /// <summary>
        /// Loads the view of TagPicker.xaml: the tag text box ptbTagName and the browse button.
        /// </summary>
        public TagPicker()
        {
            InitializeComponent();
        }
    }
}
