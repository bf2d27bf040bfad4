/*
 * Code-behind whose only behavior is building the control from its XAML markup.
 */
namespace Editors.Controls.Driver
{
    /// <summary>
    /// Interaction logic for TagsGridBacnet.xaml
    /// </summary>
    public partial class TagsGridBacnet
    {
        #pragma warning disable 1591

        public TagsGridBacnet()
        {
            // Builds the markup-defined content; elements named in the markup stay null until this
            // call.
            InitializeComponent();
        }

        #pragma warning restore 1591
    }
}
