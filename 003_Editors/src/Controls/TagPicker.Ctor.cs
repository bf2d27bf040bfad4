namespace Editors.Controls
{
    public partial class TagPicker
    {
        /// <summary>
        /// Loads the view of TagPicker.xaml: the tag text box ptbTagName and the browse button. The
        /// text the box commits is checked as NameTag.
        /// </summary>
        public TagPicker()
        {
            InitializeComponent();
            ptbTagName.ValorChangedEvent += PtbTagName_ValorChanged;
        }
    }
}
