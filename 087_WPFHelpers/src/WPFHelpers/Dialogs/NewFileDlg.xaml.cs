/*
 * Shows a modal dialog that asks for a new document name, prefilled with a default, and accepts
 * the name only after it passes validation. The constructor stores the project path used for the
 * duplicate check and moves focus handling to the Loaded event. Clicking OK runs ValidateName,
 * which checks in order for an empty name, forbidden characters, an existing entry under the
 * project path and reserved-word errors. The first failure is shown in a message box and the
 * dialog stays open. On success NewDocName is set before DialogResult is true, so callers can read
 * it after ShowDialog returns true.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Kernel.Helpers;
using ConfigSuite.Internationalization;

namespace WPFHelpers.Dialogs
{
	/// <summary>
	/// Interaction logic for NewFileDlg.xaml
	/// </summary>
	public partial class NewFileDlg
	{
		/// <summary>
		/// Stays null unless OK is clicked with a valid name.
		/// </summary>
		public string NewDocName;
        /// <summary>
        /// With the empty default, Path.Combine returns just the document name, so the existence
        /// check resolves against the current directory.
        /// </summary>
        private string projectPath = "";
        /// <summary>
        /// These characters are rejected in addition to the operating system's invalid file name
        /// characters. Because '.' is in the list, a name cannot include an extension.
        /// </summary>
        private char[] invalidPathChars = new char[]{' ', '<', '>', '?', '/', '\'' , '"', ';', '.', '\\', '{', '}', '(', ')', ':', '-', '+', '=', '*', '$', '@', '^', '!', '#', '%', '¨', '&', '[', ']', ':', '~', '´', '`'};

        #region Constructor

        public NewFileDlg(string name, string path)
		{
			InitializeComponent();

			tbName.Text = name;

            projectPath = path;

            Loaded += NewFileDlg_Loaded;
		}

        private void NewFileDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so that focusing and selecting run only on the first load.
            Loaded -= NewFileDlg_Loaded;
            tbName.Focus();
            /* seleciona o texto do nome default */
            tbName.SelectAll();
        }

        private bool fileExists(string docName)
        {
            string fullpath = Path.Combine(projectPath, docName);

            // For example, path "C:\Proj" and name "Main" counts as taken if the folder
            // C:\Proj\Main exists or the file C:\Proj\Main\Main.chnl exists.
            if (Directory.Exists(fullpath) || File.Exists(Path.Combine(fullpath, docName + ".chnl"))) return true;

            return false;
        }

        /// <summary>
        /// Validates the new document name
        /// </summary> 
        /// <returns></returns> 
        private bool ValidateName()
        {
            Kernel.Helpers.ReservedWords rw = new Kernel.Helpers.ReservedWords();
            string tbProb = "";
            string newName = tbName.Text;

            // The loop runs at most once. Each break ends validation at the first problem found,
            // so only one message is ever shown.
            while (true)
            {
                // This call fills rw.Error. That value is only looked at after the emptiness,
                // character and existence checks have passed.
                rw.IsValid(newName, false);

                if (string.IsNullOrWhiteSpace(newName))
                {
                    tbProb = StringTable.StringValidationRules_EmptyorNullString;
                    break;
                }

                if (newName.IndexOfAny(invalidPathChars) > -1 || newName.IndexOfAny(Path.GetInvalidFileNameChars()) > -1)
                {
                    tbProb = string.Format(StringTable.StudioTreeNode_NodeName_InvalidChar, newName);
                    break;
                }

                // Existence is checked after emptiness and character checks, so only non-empty
                // names made of legal characters are combined with the project path.
                if (fileExists(newName))
                {
                    tbProb = string.Format(StringTable.Duplicate_Name, newName);
                    break;
                }

                // check for reserved words
                if (rw.Error == ReservedWordsErrors.DigitAsFirstChar)
                {
                    tbProb = StringTable.SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar;
                }
                else if (rw.Error == ReservedWordsErrors.InvalidFileNameChar)
                {
                    tbProb = string.Format(StringTable.SaveFile_InvalidKeyWord_ReservedFileName, newName);
                }
                else if (rw.Error == ReservedWordsErrors.InvalidFileName)
                {
                    tbProb = string.Format(StringTable.SaveFile_InvalidKeyWord_Object, newName);
                }
                else if (rw.Error == ReservedWordsErrors.LanguageReserved)
                {
                    // check for language reserved words
                    tbProb = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newName, StringTable.SaveFile_InvalidKeyWord_ServiceName);
                }
                else if (rw.Error == ReservedWordsErrors.Graphic)
                {
                    tbProb = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newName, StringTable.SaveFile_InvalidKeyWord_GraphicName);
                }
                else if (rw.Error == ReservedWordsErrors.Trigger)
                {
                    tbProb = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newName, StringTable.SaveFile_InvalidKeyWord_TriggerName);
                }
                else if (rw.Error == ReservedWordsErrors.CompilerReserved)
                {
                    // check for compiler reserved words
                    tbProb = StringTable.SaveFile_InvalidKeyWord_CompilerReserved;
                }
                else if (rw.Error == ReservedWordsErrors.InvalidKeyWord || rw.Error == ReservedWordsErrors.ReservedWord)
                {
                    tbProb = string.Format(StringTable.SaveFile_InvalidKeyWord, newName);
                }

                // If rw.Error matches none of the cases above, tbProb stays empty and the name is
                // accepted.
                break;
            }
            if (!string.IsNullOrEmpty(tbProb))
            {
                MessageBox.Show(tbProb, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

		private void sessionOk_Click(object sender, RoutedEventArgs e)
		{
            // On failure DialogResult is left unset, so the dialog stays open for the user to
            // correct the name.
            if (ValidateName())
            {
                NewDocName = tbName.Text;
                DialogResult = true;
            }
		}

        private void sessionCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog without setting NewDocName.
            DialogResult = false;
        }

        #endregion
    }
}
