/*
 * Lets the user pick a connection value of "true" or "false". The caller passes the current value,
 * shows the dialog and reads SelectedValue after a true DialogResult.
 */
using System.Collections.Generic;
using System.Windows;

namespace RuleBasedSystemEditor.Dialogs
{
  /// <summary>
  /// Interaction logic for EditConnectionValueDlg.xaml
  /// </summary>
  public partial class EditConnectionValueDlg : Window
  {
    private List<string>  values = new List<string> { "true", "false" };
    public  string        SelectedValue;

    public EditConnectionValueDlg (string connectionValue)
    {
      InitializeComponent();
      cbValues.ItemsSource = values;
      // Lowercasing lets "True" match "true"; any other value gives index -1 and no selection, and
      // a null argument throws.
      cbValues.SelectedIndex = values.IndexOf(connectionValue.ToLower());
    }

    private void OnOK (object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      // Stays null if the user confirms without choosing an item.
      SelectedValue = cbValues.SelectedItem?.ToString();
    }

    private void OnCancel (object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }
  }
}
