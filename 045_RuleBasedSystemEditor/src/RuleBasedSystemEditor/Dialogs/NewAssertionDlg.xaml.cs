/*
 * Modal dialog that collects an assertion statement, prefilled from an optional existing
 * Assertion; OK builds a new Assertion and exposes it through NewAssertion.
 */
using RuleBasedSystemEditor.Properties;
using System.Windows;
using System.Windows.Controls;
namespace RuleBasedSystemEditor.Dialogs
{
  public partial class NewAssertionDlg: Window
  {
    private Assertion _assertion;
    public Assertion NewAssertion
    {
      get
      {
        return _assertion;
      }
      set
      {
        _assertion=value;
      }
    }
    public NewAssertionDlg(Assertion assertion)
    {
      InitializeComponent();
      // A null argument leaves the box empty.
      if (assertion!=null)
      {
        tbStatement.Text=assertion.Statement;
      }
      Loaded+=OnDialogWindowLoaded;
    }
    private void OnDialogWindowLoaded(object sender,RoutedEventArgs routedEventArgs)
    {
      Loaded-=OnDialogWindowLoaded;
      tbStatement.Focus();
    }
    private void OnOKButtonClick(object sender,RoutedEventArgs e)
    {
      // The passed Assertion is never modified and Type is always "Text", so the caller reads the
      // result from NewAssertion after DialogResult is true.
      NewAssertion=new Assertion
      {
        Type="Text",
        Statement=tbStatement.Text
      };
      DialogResult=true;
    }
    private void OnCancelButtonClick(object sender,RoutedEventArgs e)
    {
      DialogResult=false;
    }
  }
}
