using System.IO;
using System.Linq;
using System.Windows;
using Editors.Controls.Validation;
using Microsoft.Win32;
using WPFHelpers;

namespace FunctionLibrary.Dialogs
{
    /// <summary>
    /// The export of a user function library (FunctionLibraryView.Export): the file it goes to, an
    /// exported library (*.efl, which ImportFunctionLib reads), and its code as one class named after
    /// the library.
    /// </summary>
    public partial class ExportFunctionLib : Window
    {
        private readonly string _libraryName = "";
        private readonly string _code = "";
        private bool _dialogResult;

        /// <param name="fullNameDocument">The library's full name (FullNameDocument).</param>
        /// <param name="removeComments">True to export the code without its comments.</param>
        public ExportFunctionLib(string fullNameDocument, bool removeComments)
        {
            FunctionLibraryDocument document = new FunctionLibraryEditor().LoadAllDocuments()
                .OfType<FunctionLibraryDocument>().FirstOrDefault(d => d.FullNameDocument == fullNameDocument);
            if (document != null)
            {
                _libraryName = document.Name;
                _code = document.SourceCode ?? "";
                if (removeComments)
                    _code = TagsValidationRules.TakeCommentsOut(_code);
            }
            CompleteFileName = Path.Combine(Kernel.Helpers.Paths.FunctionLibraryPath, _libraryName + ".efl");

            InitializeComponent();
            Title = _libraryName;
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        /// <summary>
        /// The file the library is exported to.
        /// </summary>
        public string CompleteFileName { get; set; }

        /// <summary>
        /// The library's code as a class: "public class Name{" then its functions and "}".
        /// </summary>
        public string CodeToExport
        {
            get { return "public class " + _libraryName + "{\r\n" + _code + "\r\n}"; }
        }

        /// <summary>
        /// Hides Window.DialogResult: true once Export is clicked with a file name.
        /// </summary>
        public new bool DialogResult
        {
            get { return _dialogResult; }
        }

        private void oButtonSearchFile_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Exported FunctionLibrary (*.efl)|*.efl";
            dialog.InitialDirectory = Path.GetDirectoryName(CompleteFileName);
            dialog.FileName = Path.GetFileName(CompleteFileName);
            dialog.OverwritePrompt = false;
            if (dialog.ShowDialog(this) == true)
            {
                CompleteFileName = dialog.FileName;
                DataContext = null;
                DataContext = this;
            }
        }

        private void oButtonExport_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = !string.IsNullOrWhiteSpace(CompleteFileName);
            Close();
        }

        private void oButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = false;
            Close();
        }
    }
}
