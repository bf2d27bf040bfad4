using System.Windows.Controls;

namespace Editors.Controls
{
    /// <summary>
    /// A grid cell's combo box whose text can be typed; the owner type of TagsGrid's TagChanged
    /// and TagDeleted routed events.
    /// </summary>
    public class ComboBoxEditableCell : ComboBox
    {
        public ComboBoxEditableCell()
        {
            IsEditable = true;
        }
    }
}
