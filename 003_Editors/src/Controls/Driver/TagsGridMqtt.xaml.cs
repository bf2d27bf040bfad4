using WPFHelpers.Controls;

namespace Editors.Controls.Driver {
    /// <summary>
    /// Логика взаимодействия для TagsGridMqtt.xaml
    /// </summary>
    public partial class TagsGridMqtt : DataGridFix {
        /// <summary>
        /// Layout and columns come from TagsGridMqtt.xaml, which declares DataGridFix as the root
        /// element.
        /// </summary>
        public TagsGridMqtt() {
            // Loads the markup; x:Class in the XAML must match this type name.
            InitializeComponent();
        }
    }

}
