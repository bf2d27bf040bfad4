/*
 * Code-behind for a WPF data grid whose constructor only loads its XAML layout.
 */
namespace Editors.Controls.Driver
{
    public partial class TagsGridGESrtp : WPFHelpers.Controls.DataGridFix
    {
        public TagsGridGESrtp()
        {
            InitializeComponent();
        }
    }
}
