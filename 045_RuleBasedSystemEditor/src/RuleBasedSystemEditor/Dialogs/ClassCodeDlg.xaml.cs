/*
 * Shows a piece of class code in an AvalonEdit editor, coloured by a custom highlighting
 * definition that is read from an embedded XSHD resource each time the dialog is constructed. Null
 * code is replaced by a localized placeholder, and pressing Enter closes the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;

using ConfigSuite.Internationalization;

using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;

namespace RuleBasedSystemEditor.Dialogs
{
  /// <summary>
  /// Interaction logic for ClassCodeDlg.xaml
  /// </summary>
  public partial class ClassCodeDlg : Window
  {
    public ClassCodeDlg (string code)
    {
      InitializeComponent();

      IHighlightingDefinition highlighting;
      // The manifest resource name must match exactly; a wrong name gives a null stream rather
      // than an exception, hence the explicit check below.
      using (Stream s = typeof(ClassCodeDlg).Assembly.GetManifestResourceStream("Editors.CustomHighlighting.xshd"))
      {
        if (s == null)
          throw new InvalidOperationException("Could not find embedded resource");
        using (XmlReader reader = new XmlTextReader(s))
        {
          highlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
        }
      }
      // and register it in the HighlightingManager
      HighlightingManager.Instance.RegisterHighlighting("Custom Highlighting", new []{ ".cool" }, highlighting);

      teClassCode.SyntaxHighlighting = highlighting;
      // For example, passing null shows StringTable.RBS_Facts_NoCode instead of an empty editor.
      teClassCode.TextArea.Document.Text = code ?? StringTable.RBS_Facts_NoCode;
    }

    /// <summary>
    /// Only Enter closes the dialog; other keys are ignored here and left unhandled.
    /// </summary>
    private void OnEnterKey (object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Enter)
        return;

      Close();
    }
  }
}
