/*
 * Asks for the name of a new rule set or single rule and, on OK, publishes the choices through the
 * public fields DocName, DataType and ModeView. The constructor sets the labels, header colour and
 * visible option panels from the RbsTypes value and the advanced flag, then fills in the suggested
 * name. On OK, the name is checked in order against an existing item under the given path, then
 * against empty input, invalid folder characters and the reserved-word checker's error. The first
 * failure is shown in a message box and keeps the dialog open.
 */
using System;
using System.IO;
using System.Windows;
using Kernel.Helpers;
using Suite.Controls;
using WPFHelpers.Misc;
using ConfigSuite.Internationalization;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for NewRbsFileDlg.xaml
    /// </summary>
    public partial class NewRbsFileDlg : Window
    {
        private RbsTypes rbsType;
        private bool isAdvancedRuleSet;
        private string path;
        /// <summary>
        /// Stays null unless OK passes validation.
        /// </summary>
        public string DocName;
        /// <summary>
        /// Set on OK to 0 for the fact option, otherwise 1; defaults to 0.
        /// </summary>
        public int DataType;
        /// <summary>
        /// Defaults to 1 and is changed only when OK succeeds.
        /// </summary>
        public int ModeView;

        public NewRbsFileDlg(RbsTypes type, string name, string path, bool isAdvancedRuleSet = false)
        {
            InitializeComponent();
            this.path = "";
            ModeView = 1;
            rbsType = type;
            this.isAdvancedRuleSet = isAdvancedRuleSet;
            this.path = path;
            WireFileTypes(rbsType);
            tbName.Text = name;
            Loaded += NewRbsFileDlg_Loaded;
        }

        private void NewRbsFileDlg_Loaded(object sender, RoutedEventArgs e)
        {
            //Asegura foco en la caja de texto del nombre
            Loaded -= NewRbsFileDlg_Loaded;
            // Focusing and selecting the suggested name lets typing replace it at once.
            tbName.Focus();
            tbName.SelectAll();
        }

        /// <summary>
        /// A rule set gets a blue header and the rule-set type panel, with the data group only when
        /// advanced. A rule gets a green header, with the view-mode panel only when not advanced.
        /// Other RbsTypes values leave the XAML defaults.
        /// </summary>
        private void WireFileTypes(RbsTypes type)
        {
            if (type == RbsTypes.RuleSet)
            {
                tbNameLabel.Text = StringTable.Rbs_NewFile_RuleSetName;
                tbHeader.Text = isAdvancedRuleSet ? StringTable.Rbs_NewFile_AdvancedRuleSetCreate : StringTable.Rbs_NewFile_RuleSetCreate;
                tbHeader.Background = System.Windows.Media.Brushes.Blue;
                spRuleSetType.Visibility = Visibility.Visible;
                spRuleModeView.Visibility = Visibility.Collapsed;
                gbData.Visibility = isAdvancedRuleSet ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (type == RbsTypes.Rule)
            {
                tbNameLabel.Text = StringTable.Rbs_NewFile_SingleRuleName;
                tbHeader.Text = isAdvancedRuleSet ? StringTable.Rbs_Node_CreateFlowchart : StringTable.Rbs_NewFile_SingleRuleCreate;
                tbHeader.Background = System.Windows.Media.Brushes.Green;
                spRuleSetType.Visibility = Visibility.Collapsed;
                spRuleModeView.Visibility = isAdvancedRuleSet ? Visibility.Collapsed : Visibility.Visible;
                gbData.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A rule set is stored as a directory named path\name, and any other type as the file
        /// path\name.rbs. For example, path "C:\R" and name "A" give "C:\R\A" or "C:\R\A.rbs".
        /// </summary>
        private bool ExistsFile(string name)
        {
            if (rbsType == RbsTypes.RuleSet)
            {
                //En este caso el archivo es un directorio y contiene lso archivos
                //de reglas.
                string dir = Path.Combine(path, name);
                if(Directory.Exists(dir))
                {
                    return true;
                }

            }
            else
            {
                string f = Path.Combine(path, name + ".rbs");
                if(File.Exists(f))
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Valida los carateres y palabras reservadas que se le asigna al nocmbre
        /// </summary>
        /// <returns></returns>
        private bool ValidateNewName()
        {
            ReservedWords rw = new ReservedWords();
            string name = tbName.Text;
            string message = string.Empty;

            // The on-disk duplicate check runs first, so its message wins over every other check.
            if (ExistsFile(name))
            {
                //Valida que no exista el mismo archivo
                message = string.Format(StringTable.Duplicate_Name, name);
            }
            else
            {
                // Only the Error value left by this call is read below; the returned value is not
                // used.
                rw.IsValid(name, false);

                // The branches are mutually exclusive, so only the first matching problem is
                // reported. Error values not listed here leave the message empty and the name is
                // accepted.
                if (string.IsNullOrWhiteSpace(name))
                {
                    message = StringTable.StringValidationRules_EmptyorNullString;
                }
                else if (name.IndexOfAny(StudioTreeNode._invalidFolderChars) > -1)
                {
                    message = string.Format(StringTable.StudioTreeNode_NodeName_InvalidChar, name);
                }
                else if (rw.Error == ReservedWordsErrors.InvalidDigitAsInitialChar)
                {
                    message = StringTable.SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar;
                }
                else if (rw.Error == ReservedWordsErrors.ReservedFileName)
                {
                    message = string.Format(StringTable.SaveFile_InvalidKeyWord_ReservedFileName, name);
                }
                else if (rw.Error == ReservedWordsErrors.ReservedForObject)
                {
                    message = string.Format(StringTable.SaveFile_InvalidKeyWord_Object, name);
                }
                else if (rw.Error == ReservedWordsErrors.ReservedForService)
                {
                    // The service, graphic and trigger cases share one format string and differ
                    // only in the kind name passed as its second argument.
                    message = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, name, StringTable.SaveFile_InvalidKeyWord_ServiceName);
                }
                else if (rw.Error == ReservedWordsErrors.ReservedForGraphic)
                {
                    message = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, name, StringTable.SaveFile_InvalidKeyWord_GraphicName);
                }
                else if (rw.Error == ReservedWordsErrors.ReservedForTrigger)
                {
                    message = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, name, StringTable.SaveFile_InvalidKeyWord_TriggerName);
                }
                else if (rw.Error == ReservedWordsErrors.CompilerWord)
                {
                    message = StringTable.SaveFile_InvalidKeyWord_CompilerReserved;
                }
                else if (rw.Error == ReservedWordsErrors.ReservedWord || rw.Error == ReservedWordsErrors.DotReservedWord)
                {
                    message = string.Format(StringTable.SaveFile_InvalidKeyWord, name);
                }
            }

            // An empty message is the only signal that every check passed.
            if (string.IsNullOrEmpty(message))
            {
                return true;
            }

            MessageBox.Show(message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        /// <summary>
        /// Evento al botón ok de aceptación de creación regla/conjunto de reglas
        /// valida el nombre antes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateNewName())
            {
                // The radio buttons are read even when their panel is hidden, so the XAML default
                // check state decides hidden values. Setting DialogResult on the modal window
                // closes it.
                ModeView = (rbStructure.IsChecked == true) ? 0 : 1;
                DocName = tbName.Text;
                DataType = (rbDataTypeFact.IsChecked == true) ? 0 : 1;
                DialogResult = true;
            }
        }

        /// <summary>
        /// Botón que cancela la creación de la regl o de las reglas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtCancel_Click(object sender, RoutedEventArgs e)
        {
            // On cancel, DocName, DataType and ModeView keep their constructor defaults.
            DialogResult = false;
        }
    }
}
