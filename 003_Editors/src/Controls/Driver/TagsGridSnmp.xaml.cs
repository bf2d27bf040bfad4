/*
 * Defines a DataGridFix-based grid whose constructor loads its layout from the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Editors.Controls.Driver
{
    /// <summary>
    /// Interaction logic for TagsGridSnmp.xaml
    /// </summary>
    public partial class TagsGridSnmp : WPFHelpers.Controls.DataGridFix
    {
        public TagsGridSnmp()
        {
            // Must run before any element declared in the XAML is accessed.
            InitializeComponent();
        }
    }
}
