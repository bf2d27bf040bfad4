/*
 * Extends a WPF combo box item to hold a ComboBox reference, passed at construction and
 * replaceable later.
 */
using System.Windows.Controls;

namespace WPFHelpers.Controls
{
    public class ComboViewItem : ComboBoxItem
    {
        private ComboBox _comboBoxParent;
        public ComboBox ComboBoxParent { get => _comboBoxParent; set => _comboBoxParent = value; }

        public ComboViewItem(ComboBox comboBoxParent)
        {
            // A null argument is stored unchanged.
            ComboBoxParent = comboBoxParent;
        }
    }
}
