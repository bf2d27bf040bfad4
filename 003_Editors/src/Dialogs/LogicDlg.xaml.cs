using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;
using WPFHelpers;

namespace Editors.Dialogs
{
    /// <summary>
    /// Edits one script or expression (a GLogic's code, a GExpr's expression, a trigger of the
    /// events editor) in a ScriptBox. The caller sets SourceCode, shows the dialog and, in its Closed handler,
    /// takes SourceCode back when m_bDialogResult is set; resultVerify tells whether the last check
    /// found no error. The check itself is the studio's: ValidateCodeEvent.
    /// </summary>
    public partial class LogicDlg : Window, ITextEditor
    {
        /// <summary>
        /// The studio's compiler check, shared by every LogicDlg.
        /// </summary>
        public static event ValidateCodeHandler ValidateCodeEvent;

        /// <summary>
        /// Set when the dialog was closed with OK.
        /// </summary>
        public bool m_bDialogResult;

        /// <summary>
        /// Set when the last VerifyCode found no error.
        /// </summary>
        public bool resultVerify;

        private readonly string m_sName;
        private readonly string m_sParameters;
        private readonly bool m_bEvent;
        private readonly bool m_bMultiTagViewer;
        private readonly bool m_bExpression;

        /// <summary>
        /// The combo box's other expression (SelectedIndex for SelectedItem and back) that
        /// MTVConfig passes along with the one edited.
        /// </summary>
        private readonly string m_sRelatedExpression;

        private string m_sSourceCode = string.Empty;
        private string m_sPropertyName;
        private bool m_bAutoComplete = true;
        private CompletionWindow completionWindow;

        public LogicDlg(string name)
            : this(name, string.Empty, false, false, false, null)
        {
        }

        public LogicDlg(string name, bool isEvent, bool isMultiTagViewer, bool isExpression)
            : this(name, string.Empty, isEvent, isMultiTagViewer, isExpression, null)
        {
        }

        public LogicDlg(string name, string parameters, bool isMultiTagViewer, bool isExpression)
            : this(name, parameters, false, isMultiTagViewer, isExpression, null)
        {
        }

        public LogicDlg(string name, string parameters, bool isMultiTagViewer, bool isExpression, string relatedExpression)
            : this(name, parameters, false, isMultiTagViewer, isExpression, relatedExpression)
        {
        }

        private LogicDlg(string name, string parameters, bool isEvent, bool isMultiTagViewer, bool isExpression, string relatedExpression)
        {
            InitializeComponent();

            m_sName = name ?? string.Empty;
            m_sParameters = parameters ?? string.Empty;
            m_bEvent = isEvent;
            m_bMultiTagViewer = isMultiTagViewer;
            m_bExpression = isExpression;
            m_sRelatedExpression = relatedExpression;

            UpdateTitle();

            Loaded += (s, e) => txbScript.Focus();
            txbScript.TextArea.TextEntered += OnTextEntered;
        }

        /// <summary>
        /// The code edited. Setting it fills the editor; after OK it holds the editor's text,
        /// after Cancel the code it was given.
        /// </summary>
        public string SourceCode
        {
            get { return m_sSourceCode; }
            set
            {
                m_sSourceCode = value ?? string.Empty;
                txbScript.Text = m_sSourceCode;
            }
        }

        /// <summary>
        /// The property whose expression is edited; shown in the title after the name.
        /// </summary>
        public string PropertyName
        {
            get { return m_sPropertyName; }
            set
            {
                m_sPropertyName = value;
                UpdateTitle();
            }
        }

        /// <summary>
        /// Turns the tag completion list off (expressions that take no tags).
        /// </summary>
        public void HideAutoComplete()
        {
            m_bAutoComplete = false;
            completionWindow?.Close();
        }

        /// <summary>
        /// Checks the code in the editor through ValidateCodeEvent and shows the result. Empty code
        /// is never an error; with no handler any other code counts as one (as GLogic does).
        /// </summary>
        public void VerifyCode()
        {
            string code = txbScript.Text;
            string error = null;

            if (!string.IsNullOrEmpty(code))
            {
                ValidateCodeHandler handler = ValidateCodeEvent;
                if (handler != null)
                    error = handler(code, m_sName, m_sParameters, m_bMultiTagViewer, m_bExpression, m_bEvent, null);
                else
                    error = StringTable.Error;
            }

            resultVerify = string.IsNullOrEmpty(error);
            txtResult.Text = resultVerify ? StringTable.Verify_Complete : error;
        }

        private void UpdateTitle()
        {
            Title = string.IsNullOrEmpty(m_sPropertyName) ? m_sName : m_sName + " - " + m_sPropertyName;
        }

        private void VerifyButton_Click(object sender, RoutedEventArgs e)
        {
            VerifyCode();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The code is kept whether or not it compiles; resultVerify tells the caller which.
            VerifyCode();
            m_sSourceCode = txbScript.Text;
            m_bDialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            m_bDialogResult = false;
            Close();
        }

        /// <summary>
        /// Offers the tags (and the functions and screen objects) that complete the name typed
        /// before the caret, as DataGridQueryDlg does.
        /// </summary>
        private void OnTextEntered(object sender, TextCompositionEventArgs e)
        {
            if (!m_bAutoComplete || !Kernel.Helpers.Constants.CanUseAutocomplete)
                return;

            TextArea textArea = sender as TextArea;
            if (textArea == null)
                return;

            string tag = TextEditorAutoCompleteHelper.FindTag(textArea, true);
            if (string.IsNullOrEmpty(tag))
                return;

            int offset = textArea.Caret.Offset;
            List<ICompletionData> list = TextEditorAutoCompleteHelper.GenerateCompletionList(textArea, true, ref offset, true, true, false);
            if (list == null || list.Count == 0 || (list.Count == 1 && list[0].Text == tag))
                return;

            // Completion items read these when one is inserted.
            MyCompletionData.CurrentString = tag;
            MyCompletionData.CurrentStringOffset = offset;
            MyCompletionData.ObjectInstance = this;

            completionWindow?.Close();
            completionWindow = new CompletionWindow(textArea);
            foreach (ICompletionData item in list)
                completionWindow.CompletionList.CompletionData.Add(item);
            if (completionWindow.CompletionList.ListBox.Items.Count > 0)
                completionWindow.CompletionList.SelectedItem = completionWindow.CompletionList.ListBox.Items[0] as ICompletionData;
            completionWindow.Closed += (s, args) => completionWindow = null;
            completionWindow.Show();
        }
    }
}
