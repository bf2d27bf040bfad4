/*
 * Modal dialog that edits the Value of an AssertionConditional through one text box, writing the
 * text back into that same object when OK is pressed.
 */
using RuleBasedSystemEditor.Properties.ConditionExpression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace RuleBasedSystemEditor.Dialogs
{
  public partial class NewAssertionConditionalDlg: Window
  {
    private AssertionConditional _assertionConditional;
    public NewAssertionConditionalDlg(AssertionConditional assertionConditional)
    {
      InitializeComponent();
      if (assertionConditional!=null)
      {
        _assertionConditional=assertionConditional;
        tbValue.Text=assertionConditional.Value;
      }
      else
      {
        _assertionConditional=new AssertionConditional();
      }
      // A Type of exactly "Text" gets a light blue background, and any other Type gets moccasin.
      Background=_assertionConditional.Type=="Text" ? Brushes.LightBlue : Brushes.Moccasin;
      Loaded+=OnDialogWindowLoaded;
    }
    private void OnDialogWindowLoaded(object sender,RoutedEventArgs routedEventArgs)
    {
      // Unsubscribing makes the focus call run only on the first load.
      Loaded-=OnDialogWindowLoaded;
      tbValue.Focus();
    }
    private void OnOKButtonClick(object sender,RoutedEventArgs e)
    {
      // This writes into the object held since construction, so a caller that passed one sees the
      // edit directly, while Cancel leaves it unchanged.
      _assertionConditional.Value=tbValue.Text;
      DialogResult=true;
    }
    private void OnCancelButtonClick(object sender,RoutedEventArgs e)
    {
      DialogResult=false;
    }
  }
}
