/*
 * Lets the user copy the selected entry of one list box into a second list box, and remove the
 * selected entry from that second list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Alarms
{
    /// <summary>
    /// Interaction logic for AlarmConfiguration.xaml
    /// </summary>
    public partial class AlarmConfiguration : Window
    {
        public AlarmConfiguration()
        {
            InitializeComponent();
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the click does nothing; otherwise the entry's text is copied,
            // so the same entry can be added more than once.
            if (listBox1.SelectedItem != null)
                listBox2.Items.Add(listBox1.SelectedItem.ToString());
        }

        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            listBox2.Items.Remove(listBox2.SelectedItem);
        }
    }
}
