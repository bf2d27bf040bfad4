/*
 * A WPF dialog that asks for the name of a new rule set or rule, adapts its header, labels and
 * visible panels to that kind, and checks the name before it closes. The constructor stores the
 * kind, the target folder and the advanced flag, then lays out the form. When the window loads,
 * the name box gets focus with its text selected. OK runs the name check and, only if it passes,
 * copies the choices into public fields and sets DialogResult to true. Cancel sets it to false.
 */
using System;
using System.IO;
using System.Windows;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using static Suite.Controls.StudioTreeNode;

namespace Suite.Dialogs
{
    public partial class NewRbsFileDlg : Window
    {

        #region Private Variables

        /// <summary>
        /// Chooses both the layout in UpdateElementTypeSelectToCreate and whether FileExists looks
        /// for a folder or a file.
        /// </summary>
        RbsTypes m_RbsType = RbsTypes.RuleSet;

        bool m_IsAdvancedRuleSet = false;
        /// <summary>
        /// Folder under which existing names are looked up for the duplicate check.
        /// </summary>
        string m_rbSpath = "";

        #endregion

        #region Public Variables

        /// <summary>
        /// Results for the caller to read after ShowDialog returns true; if the dialog is cancelled
        /// they keep these initial values.
        /// </summary>
        public string DocName;
        public int DataType = 0;
        public int ModeView = 1;

        #endregion

        #region Constructor

        public NewRbsFileDlg(RbsTypes type, string name, string path, bool isAdvancedRuleSet = false)
        {
            InitializeComponent();

            tbName.Text = name;

            m_RbsType = type;
            m_rbSpath = path;
            Loaded += NewRbsFileDlg_Loaded; 

            m_IsAdvancedRuleSet = isAdvancedRuleSet;


            // Runs only after every field is assigned, because the layout reads m_RbsType and
            // m_IsAdvancedRuleSet; moving it earlier would lay out the form as non-advanced.
            UpdateElementTypeSelectToCreate();
        }

        #endregion

        private void NewRbsFileDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so the focus and select-all happen once, even if Loaded is raised
            // again.
            Loaded -= NewRbsFileDlg_Loaded;
            tbName.Focus();
            tbName.SelectAll();
        }

        /// <summary>
        /// Only RuleSet and Rule are handled; for any other kind neither branch runs and the
        /// controls keep their XAML settings.
        /// </summary>
        private void UpdateElementTypeSelectToCreate()
        {
            if (m_RbsType == RbsTypes.RuleSet) // ruleset
            {
                tbNameLabel.Text = StringTable.Rbs_NewFile_RuleSetName;
                tbHeader.Text = m_IsAdvancedRuleSet
                    ? StringTable.Rbs_NewFile_AdvancedRuleSetCreate
                    : StringTable.Rbs_NewFile_RuleSetCreate;
                HeaderChrome.Background = System.Windows.Media.Brushes.Blue;
                spRuleSetType.Visibility = Visibility.Visible;
                spRuleModeView.Visibility = Visibility.Collapsed;
                gbData.Visibility = m_IsAdvancedRuleSet ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (m_RbsType == RbsTypes.Rule) // rule
            {
                tbNameLabel.Text = StringTable.Rbs_NewFile_SingleRuleName;
                tbHeader.Text = m_IsAdvancedRuleSet
                    ? StringTable.Rbs_Node_CreateFlowchart
                    : StringTable.Rbs_NewFile_SingleRuleCreate;
                HeaderChrome.Background = System.Windows.Media.Brushes.Green;
                spRuleSetType.Visibility = Visibility.Collapsed;
                spRuleModeView.Visibility = m_IsAdvancedRuleSet ? Visibility.Collapsed : Visibility.Visible;
                gbData.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A rule set counts as existing when a folder of that name is present; any other kind
        /// counts when a file with the .rbs extension is present, so path "C:\x" and name "A"
        /// checks C:\x\A.rbs.
        /// </summary>
        private bool FileExists(string name)
        {
                if (m_RbsType != RbsTypes.RuleSet)
                {
                    if (File.Exists(Path.Combine(m_rbSpath, name + ".rbs")))
                        return true;
                }
                else
                {
                    if (Directory.Exists(Path.Combine(m_rbSpath, name)))
                        return true;
                }

            return false;
        }

        private bool IsNameValid()
        {
            ReservedWords reservedWords = new ReservedWords();
            string szMsg = "";
            string szName = tbName.Text;

            // The do/while(false) lets each check break out at its first failure, so only one
            // message is shown; the duplicate check runs before the empty and character checks.
            do
            {
                if (FileExists(szName))
                {
                    szMsg = string.Format(StringTable.Duplicate_Name, szName);
                    break;
                }

                // Its return value is ignored; the result is read later through
                // reservedWords.Error in the switch.
                reservedWords.IsValid(szName, false);

                if (String.IsNullOrWhiteSpace(szName))
                {
                    szMsg = StringTable.StringValidationRules_EmptyorNullString;
                    break;
                }

                // _invalidFolderChars is reached through the static import of StudioTreeNode.
                if(szName.IndexOfAny(_invalidFolderChars) > -1)
                {
                    szMsg = string.Format(StringTable.StudioTreeNode_NodeName_InvalidChar, szName);
                    break;
                }

                // Error codes with no case here leave szMsg empty, so the name is accepted.
                switch (reservedWords.Error)
                {
                    case ReservedWordsErrors.TestName:
                        szMsg = string.Format(StringTable.SaveFile_InvalidKeyWord, szName);
                        break;
                    case ReservedWordsErrors.InvalidInternalKeyWord:
                        szMsg = string.Format(StringTable.SaveFile_InvalidKeyWord, szName);
                        break;
                    case ReservedWordsErrors.InvalidNumberCharOnFirstPosition:
                        szMsg = StringTable.SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar;
                        break;
                    case ReservedWordsErrors.StringIsCompilerReserved:
                        szMsg = StringTable.SaveFile_InvalidKeyWord_CompilerReserved;
                        break;
                    case ReservedWordsErrors.ReservedForUpdateRoutine:
                        szMsg = string.Format(StringTable.SaveFile_InvalidKeyWord_ReservedFileName, szName);
                        break;
                    case ReservedWordsErrors.ServerKeymapMethods:
                        szMsg = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, szName, StringTable.SaveFile_InvalidKeyWord_ServiceName);
                        break;
                    case ReservedWordsErrors.TaskKeyMapMethods:
                        szMsg = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, szName, StringTable.SaveFile_InvalidKeyWord_TriggerName);
                        break;
                    case ReservedWordsErrors.DataServerKeyMapMethods:
                        szMsg = string.Format(StringTable.SaveFile_InvalidKeyWord_Object, szName);
                        break;
                    case ReservedWordsErrors.DataServerGraphicMethods:
                        szMsg = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, szName, StringTable.SaveFile_InvalidKeyWord_GraphicName);
                        break;
                    default:
                        break;
                }

            } while (false);

            // Any non-empty message means some check failed.
            if (!String.IsNullOrEmpty(szMsg))
            {
                MessageBox.Show(szMsg, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {

            do
            {
                // On failure DialogResult is left unset, so the window stays open and the name can
                // be corrected.
                if (!IsNameValid()) break;

                DocName = tbName.Text;
                // IsChecked is nullable; a null state counts as unchecked and gives 1.
                ModeView = rbStructure.IsChecked.HasValue && rbStructure.IsChecked.Value ? 0 : 1;
                DataType = rbDataTypeFact.IsChecked.HasValue && rbDataTypeFact.IsChecked.Value ? 0 : 1;
                DialogResult = true;

            } while (false);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
