/*
 * Holds names used for history files, namely the file extension, a mutex key and the folder name,
 * and builds the history folder path under the redundancy project path.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Kernel;
using System.IO;
namespace Kernel.Helpers
{
    public class HistoryDefinitions
    {
        #region Constants
        public const string HISTORY_FILE_EXTENSION = "HF";
        public const string MUTEX_KEY_READWRITE_FILE = "MUTEX_KEYFILE";

        public const string HistoryFilesFolder = "History";
        #endregion Constants

        #region Variables
        private string historyFilesPath;
        #endregion Variables

        #region Constructors
        public HistoryDefinitions()
        {
            // The path is computed once here, so later changes to RedundancyProjectPath are not
            // reflected in this instance.
            historyFilesPath = Path.Combine(ProjectSettingsHandler.RedundancyProjectPath, HistoryFilesFolder);
        }
        #endregion Constructors
    }
}
