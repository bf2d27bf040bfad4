/*
 * Works out the file and folder locations the program uses, as static members of one partial
 * class. It draws on three roots: the project folder and file name set through Project, the
 * install folder taken from the executing assembly, and a remote-viewer mirror under the install
 * folder's sibling Projects folder. Most project subfolder properties go through CreateSubFolder,
 * which creates a missing folder, so reading them can write to disk. The file access members
 * choose between the local file system and a shared FileServiceClient from
 * RuntimeConfiguration.Program flags. In runtime mode, existence answers are cached by upper-cased
 * path, and the first insert starts a background sweep task that drops expired entries.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ProjectSettings = ConfigSuite.ProjectSettings;
using RuntimeConfiguration = ConfigSuite.RuntimeConfiguration;
using Google.Protobuf.Collections;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;


namespace Kernel.Helpers
{
    public abstract partial class Paths
    {
        /// <summary>
        /// Stored without the leading dot; the Project getter adds one only when it is missing, so
        /// "prj" becomes ".prj".
        /// </summary>
        public const string PROJECT_EXT = "prj";

        public const string DEFAULT_HISTORY_FOLDER_NAME = "History";
        /// <summary>
        /// ProjectBackupPath places this folder directly under ProjectPath, and
        /// ProjectMigrationBackupPath nests the migration folder inside it.
        /// </summary>
        public const string DEFAULT_PROJECT_BACKUP_FOLDER_NAME = "Backups";
        public const string DEFAULT_PROJECT_MIGRATION_BACKUP_FOLDER_NAME = "Migrations";

        /// <summary>
        /// File name only; TemplateLicensesPath puts it inside the project Templates folder.
        /// </summary>
        public const string TEMPLATE_LICENSE_NAME = "TemplatesLicenses.tpltLic";

        public const string VIEWER_CONFIG_JSON = "Viewer.config.json";

        /// <summary>
        /// Filled by the static constructor with the folder of the executing assembly; InstallPath
        /// reads and replaces it, and every install-based property reads it again on each access.
        /// </summary>
        private static string _exePath;
        /// <summary>
        /// Set through ProjectPath or the Project setter, which stores the folder with a trailing
        /// separator; null reads as "" through ProjectPath.
        /// </summary>
        private static string _projectPath;
        /// <summary>
        /// Project name without folder or extension, as produced by GetNameFromPath in the Project
        /// setter.
        /// </summary>
        private static string _projectFile;

        public const char HDA_URI_PARAM = '-';
        public const char PI_URI_PARAM = '¨';
        public const char CSV_SEP = (char)0x13;
        public const string IMP_EXP_SEP = "|#|";
        public const char CSV_QUEBRA_LINHA = ';';
        public const string HTML_FOLDER_SEP = "/";

        /// <summary>
        /// When empty, RedundancyProjectPath falls back to DefaultProjectPath.
        /// </summary>
        private static string _redundancyProjectPath;
        /// <summary>
        /// Starts at 8400 from the static constructor; nullable so callers can clear it.
        /// </summary>
        private static int? _redundancyServerPort;
        /// <summary>
        /// When empty, RedundancyLoggerPath falls back to DefaultLoggerPath.
        /// </summary>
        private static string _loggerPath;

        /// <summary>
        /// Compared with Path.GetExtension output in GetStream, so entries keep the leading dot and
        /// match by exact case: ".gra" matches but ".GRA" does not.
        /// </summary>
        private static List<string> _remoteExtensions = new List<string>
        {
            ".gra",
            ".tplt",
            ".lang"
        };

        /// <summary>
        /// 4 * 4096 = 16384.
        /// </summary>
        public const int MAX_UPLOAD_PACKAGE_SIZE = 4 * 4096;
        /// <summary>
        /// 15 * 4096 = 61440.
        /// </summary>
        public const int MAX_DOWNLOAD_PACKAGE_SIZE = 15 * 4096;

        #region Default Paths and File Name / Extentions
        public const string DOC_DIRECTORY_ALARMS = "Alarms";
        public const string DOC_DIRECTORY_ALARMNOTIFICATION = "Alarm Notification";
        public const string DOC_DIRECTORY_TAGS = "Tags";
        public const string DOC_DIRECTORY_DATATYPES = "Data Types";
        public const string DOC_DIRECTORY_USEROBJECTS = "Templates";
        public const string DOC_DIRECTORY_SYSTEMTEMPLATES = "System Templates";
        public const string DOC_DIRECTORY_USERTEMPLATES = "User Templates";
        public const string DOC_DIRECTORY_GRAPHICS = "Graphics";
        public const string DOC_DIRECTORY_VXL = "VXL";
        public const string DOC_DIRECTORY_SERVICE = "Service";
        public const string DOC_DIRECTORY_EVENTS = "Events";
        public const string DOC_DIRECTORY_TUNNELING = "Tunneling";

        /// <summary>
        /// Subfolder names may contain a backslash; CreateSubFolder converts it to '/' when the
        /// project path is Unix-style.
        /// </summary>
        public const string DOC_DIRECTORY_TAGSGROUP = @"Tags\Tags Group";
        public const string DOC_DIRECTORY_IMAGES = "Images";
        public const string DOC_DIRECTORY_VIDEOS = "Videos";
        public const string DOC_DIRECTORY_SYMBOLLIBRARY = "Symbol Library";
        public const string DOC_DIRECTORY_DATABASE_OLD = "Database";
        /// <summary>
        /// DatabasePath swaps this backslash for the platform separator on Linux before creating
        /// the folder.
        /// </summary>
        public const string DOC_DIRECTORY_DATABASE = @"Driver\Database";
        public const string DOC_DIRECTORY_OPCDA = @"Driver\OPC DA Client";
        public const string DOC_DIRECTORY_OPCUA = @"Driver\OPC UA Client";
        public const string DOC_DIRECTORY_OPCHDA = @"Driver\OPC HDA Client";
        public const string DOC_DIRECTORY_HISTORY = "History";
        public const string DOC_DIRECTORY_RECIPE = "Recipe";
        public const string DOC_DIRECTORY_REPORTS = "Reports";
        public const string DOC_DIRECTORY_FUNCTIONLIBRARY = "FunctionLibrary";
        public const string DOC_DIRECTORY_PI = @"Driver\PI";
        public const string DOC_DIRECTORY_DRIVER = "Driver";
        public const string DOC_DIRECTORY_LANGUAGE = "Language";
        public const string DOC_DIRECTORY_DUMP = "DumpFiles";
        public const string DUMP_FILES_EXTENSION = "dump";
        public const string LOG_FILES_EXTENSION = "txt";
        public const string DOC_DIRECTORY_RULEBASEDSYSTEM = "Rule Based System";

        public const string FILE_EXTENSION_ALARMS = "alm";
        public const string FILE_EXTENSION_ALARMNOTIFICATION = "anot";
        public const string FILE_EXTENSION_DATABASE = "db";
        public const string FILE_EXTENSION_DRIVER = "drv";
        public const string FILE_EXTENSION_EVENTS = "events";
        public const string FILE_EXTENSION_FUNCTIONLIBRARY = "flb";
        public const string FILE_EXTENSION_PHIFUNCTIONLIBRARY = "plb";
        public const string FILE_EXTENSION_GRAPHICS = "gra";
        public const string FILE_EXTENSION_USEROBJECT = "tplt";
        public const string FILE_EXTENSION_HISTORY = "hist";
        public const string FILE_EXTENSION_LANGUAGE = "lang";
        public const string FILE_EXTENSION_OPCDA = "opcdacl";
        public const string FILE_EXTENSION_OPCUA = "opcuacl";
        public const string FILE_EXTENSION_OPCHDA = "opchda";
        public const string FILE_EXTENSION_PI = "pi";
        public const string FILE_EXTENSION_RECIPE = "rcp";
        public const string FILE_EXTENSION_REPORT = "rep";
        public const string FILE_EXTENSION_SERVICE = "script";
        public const string FILE_EXTENSION_TAGS = "tg";
        public const string FILE_EXTENSION_DATATYPES = "dt";
        public const string FILE_EXTENSION_TUNNELING = "tun";
        public const string FILE_EXTENSION_IMAGES = "img";
        public const string FILE_EXTENSION_TAGSGROUP = "tgr";
        public const string FILE_EXTENSION_VXL = "VXL";
        public const string FILE_EXTENSION_RULEBASEDSYSTEM = "rbs";
        public const string FILE_EXTENSION_DRIVERDEVICE = "chnl";
        #endregion

        /// <summary>
        /// Shared by every remote file call in this class; InitializeClient creates it on demand
        /// and FinalizeClient closes it and sets it back to null.
        /// </summary>
        private static FileServiceClients fileServiceClient;


        /// <summary>
        /// These web folders start empty; each getter puts its default in place on first read, and
        /// setting null or "" restores the default on the next read.
        /// </summary>
        private static string _webApiJqPlotPath;
        private static string _webApiFlotPath;
        private static string _webApiPathTrend;
        private static string _webApiJqueryUIPath;
        private static string _webServerPath;

        /// <summary>
        /// Compiled once by the static constructor and exposed read-only through ValidPath.
        /// </summary>
        private static Regex _validePath;
        /// <summary>
        /// Expressão regular para validar o caminho do projeto (a regex apenas deverá aceitar caracteres alfanuméricos e underscore).
        /// Não está parametrizada para não aumentar overhead do processa na instanciação dos .cs (usado em PathComboBox, PathTextBox e ExceptiionWindow).
        /// </summary>
        public static Regex ValidPath
        {
            get
            {
                // The pattern needs at least one character, so an empty string never matches.
                return _validePath;
            }
        }

        /// <summary>
        /// Built on demand by GetServiceNames; null means it has not been built, and
        /// CleanServiceCache returns it to that state.
        /// </summary>
        private static List<string> _serviceNames;

        /// <summary>
        /// Existence cache for Exists and DirectoryExists, keyed by the upper-cased path.
        /// FinalizeCacheThread sets it to null, and the next use creates it again.
        /// </summary>
        private static Dictionary<string, CacheEntry> _directoryFileCache;
        /// <summary>
        /// Cache lifetime of one minute, added to DateTime.Now when an entry is stored.
        /// </summary>
        private static TimeSpan _cacheTime;
        /// <summary>
        /// Non-null once a sweep task has been started; a null value makes the next cache insert
        /// start a new CheckCacheTime task.
        /// </summary>
        private static CancellationTokenSource tokenSource;

        /// <summary>
        /// Runs once before the class is first used and sets all defaults, including the install
        /// folder and the one-minute cache lifetime.
        /// </summary>
        static Paths()
        {
            _validePath = new Regex(@"^[_A-Za-z0-9]+$");
            fileServiceClient = null;
            _webApiJqPlotPath = "";
            _webApiFlotPath = "";
            _webApiPathTrend = "";
            _webApiJqueryUIPath = "";
            _webServerPath = "";
            // The install folder is the directory of the assembly holding this code, not the
            // process working directory.
            _exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _redundancyServerPort = 8400;

            _serviceNames = null;

            _directoryFileCache = new Dictionary<string, CacheEntry>();
            _cacheTime = new TimeSpan(0, 1, 0);
            tokenSource = null;
        }

        /// <summary>
        /// Idempotent: creates the shared client only when none exists, so repeated calls keep one
        /// connection.
        /// </summary>
        private static void InitializeClient()
        {
            if (fileServiceClient == null)
            {
                fileServiceClient = new FileServiceClients();
            }
        }

        /// <summary>
        /// Para de aguardar as ações do cliente de arquivos no servidor
        /// </summary>
        public static void FinalizeClient()
        {
            // Closing and clearing the field lets a later InitializeClient open a new client.
            if (fileServiceClient != null)
            {
                fileServiceClient.Close();
                fileServiceClient = null;
            }
        }

        /// <summary>
        /// Soma dois caminhos e adiciona o "\" necessário na junção caso necessário.
        /// </summary>
        /// <param name="part1"></param>
        /// <param name="part2"></param>
        /// <returns>Caminho juntado</returns>
        public static string FormPath(string part1, string part2)
        {
            // The separator follows the style of part1, as CrossPlataformHelper.IsUnixTypeOSPath
            // judges it, not the host OS, so a '/' path keeps '/' joins on Windows.
            string sep;

            if (CrossPlataformHelper.IsUnixTypeOSPath(part1))
            {
                sep = "/";
            }
            else
            {
                sep = Path.DirectorySeparatorChar.ToString();
            }

            // Only a single boundary separator is handled. Example with '\': "C:\P\" + "\a" trims
            // one to give "C:\P\a"; "C:\P" + "a" inserts one to give "C:\P\a"; "C:\P\" + "a" and
            // "C:\P" + "\a" are simply concatenated.
            if (part1.EndsWith(sep))
            {
                if ((part2.StartsWith(sep)))
                {
                    return part1.Substring(0, part1.Length - 1) + part2;
                }
            }
            else
            {
                if (!part2.StartsWith(sep))
                {
                    return part1 + sep + part2;
                }
            }
            return part1 + part2;
        }

        #region Propriedades de caminhos em uso
        public static string DumpFilesPath
        {
            get
            {
                // Path.Combine only builds the string; unlike the CreateSubFolder properties, this
                // and the other Combine-based properties never create the folder.
                return Path.Combine(ProjectPath, DOC_DIRECTORY_DUMP);
            }
        }

        public static string ViewerDumpFilesPath
        {
            get
            {
                return Path.Combine(InstallPath, DOC_DIRECTORY_DUMP);
            }
        }

        public static string ProjectBackupPath
        {
            get
            {
                return Path.Combine(ProjectPath, DEFAULT_PROJECT_BACKUP_FOLDER_NAME);
            }
        }

        public static string ProjectMigrationBackupPath
        {
            get
            {
                // With ProjectPath "C:\P\" this gives "C:\P\Backups\Migrations".
                return Path.Combine(ProjectPath, DEFAULT_PROJECT_BACKUP_FOLDER_NAME, DEFAULT_PROJECT_MIGRATION_BACKUP_FOLDER_NAME);
            }
        }

        /// <summary>
        /// Retorna o caminho do .EXE da runtime
        /// </summary>
        public static string RuntimePath
        {
            get
            {
                return Path.Combine(InstallPath, "Runtime.exe");
            }
        }

        /// <summary>
        /// Retorna o caminho padrão dos projetos remotos
        /// </summary>
        public static string RemoteProjectsPath
        {
            get
            {
                // Path.Combine keeps the ".." as written: install "C:\App\Bin" gives
                // "C:\App\Bin\..\Projects".
                return Path.Combine(InstallPath, @"..\Projects");
            }
        }

        public static string RemoteProjectPath
        {
            get
            {
                // The remote project folder is named after ProjectFile, which is the project name
                // without extension.
                return Path.Combine(RemoteProjectsPath, ProjectFile);
            }
        }

        public static string RemoteGraphicsPath
        {
            get
            {
                return Path.Combine(RemoteProjectPath, DOC_DIRECTORY_GRAPHICS);
            }
        }

        public static string RemoteImagesPath
        {
            get
            {
                return Path.Combine(RemoteProjectPath, DOC_DIRECTORY_IMAGES);
            }
        }

        public static string RemoteVideosPath
        {
            get
            {
                return Path.Combine(RemoteProjectPath, DOC_DIRECTORY_VIDEOS);
            }
        }

        public static string RemoteLanguagePath
        {
            get
            {
                return Path.Combine(RemoteProjectPath, DOC_DIRECTORY_LANGUAGE);
            }
        }

        public static string RemoteFunctionLibraryPath
        {
            get
            {
                return Path.Combine(RemoteProjectPath, DOC_DIRECTORY_FUNCTIONLIBRARY);
            }
        }

        public static string RemoteSymbolPath
        {
            get
            {
                // The symbol library sits beside the remote projects rather than inside the
                // current one.
                return Path.Combine(RemoteProjectsPath, DOC_DIRECTORY_SYMBOLLIBRARY);
            }
        }

        public static string RemoteTemplatePath
        {
            get
            {
                return Path.Combine(RemoteProjectPath, DOC_DIRECTORY_USEROBJECTS);
            }
        }

        public static string RemoteSystemTemplatePath
        {
            get
            {
                return Path.Combine(RemoteTemplatePath, DOC_DIRECTORY_SYSTEMTEMPLATES);
            }
        }

        public static string TemplateLicensesPath
        {
            get
            {
                // TemplatesPath is normally rooted, so Path.Combine restarts from it and the
                // result is the Templates folder plus the license file name. Reading this property
                // also creates the Templates folder.
                return Path.Combine(Project, TemplatesPath, TEMPLATE_LICENSE_NAME);
            }
        }

        public static string RemoteTagsPath
        {
            get
            {
                return Path.Combine(RemoteProjectPath, DOC_DIRECTORY_TAGS);
            }
        }

        public static string SnmpMibsFolderPath
        {
            get
            {
                return Path.Combine(InstallPath, "mibs");
            }
        }

        public static string AppendInstallPath(string fileName)
        {
            // Joined with FormPath, so a leading or trailing separator on either side yields
            // exactly one between them.
            return FormPath(InstallPath, fileName);
        }

        public static string GetLicensePath(string fileName)
        {
            // "a" becomes InstallPath plus "a.Ticket".
            return FormPath(InstallPath, fileName + ".Ticket");
        }

        public static string InstallPath
        {
            get
            {
                return _exePath;
            }
            set
            {
                // Changing this moves every install-based path, including the symbol library and
                // the remote projects root, on their next read.
                _exePath = value;
            }
        }
        #endregion

        #region Propriedades de caminhos que não são mais utilizadas
        /// <summary>
        /// Casts both objects to string. A null or empty path returns "" without touching the disk.
        /// Otherwise it returns the joined path with a trailing separator and creates the folder
        /// when DirectoryExists reports it missing. Example: "C:\P\" and "Tags" give "C:\P\Tags\".
        /// Any exception is logged as a warning and turned into "", so callers must treat "" as a
        /// failed or unset path.
        /// </summary>
        private static string CreateSubFolder(object path, object subfolder)
        {
            string finalPath = "";
            try
            {
                if (!string.IsNullOrEmpty((string)path))
                {
                    char sep;
                    if (CrossPlataformHelper.IsUnixTypeOSPath((string)path))
                    {
                        sep = '/';
                        // Unix-style roots get forward slashes in the subfolder too, so "Tags\Tags
                        // Group" becomes "Tags/Tags Group".
                        subfolder = ((string)subfolder).Replace("\\", "/");
                    }
                    else
                    {
                        sep = Path.DirectorySeparatorChar;
                    }

                    // The separator goes on the subfolder so the returned folder path always ends
                    // with one and file names can be appended directly.
                    finalPath = FormPath((string) path, (string) subfolder + sep);
                    if (!DirectoryExists(finalPath))
                    {
                        Directory.CreateDirectory(finalPath);
                    }
                }
            }
            catch (Exception e)
            {
                finalPath = "";
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e);
            }

            return finalPath;
        }

        public static string WebApiJqPlotPath
        {
            get
            {
                // Empty is treated as unset, so this default is stored and returned instead.
                if (string.IsNullOrEmpty(_webApiJqPlotPath))
                {
                    _webApiJqPlotPath = "API/jqplot/dist.1.0.8";
                }

                return _webApiJqPlotPath;
            }
            set
            {
                _webApiJqPlotPath = value;
            }
        }

        public static string WebApiFlotPath
        {
            get
            {
                if (string.IsNullOrEmpty(_webApiFlotPath))
                {
                    _webApiFlotPath = "API/flot";
                }

                return _webApiFlotPath;
            }
            set
            {
                _webApiFlotPath = value;
            }
        }

        public static string WebApiPathTrend
        {
            get
            {
                if (string.IsNullOrEmpty(_webApiPathTrend))
                {
                    _webApiPathTrend = "API/trend";
                }

                return _webApiPathTrend;
            }
            set
            {
                _webApiPathTrend = value;
            }
        }

        public static string WebApiJqueryUIPath
        {
            get
            {
                if (string.IsNullOrEmpty(_webApiJqueryUIPath))
                {
                    _webApiJqueryUIPath = "API/jquery ui/custom 1.12.1";
                }

                return _webApiJqueryUIPath;
            }

            set
            {
                _webApiJqueryUIPath = value;
            }
        }

        public static string WebServerPath
        {
            get
            {
                if (string.IsNullOrEmpty(_webServerPath))
                {
                    // The default is a fixed Windows folder, used whenever nothing else has been
                    // assigned.
                    _webServerPath = @"C:\inetpub\wwwroot\QUAMELINSmartViewWebServer";
                }

                return _webServerPath;
            }
            set
            {
                _webServerPath = value;
            }
        }

        public static string HelperPath
        {
            get
            {
                // Resolved from the parent of the install folder, not from the install folder
                // itself.
                return Path.Combine(WPFScadaPath, @"Docs\HelpSmartViewEnglish.chm");
            }
        }

        public static string HIDExePath
        {
            get
            {
                return Path.Combine(InstallPath, "HID.exe");
            }
        }

        public static string HIDTxtPath
        {
            get
            {
                return Path.Combine(InstallPath, "HardwareID.txt");
            }
        }

        public static string JalleTixLicense
        {
            get
            {
                return Path.Combine(InstallPath, "license.lic");
            }
        }

        public static string ReleasePath
        {
            get
            {
                return Path.Combine(WPFScadaPath, "Release");
            }
        }

        public static string WPFScadaPath
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(InstallPath);
                // Needs InstallPath to have a parent folder; at a drive root Parent is null and
                // this getter throws.
                return dir.Parent.FullName;
            }
        }

        public static string DotNumericsPath
        {
            get
            {
                return Path.Combine(InstallPath, "DotNumerics.dll");
            }
        }

        /// <summary>
        /// Removes the project root from the front by length only, then cuts at the last '.',
        /// without checking that the prefix really matches. Example: ProjectPath "C:\P\" and
        /// "C:\P\Tags\Main.tg" give "Tags\Main". A null path returns "".
        /// </summary>
        public static string GetFullNameFromPath(string path)
        {
            string fullPath = path;
            if (fullPath == null)
                return "";

            if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
            {
                // RemoteProjectPath has no trailing separator, so one extra character is skipped
                // to drop the separator that follows it.
                if (path.Length > RemoteProjectPath.Length + 1)
                {
                    fullPath = path.Substring(RemoteProjectPath.Length + 1);
                }
            }
            else
            {
                // ProjectPath already ends with a separator, so no extra character is skipped
                // here.
                if (path.Length > ProjectPath.Length)
                {
                    fullPath = path.Substring(ProjectPath.Length);
                }
            }

            int r = fullPath.LastIndexOf('.');

            if (r >= 0)
            {
                return fullPath.Substring(0, r);
            }

            return fullPath;
        }

        /// <summary>
        /// Returns "" for null or for paths shorter than the active project root. Otherwise it
        /// removes editorPath (with a trailing separator) and ".extention" wherever they occur.
        /// Example: "C:\P\Graphics\Sub\Main.gra", "C:\P\Graphics" and "gra" give "Sub\Main".
        /// </summary>
        public static string GetDocumentFullNameFromPath(string path, string editorPath, string extention)
        {
            if (path == null)
                return "";

            if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
            {
                if (path.Length < RemoteProjectPath.Length)
                    return "";
            }
            else
            {
                if (path.Length < ProjectPath.Length)
                    return "";
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // On Linux the editor folder is first rewritten with '/' so it can match
                // Linux-style document paths.
                editorPath = editorPath.Replace(@"\", "/");

                if (editorPath.LastIndexOf("/") != editorPath.Length - 1)
                    editorPath += "/";
            }
            else
            {
                if (editorPath.LastIndexOf(@"\") != editorPath.Length - 1)
                    editorPath += @"\";
            }


            return path.Replace(editorPath, "").Replace($".{extention}", "");
        }

        public static string GetNameFromPath(string path)
        {
            if (path == null || path.Length < 1)
                return "";

            // "C:\P\Tags\Main.tg" gives "Main"; null or "" gives "".
            return Path.GetFileNameWithoutExtension(path);
        }

        public static string DefaultProjectPath
        {
            get
            {
                // Folder plus bare project name with no extension: "C:\P\" and "Plant" give
                // "C:\P\Plant". RedundancyProjectPath falls back to this.
                return Path.Combine(ProjectPath, ProjectFile);
            }
        }

        public static string DefaultLoggerPath
        {
            get
            {
                return Path.Combine(ProjectPath, "SuiteLog.log");
            }
        }

        public static string DefaultLogFolderPath
        {
            get
            {
                return Path.Combine(ProjectPath, "Logs");
            }
        }

        public static string DefaultRuntimeLogPath
        {
            get
            {
                return Path.Combine(ProjectPath, "Logs", "RuntimeLogs");
            }
        }

        public static string DefaultRemoteLogPath
        {
            get
            {
                return Path.Combine(ProjectPath, "Logs", "RemoteLogs");
            }
        }

        public static string DefaultEngineeringLogPath
        {
            get
            {
                return Path.Combine(ProjectPath, "Logs", "EngineeringLogs");
            }
        }

        public static string DriverConfigPath
        {
            get
            {
                return Path.Combine(InstallPath, "DriversConfiguration");
            }
        }

        /// <summary>
        /// Keeps the project-relative name up to and including its last platform separator.
        /// "Tags\Sub\Main" gives "Tags\Sub\"; a name with no separator gives "". Only
        /// Path.DirectorySeparatorChar is searched, so '/' names on Windows return "".
        /// </summary>
        public static string GetRelativeFolderFromPath(string path)
        {
            int indexOf;
            string fullNameFromPath = GetFullNameFromPath(path);
            indexOf = fullNameFromPath.LastIndexOf(Path.DirectorySeparatorChar);

            if (indexOf >= 0)
            {
                if (indexOf != fullNameFromPath.Length - 1)
                {
                    return fullNameFromPath.Substring(0, indexOf + 1);
                }

                return fullNameFromPath;
            }

            return "";
        }

        /// <summary>
        /// relativeTo defaults to ProjectPath. An absolute path is expected when isRelative is
        /// true; otherwise, or when the path starts with '.', it is resolved against relativeTo.
        /// relativeTo is used as a Uri base, so it should end with a separator: "C:\P" as a base
        /// treats "P" as a file and resolves next to it.
        /// </summary>
        public static string GetPathRelativeFromProjectPath(string oPath, bool isRelative, string relativeTo = "")
        {
            string path = oPath;
            Uri pathAbsoluteUri;

            if (string.IsNullOrEmpty(relativeTo))
                relativeTo = ProjectPath;

            if (string.IsNullOrEmpty(oPath))
                return path;

            if (!isRelative || oPath.StartsWith("."))
            {
                // Uri resolution collapses "." and ".." segments: base "C:\P\" with "..\x.png"
                // gives "C:\x.png".
                path = new Uri(new Uri(relativeTo), oPath).LocalPath;
                return path;
            }

            if (oPath.Length > 2 && relativeTo.Length > 2)
            {
                // The first two characters are compared case-sensitively as a drive prefix; "C:"
                // and "D:" cannot be made relative, so an info message is logged and "" is
                // returned.
                if (!oPath.Substring(0, 2).Equals(relativeTo.Substring(0, 2)))
                {
                    Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Info, StringTable.Editor_RelativePathDifferentDriver);
                    return "";
                }
            }

            pathAbsoluteUri = new Uri(oPath);
            // MakeRelativeUri percent-escapes its result; the escapes are decoded, and '/'
            // becomes '\'. For example, base "C:\P\" and "C:\P\Images\a b.png" give "Images\a
            // b.png".
            path = Uri.UnescapeDataString(new Uri(relativeTo).MakeRelativeUri(pathAbsoluteUri).OriginalString).Replace("/", "\\");

            return path;
        }

        /// <summary>
        /// Paths starting with '@' or '#' pass through untouched. Converting to absolute goes
        /// through GetPathAbsolutFromProjectPath. Converting to relative only handles rooted paths
        /// of existing files: with relativeTo "C:\P" and an existing "C:\P\Images\a.png" the result
        /// is "Images\a.png". A path that is already relative, or a missing file, gives "".
        /// </summary>
        public static string ChangePathMode(string path, string relativeTo, bool relative)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            if (path.StartsWith('@') || path.StartsWith('#'))
                return path;

            if (!relative)
            {
                return GetPathAbsolutFromProjectPath(path, relativeTo);
            }

            if (Path.IsPathRooted(path))
            {
                if (!File.Exists(path))
                {
                    return string.Empty;
                }

                return Path.GetRelativePath(relativeTo, path);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Rooted and empty inputs come back unchanged. Relative ones are resolved against
        /// relativeTo, or else against ProjectPath. Any exception, such as an empty ProjectPath
        /// that cannot form a Uri, makes the method return oPath as given.
        /// </summary>
        public static string GetPathAbsolutFromProjectPath(string oPath, string relativeTo = "")
        {
            string path = String.Empty;

            // System.Uri interpreta caminhos relativos em metodos estáticos ou que podem ser chamados multiplas execuções como relativos ao .exe, precisamos informar o caminho completo base.
            string relativeFromPath = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(oPath))
                    return oPath;

                if (Path.IsPathRooted(oPath))
                {
                    return oPath;
                }

                if (!string.IsNullOrEmpty(relativeTo))
                {
                    path = new Uri(new Uri(relativeTo), oPath).LocalPath;
                }
                else if (ProjectPath.Contains('/'))
                {
                    // A ProjectPath containing '/' is joined as a string first. The Uri LocalPath
                    // is used only if the result parses as absolute, so the plain joined string is
                    // kept otherwise.
                    relativeFromPath = Path.Combine(ProjectPath, oPath);

                    Uri pathAbsoluteUri = new Uri(relativeFromPath, UriKind.RelativeOrAbsolute);

                    if (pathAbsoluteUri.IsAbsoluteUri)
                    {
                        path = pathAbsoluteUri.LocalPath;
                    }
                    else
                    {
                        path = relativeFromPath;
                    }
                }
                else
                {
                    // Windows-style ProjectPath ends with a separator, so Uri resolution puts the
                    // relative path inside it: "C:\P\" and "Images\a.png" give
                    // "C:\P\Images\a.png".
                    path = new Uri(new Uri(ProjectPath), oPath).LocalPath;
                }
                return path;
            }
            catch
            {
                path = oPath;
            }
            return path;
        }

        /// <summary>
        /// Returns the folder part with a trailing separator: "C:\P\proj.prj" gives "C:\P\" and
        /// "/home/p/proj.prj" gives "/home/p/". Null and "" give "". A root such as "C:\" has no
        /// directory name, so the result is null.
        /// </summary>
        public static string GetFolderFromPath(string path)
        {
            string[] splitted;

            if (path == null)
                return "";

            if (path == "")
                return "";

            if (CrossPlataformHelper.IsUnixTypeOSPath(path))
            {
                splitted = path.Split('/');

                // Drops the last '/'-segment and rejoins the rest; a trailing '/' leaves an empty
                // last segment, so "/home/p/" stays "/home/p/".
                return string.Join('/', splitted, 0, splitted.Length - 1) + "/";
            }

            path = Path.GetDirectoryName(path);

            if (path == null)
                return null;

            if (!path.EndsWith(Path.DirectorySeparatorChar))
                path += Path.DirectorySeparatorChar.ToString();

            return path;
        }

        /// <summary>
        /// Takes the first two tab-separated fields and joins them with a backslash: "Group\tTag"
        /// gives "Group\Tag". Further fields are dropped. The input needs at least one tab, or
        /// element[1] is out of range.
        /// </summary>
        public static string GetFullNameFromTagCommString(string CommString)
        {
            string[] element;
            if (CommString == "")
                return "";

            element = CommString.Split('\t');

            return element[0] + "\\" + element[1];
        }

        /// <summary>
        /// Drops the first '/'-segment and joins the rest with tabs: "Root/Group/Tag" gives
        /// "Group\tTag". A string without '/' gives "".
        /// </summary>
        public static string GetParcialPath(string NameString)
        {
            int z;
            string[] splitted;
            string s;

            if (NameString == null)
                return "";

            s = "";
            splitted = NameString.Split('/');

            if (splitted.Length > 1)
                s = splitted[1];
            else
                return s;

            for (z = 2; z < splitted.Length; z++)
            {
                s = s + "\t" + splitted[z];
            }

            return s;
        }

        public static string GetManagerNameFromFullPath(string path)
        {
            if (path == null)
                return "";

            // Expects a path under TagsPath with a '.' after it. "C:\P\Tags\Sub\Main.tg" gives
            // "Sub\Main". Reading TagsPath creates the Tags folder.
            return path.Substring(TagsPath.Length, path.LastIndexOf('.') - TagsPath.Length);
        }

        /// <summary>
        /// Drops the first backslash-segment and joins the rest with '/': "Tags\Sub\Main" gives
        /// "Sub/Main". A string without a backslash gives "".
        /// </summary>
        public static string GetNamePath(string NameString)
        {
            int i;
            string[] splitted;
            string s;

            if (NameString == null)
                return "";

            splitted = NameString.Split('\\');

            if (splitted.Length > 1)
                s = splitted[1];
            else
                return "";

            for (i = 2; i < splitted.Length; i++)
            {
                s = s + "/" + splitted[i];
            }

            return s;
        }

        public static string ReturnCompiledGroupName(string docFullName, string dir)
        {
            // Same as the three-argument form with separator and punctuation replacement turned
            // on.
            return ReturnCompiledGroupName(docFullName, dir, true);
        }

        /// <summary>
        /// Returns null for a null or empty argument. If dir occurs and a separator exists at or
        /// after that point, the text after dir and one separator is kept. Example: "Tags\Area
        /// 1\Pumps" with "Tags" finds dir at 0 and '\' at 4, keeps from 5, and gives
        /// "Area_1_Pumps". When dir is not found, the whole name is used.
        /// </summary>
        public static string ReturnCompiledGroupName(string docFullName, string dir, bool replaceChar)
        {
            string groupName;
            int start;
            int end;
            int separatorIndex;

            if (string.IsNullOrEmpty(docFullName))
                return null;

            if (string.IsNullOrEmpty(dir))
                return null;

            // Driver documents are named without the "Driver" prefix. For example, dir "Driver\OPC
            // UA Client" becomes "OPC UA Client", which matches "OPC UA Client\Srv" at 0 with '\'
            // at 13, leaving "Srv".
            if (docFullName.StartsWith(DOC_DIRECTORY_DATABASE_OLD) || docFullName.StartsWith("OPC ") || docFullName.StartsWith("PI\\") || docFullName.StartsWith("PI/"))
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    dir = dir.Replace("Driver/", "");
                else
                    dir = dir.Replace("Driver\\", "");
            }

            // When the name uses '/', dir is converted to '/' as well so that IndexOf can match.
            if (docFullName.IndexOf("/") >= 0)
                dir = dir.Replace("\\", "/");

            start = docFullName.IndexOf(dir);
            // The larger of the first '/' and first '\' positions is used; -1 means the name has
            // no separator and is taken whole.
            separatorIndex = Math.Max(docFullName.IndexOf("/"), docFullName.IndexOf("\\"));

            if (separatorIndex >= 0 && separatorIndex >= start && start >= 0)
            {
                start = start + dir.Length + 1;
                end = docFullName.Length;
                groupName = docFullName.Substring(start, end - start);
            }
            else
            {
                groupName = docFullName;
            }

            if (replaceChar)
            {
                // Spaces, both separators and '-' all become '_' so the group name is a single
                // identifier-like token.
                groupName = groupName.Replace(" ", "_");
                groupName = groupName.Replace("\\", "_");
                groupName = groupName.Replace("/", "_");
                groupName = groupName.Replace("-", "_");
            }

            return groupName;
        }
        #endregion

        #region Propriedades de caminhos
        public static string AppendTagsPath(string fileName)
        {
            // Reading TagsPath creates the Tags folder before the file name is appended.
            return FormPath(TagsPath, fileName);
        }

        public static string AppendUDTPath(string fileName)
        {
            return FormPath(UDTPath, fileName);
        }

        #region Paths possiveis dentro de um projeto
        public static string TagsPath
        {
            get
            {
                // Each property in this region calls CreateSubFolder on every read. The result
                // ends with a separator, and it is "" when ProjectPath is empty or creating the
                // folder fails.
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_TAGS);
            }
        }

        public static string TagsGroupPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_TAGSGROUP);
            }
        }

        public static string AlarmNotificationPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_ALARMNOTIFICATION);
            }
        }

        public static string UDTPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_DATATYPES);
            }
        }

        public static string VXLPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_VXL);
            }
        }

        public static string ServicePath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_SERVICE);
            }
        }

        public static string LanguagePath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_LANGUAGE);
            }
        }

        public static string EventsPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_EVENTS);
            }
        }

        public static string TunnelingPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_TUNNELING);
            }
        }

        public static string GraphicsPath
        {
            get
            {
                // With no project loaded this returns "" before any folder work.
                if (string.IsNullOrEmpty(ProjectPath))
                    return "";
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_GRAPHICS);
            }
        }

        public static string TemplatesPath
        {
            get
            {
                if (string.IsNullOrEmpty(ProjectPath))
                    return "";
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_USEROBJECTS);
            }
        }

        public static string SystemTemplatesPath
        {
            get
            {
                if (string.IsNullOrEmpty(ProjectPath))
                    return "";
                // Only the Templates folder is created; the System Templates subfolder is just
                // appended, with no trailing separator.
                return Path.Combine(TemplatesPath, DOC_DIRECTORY_SYSTEMTEMPLATES);
            }
        }

        public static string SystemImagesInstallPath
        {
            get
            {
                // Built from the install folder with FormPath; nothing is created.
                return AppendInstallPath("System Images");
            }
        }

        public static string SystemImagesTemplateInstallPath
        {
            get
            {
                return Path.Combine(SystemImagesInstallPath, DOC_DIRECTORY_USEROBJECTS);
            }
        }

        public static string SystemImagesPath
        {
            get
            {
                if (string.IsNullOrEmpty(ProjectPath))
                    return "";

                // ImagesPath creates the Images folder, but the "System" subfolder under it is not
                // created.
                return Path.Combine(ImagesPath, "System");
            }
        }

        public static string SystemTemplatesInstallPath
        {
            get
            {
                // Keeps the trailing backslash from the literal, so file names can be appended
                // directly on Windows.
                return Path.Combine(InstallPath, @"System Templates\");
            }
        }

        public static string ImagesPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_IMAGES);
            }
        }

        public static string VideosPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_VIDEOS);
            }
        }

        public static string SymbolLibraryPath
        {
            get
            {
                // Created under the install folder, not the project.
                return CreateSubFolder(InstallPath, DOC_DIRECTORY_SYMBOLLIBRARY);
            }
        }

        public static string DatabasePath
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    // On Linux the subfolder's backslash becomes the platform separator before
                    // creation, and any remaining backslash in the result becomes '/'.
                    return CreateSubFolder(ProjectPath, DOC_DIRECTORY_DATABASE.Replace(@"\", Path.DirectorySeparatorChar.ToString())).Replace(@"\", "/");
                }
                else
                {
                    return CreateSubFolder(ProjectPath, DOC_DIRECTORY_DATABASE);
                }
            }
        }

        public static string LanaguagePath
        {
            get
            {
                // Same result as LanguagePath; ExistLocalViewer matches paths against this one.
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_LANGUAGE);
            }
        }

        public static string OPCDAClientPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_OPCDA);
            }
        }

        public static string OPCUAClientPath
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    return CreateSubFolder(ProjectPath, DOC_DIRECTORY_OPCUA).Replace(@"\", "/");
                else
                    return CreateSubFolder(ProjectPath, DOC_DIRECTORY_OPCUA);
            }
        }

        public static string OPCHDAClientPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_OPCHDA);
            }
        }

        public static string HistoryPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_HISTORY);
            }
        }

        public static string RecipePath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_RECIPE);
            }
        }

        public static string ReportPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_REPORTS);
            }
        }

        public static string FunctionLibraryPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_FUNCTIONLIBRARY);
            }
        }

        public static string PIPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_PI);
            }
        }

        public static string DriverPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_DRIVER);
            }
        }

        public static string AlarmsPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_ALARMS);
            }
        }

        public static string RuleBasedSystemPath
        {
            get
            {
                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_RULEBASEDSYSTEM);
            }
        }
        #endregion

        #region Paths específicos da Velsavo
        public static string CalviLinRecipePath
        {
            get
            {
                // Returns a "Projetos" folder beside the project folder without creating it; for
                // "C:\A\P\" this is "C:\A\Projetos". Only when the project folder has no parent
                // does it fall back to the created Recipe subfolder.
                DirectoryInfo dir = new DirectoryInfo(ProjectPath);
                if (dir.Parent != null)
                {
                    return Path.Combine(dir.Parent.FullName, "Projetos");
                }

                return CreateSubFolder(ProjectPath, DOC_DIRECTORY_RECIPE);
            }
        }
        #endregion
        #endregion

        #region Projeto
        public static string AppendProjectPath(string fileName)
        {
            // ProjectPath is "" when unset, so the name is then returned almost as given.
            return FormPath(ProjectPath, fileName);
        }

        public static string Project
        {
            get
            {
                // No project name means no project file; "" is returned rather than a bare
                // extension.
                if (String.IsNullOrEmpty(_projectFile))
                    return "";

                // "C:\P\" and "Plant" give "C:\P\Plant.prj".
                return AppendProjectPath(_projectFile) + (PROJECT_EXT.StartsWith(".") ? PROJECT_EXT : "." + PROJECT_EXT);
            }

            set
            {
                // Splits a full project file path: "C:\P\Plant.prj" stores "Plant" as the name and
                // "C:\P\" as the folder.
                _projectFile = GetNameFromPath(value);
                _projectPath = GetFolderFromPath(value);
            }
        }

        public static string ProjectFile
        {
            get
            {
                if (_projectFile == null)
                {
                    return "";
                }
                return _projectFile;
            }
            set
            {
                // Sets the name only; ProjectPath and every derived path keep their folder.
                _projectFile = value;
            }
        }

        public static string ProjectPath
        {
            get
            {
                if (_projectPath == null)
                {
                    return "";
                }
                return _projectPath;
            }
            set
            {
                _projectPath = value;
            }
        }

        public static string ABLogFile
        {
            get
            {
                return AppendInstallPath("driver_ab.log");
            }
        }

        public static string ProjectInfoPath
        {
            get
            {
                // Reads the raw field, so before any project folder is set Path.Combine receives
                // null and throws ArgumentNullException instead of using "".
                return Path.Combine(_projectPath, "ProjectInfo.proj");
            }
        }
        #endregion

        #region validacao de nome

        /// <summary>
        /// The first character may be anything except a digit, even a space, and the rest must be
        /// word characters, '.' or '-'. "Main-1.v2" passes; "9Main" and "" fail.
        /// </summary>
        public static bool verifyDocName(string sDocName)
        {
            string pattern = @"^[^0-9][\w.-]*$";
            return Regex.IsMatch(sDocName, pattern);
        }

        public static string getValidEditorName(string sEditorName)
        {
            // Only spaces are replaced: "My Editor" gives "My_Editor".
            return sEditorName.Replace(' ', '_');
        }
        #endregion

        /// <summary>
        /// Rewrites the list in place, keeping the text after the last '/' or '\'. "Sub\Main" gives
        /// "Main". A separator at index 0 is left in place, since only positions above 0 are cut.
        /// </summary>
        public static void GetNameWithoutFolders(IList<string> docs)
        {
            int m = 0;
            for (int i = 0; i < docs.Count<string>(); i++)
            {
                m = Math.Max(docs[i].LastIndexOf("/"), docs[i].LastIndexOf(@"\"));

                if (m > 0)
                {
                    docs[i] = docs[i].Substring(m, docs[i].Length - m);

                    docs[i] = docs[i].Replace(@"\", "");
                    docs[i] = docs[i].Replace("/", "");
                }
            }
        }

        /// <summary>
        /// Recurses into subfolders before listing the current folder's files. Only bare names are
        /// added, so equal names in different folders appear more than once. extension is a search
        /// pattern such as "*.script".
        /// </summary>
        public static void GetDocuments(string path, IList<string> serviceNames, string extension)
        {
            foreach (string dir in GetDirectories(path))
            {
                GetDocuments(dir, serviceNames, extension);
            }

            foreach (string file in GetFiles(path, extension))
            {
                serviceNames.Add(Paths.GetNameFromPath(file));
            }
        }

        /// <summary>
        /// Clears and drops the list so the next GetServiceNames scans the Service folder again.
        /// </summary>
        public static void CleanServiceCache()
        {
            if (_serviceNames != null)
            {
                _serviceNames.Clear();
                _serviceNames = null;
            }
        }

        public static void ResetCache()
        {
            Paths.CleanServiceCache();
            // Also resets the compiler's cached assemblies, so service names and compiled code are
            // rebuilt together.
            LogicalCompiler.ResetCacheAssemblies();
        }

        /// <summary>
        /// Scans the Service folder once and keeps returning the same list object. Changes a caller
        /// makes to it persist until CleanServiceCache.
        /// </summary>
        public static List<string> GetServiceNames()
        {
            if (_serviceNames == null)
            {
                _serviceNames = new List<string>();

                GetDocuments(Paths.ServicePath, _serviceNames, "*." + Paths.FILE_EXTENSION_SERVICE);
            }

            return _serviceNames;
        }

        /// <summary>
        /// Subfolders are processed before files, and each name carries its relative folder. With
        /// "Sub\Main.gra" and "Top.gra" under path and an empty subFolderPath, the list gets
        /// "Sub\Main" and then "Top". Prefixes are joined with the platform separator.
        /// </summary>
        public static void GetDocumentsWithSubFolders(string path, IList<string> docsNames, string extension, string subFolderPath)
        {
            string[] folders = null;
            string[] files = null;

            if (docsNames == null)
                docsNames = new List<string>();

            folders = GetDirectories(path);
            if (folders != null)
            {
                foreach (string folder in folders)
                {
                    string[] args;
                    // The last segment of the folder path is its own name, split on '/' when
                    // present and on '\' otherwise.
                    if (folder.Contains('/'))
                        args = folder.Split('/');
                    else
                        args = folder.Split('\\');

                    GetDocumentsWithSubFolders(folder, docsNames, extension, (subFolderPath != "" ? subFolderPath + Path.DirectorySeparatorChar : "") + args[args.Length - 1]);
                }
            }

            files = GetFiles(path, extension);

            if (files != null)
            {
                foreach (string fileFullName in files)
                {
                    docsNames.Add((subFolderPath != "" ? subFolderPath + Path.DirectorySeparatorChar : "") + GetNameFromPath(fileFullName));
                }
            }
        }

        /// <summary>
        /// Depth-first search by exact, case-sensitive name; the first match wins, and "" means not
        /// found or no such folder. Every directory is searched into, whatever its other
        /// attributes, except a link (reparse point), so a link loop cannot recurse forever.
        /// </summary>
        public static string FindFileInSubFolder(string pathFolder, string fileName)
        {
            string resultPath = "";
            DirectoryInfo folder;
            FileSystemInfo[] paths;

            folder = new DirectoryInfo(pathFolder);
            if (!folder.Exists)
            {
                return "";
            }

            paths = folder.GetFileSystemInfos();

            for (var i = 0; i < paths.Length; i++)
            {
                FileSystemInfo info = paths[i];
                // Names are compared before the directory check, so a folder whose name equals
                // fileName is returned as well.
                if (fileName == info.Name)
                {
                    resultPath = info.FullName;
                    break;
                }

                if ((info.Attributes & (FileAttributes.Directory | FileAttributes.ReparsePoint)) == FileAttributes.Directory)
                {
                    resultPath = FindFileInSubFolder(info.FullName, fileName);

                    if (!string.IsNullOrEmpty(resultPath))
                        break;
                }
            }

            return resultPath;
        }

        #region Path do tipo GET
        /// <summary>
        /// Obtém uma stream para interação com o arquivo desejado, sendo em servidor local ou remoto.
        /// </summary>
        /// <param name="path">Caminho do arquivo</param>
        /// <param name="mode">Modo em que o arquivo deve ser aberto</param>
        /// <returns></returns>
        public static Stream GetStream(string path, FileMode mode)
        {
            // The path taken depends on the mode. Outside remote mode a plain FileStream is
            // opened. A remote viewer opens a local mirror copy of graphics, template and language
            // files when it exists. Everything else goes through an RStream over the file service
            // client.
            Stream fs = null;

            try
            {
                if (!RuntimeConfiguration.Program.IsRemote)
                {
                    fs = new FileStream(path, mode);
                    return fs;
                }

                if (RuntimeConfiguration.Program.IsRemoteViewer)
                {
                    string extension = Path.GetExtension(path);
                    if (_remoteExtensions.Contains(extension))
                    {
                        // GetRemotePath returns null for paths outside the project; the given path
                        // itself is then tried locally.
                        string remotePath = Paths.GetRemotePath(path);

                        if (string.IsNullOrEmpty(remotePath))
                            remotePath = path;

                        if (!string.IsNullOrEmpty(remotePath) && File.Exists(remotePath))
                        {
                            fs = new FileStream(remotePath, mode);
                            return fs;
                        }
                    }
                }

                // An existing client is closed and replaced before creating the RStream, so the
                // stream uses a new connection.
                if (fileServiceClient != null)
                {
                    FinalizeClient();
                    InitializeClient();
                }

                fs = new RStream(path, fileServiceClient, false);
                return fs;
            }
            catch (IOException ioex)
            {
                // Only a sharing violation is retried, recognised by the message ending in English
                // or Portuguese. It waits 100 ms and tries once more, and a second failure is
                // rethrown. Other IOExceptions are rethrown at once.
                if (ioex.Message != null && (ioex.Message.EndsWith("another process.") || ioex.Message.EndsWith("outro processo.")))
                {
                    try
                    {
                        Thread.Sleep(100);
                        if (!ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                        {
                            fs = new FileStream(path, mode);
                            return fs;
                        }

                        if (fileServiceClient != null)
                        {
                            FinalizeClient();
                            InitializeClient();
                        }

                        fs = new RStream(path, fileServiceClient, false);
                        return fs;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Obtém uma stream para interação com o arquivo desejado, sendo em servidor local ou remoto.
        /// </summary>
        /// <param name="path">Caminho do arquivo</param>
        /// <param name="mode">Modo em que o arquivo deve ser aberto</param>
        /// <param name="access">acesso em que o arquivo deve ser aberto</param>
        /// <returns></returns>
        public static Stream GetStream(string path, FileMode mode, FileAccess access, bool isImageStream = false, bool reuseImgStream = true)
        {
            // Unlike the two-argument form, this has no retry. Locally it returns null when Exists
            // reports the file missing, so callers must check for null.
            Stream fs = null;
            if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
            {
                if (reuseImgStream)
                {
                    // A cached image stream is returned first when reuse is allowed, skipping any
                    // new remote request.
                    RStream.VerifyImagesCache(path, out fs);
                    if (fs != null) return fs;
                }

                if (!RuntimeConfiguration.Program.IsRemoteViewer)
                {
                    return new RStream(path, fileServiceClient, isImageStream);
                }

                if (string.IsNullOrEmpty(path))
                {
                    return new RStream(path, fileServiceClient, isImageStream);
                }

                // For a remote viewer, images under the project Images folder are opened from the
                // local mirror when present. Reading ImagesPath creates that folder.
                if (path.StartsWith(ImagesPath))
                {
                    var relativeImgPath = path.Substring(ImagesPath.Length);

                    var remoteImgPath = Path.Combine(RemoteImagesPath, relativeImgPath);

                    if (File.Exists(remoteImgPath))
                    {
                        return new FileStream(remoteImgPath, mode, access);
                    }
                }

                return new RStream(path, fileServiceClient, isImageStream);
            }
            else
            {
                if (!Exists(path))
                {
                    return null;
                }

                return new FileStream(path, mode, access);
            }
        }

        /// <summary>
        /// Maps a path under the project Graphics, Images, Language or FunctionLibrary folder to
        /// the same relative path in the remote mirror and checks that file. Example:
        /// "C:\P\Graphics\Main.gra" becomes RemoteGraphicsPath plus "Main.gra". The folders are
        /// tried in that order, and each read creates the folder. Paths under none of them give
        /// false.
        /// </summary>
        public static bool ExistLocalViewer(string path)
        {
            string relativePath;
            bool exists;

            if (path.StartsWith(GraphicsPath))
            {
                relativePath = path.Substring(GraphicsPath.Length);
                relativePath = Path.Combine(RemoteGraphicsPath, relativePath);
            }
            else if (path.StartsWith(ImagesPath))
            {
                relativePath = path.Substring(ImagesPath.Length);
                relativePath = Path.Combine(RemoteImagesPath, relativePath);
            }
            else if (path.StartsWith(LanaguagePath))
            {
                relativePath = path.Substring(LanaguagePath.Length);
                relativePath = Path.Combine(RemoteLanguagePath, relativePath);
            }
            else if (path.StartsWith(FunctionLibraryPath))
            {
                relativePath = path.Substring(FunctionLibraryPath.Length);
                relativePath = Path.Combine(RemoteFunctionLibraryPath, relativePath);
            }
            else
            {
                relativePath = null;
            }

            if (relativePath == null)
            {
                exists = false;
            }
            else
            {
                exists = File.Exists(relativePath);
            }

            return exists;
        }

        /// <summary>
        /// Retorna o caminho de um diretório atraves do path informado
        /// </summary>
        /// <param name="path">caminho desejado</param>
        /// <returns>Array de strings contendo o caminho dos diretórios existentes no path informado</returns>
        public static string[] GetDirectories(string path)
        {
            string[] files = { };
            try
            {
                // The server is asked only in runtime remote mode; a remote program that is not
                // the runtime reads the local disk.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                {
                    InitializeClient();
                    files = fileServiceClient.GetDirectories(path);
                }
                else
                {
                    if (!Directory.Exists(path))
                    {
                        files = new string[0];
                    }
                    else
                    {
                        files = Directory.GetDirectories(path);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(StringTable.GetDirectoriesError, path, e.Message));
                files = new string[0];
            }

            return files;
        }

        /// <summary>
        /// Retorna a lista de caminhos de arquivos existentes no caminho desejado
        /// </summary>
        /// <param name="path">Caminho desejado para visualização dos arquivos.</param>
        /// <param name="extension">Extensão usada de filtro na busca.</param>
        /// <returns>Array de arquivos que atendem a filtragem passada por parametros</returns>
        public static string[] GetFiles(string path, string extension)
        {
            string[] files = { };
            try
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                {
                    InitializeClient();
                    files = fileServiceClient.GetFiles(path, extension);
                }
                else
                {
                    if (!Directory.Exists(path))
                    {
                        files = new string[0];
                    }
                    else
                    {
                        // extension is a search pattern such as "*.gra", passed straight to
                        // Directory.GetFiles.
                        files = Directory.GetFiles(path, extension);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(StringTable.GetDirectoriesError, path, e.Message));
                files = new string[0];
            }

            return files;
        }

        /// <summary>
        /// Retorna a lista de caminhos de arquivos existentes no caminho desejado
        /// </summary>
        /// <param name="path">Caminho desejado para visualização dos arquivos.</param>
        /// <param name="extension">Extensão usada de filtro na busca.</param>
        /// <returns>Array de arquivos que atendem a filtragem passada por parametros</returns>
        public static string[] GetFiles(string path, string extension, SearchOption options)
        {
            string[] files = { };
            try
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                {
                    InitializeClient();
                    files = fileServiceClient.GetFiles(path, extension, options);
                }
                else
                {
                    // There is no existence check here; a missing folder throws
                    // DirectoryNotFoundException, which the catch below turns into a logged
                    // warning and an empty array.
                    files = Directory.GetFiles(path, extension, options);
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(StringTable.GetDirectoriesError, path, e.Message));
                files = new string[0];
            }

            return files;
        }

        /// <summary>
        /// Verifica se um determinado caminho existe, tanto em ambiente local, como remoto.
        /// </summary>
        /// <param name="path">Caminho a ser verificado</param>
        /// <returns>Retorna se o caminho/arquivo exite ou nao</returns>
        public static bool Exists(string path)
        {
            // Outside the runtime this is a direct File.Exists with no caching. In the runtime the
            // local viewer mirror is checked first, then the cache, then the disk or the server.
            // CheckCache cannot tell a cached false from a miss, so only true answers are served
            // from cache: a missing file is checked again on every call.
            bool result = false;

            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                result = File.Exists(path);
                return result;
            }

            if (Paths.ExistLocalViewer(path))
                return true;

            if (CheckCache(path, out result))
            {
                return result;
            }

            if (!RuntimeConfiguration.Program.IsRemote)
            {
                result = File.Exists(path);
            }
            else
            {
                InitializeClient();
                result = Paths.fileServiceClient.Exists(path);
            }

            if (_directoryFileCache == null)
            {
                _directoryFileCache = new Dictionary<string, CacheEntry>();
            }

            // The key check, the start of the sweep task and the insert all happen under the
            // dictionary lock. Two threads therefore cannot add the same key, which would throw,
            // or both start a sweep.
            lock (_directoryFileCache)
            {
                if (!_directoryFileCache.ContainsKey(path.ToUpper()))
                {
                    if (tokenSource == null)
                    {
                        tokenSource = new CancellationTokenSource();

                        var action = new Action(CheckCacheTime);
                        Task.Run(action, tokenSource.Token);
                    }

                    // Entries are stored only when absent and never refreshed. Expired ones are
                    // removed only by the sweep, which runs every 60 s, so a true answer can be
                    // served for up to about two minutes after it was stored.
                    _directoryFileCache.Add(path.ToUpper(), new CacheEntry(result, DateTime.Now + _cacheTime));
                }
            }
            return result;
        }

        public static bool DirectoryExists(string path)
        {
            bool result = false;

            // Follows the same flow and caching as Exists, minus the local viewer check;
            // CreateSubFolder relies on this to decide whether to create a folder.
            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                result = Directory.Exists(path);
                return result;
            }

            if (CheckCache(path, out result))
            {
                return result;
            }

            if (RuntimeConfiguration.Program.IsRemote)
            {
                InitializeClient();
                result = fileServiceClient.DirectoryExists(path);
            }
            else
            {
                result = Directory.Exists(path);
            }

            if (_directoryFileCache == null)
            {
                _directoryFileCache = new Dictionary<string, CacheEntry>();
            }

            lock (_directoryFileCache)
            {
                if (!_directoryFileCache.ContainsKey(path.ToUpper()))
                {
                    if (tokenSource == null)
                    {
                        tokenSource = new CancellationTokenSource();

                        var tS = new Action(CheckCacheTime);
                        Task.Run(tS, tokenSource.Token);
                    }

                    _directoryFileCache.Add(path.ToUpper(), new CacheEntry(result, DateTime.Now + _cacheTime));
                }
            }

            return result;
        }
        #endregion

        public static int? RedundancyServerPort
        {
            get
            {
                return _redundancyServerPort;
            }
            set
            {
                _redundancyServerPort = value;
            }
        }

        public static string RedundancyProjectPath
        {
            get
            {
                if (!string.IsNullOrEmpty(_redundancyProjectPath))
                {
                    return _redundancyProjectPath;
                }
                // Falls back to the project folder plus bare project name when no redundancy path
                // has been set.
                return DefaultProjectPath;
            }
            set
            {
                _redundancyProjectPath = value;
            }
        }

        public static string RedundancyLoggerPath
        {
            get
            {
                if (string.IsNullOrEmpty(_loggerPath))
                {
                    return DefaultLoggerPath;
                }
                return _loggerPath;
            }
            set
            {
                // Compared with the effective value, so assigning DefaultLoggerPath while unset
                // leaves the field empty and the path keeps following ProjectPath.
                if (value == RedundancyLoggerPath)
                    return;

                _loggerPath = value;
            }
        }

        /// <summary>
        /// NetControlPath - caminho para arquivo dos controles .net.
        /// </summary>
        public static string NetControlPath
        {
            get
            {
                // Plain concatenation relies on GraphicsPath ending with a separator:
                // "C:\P\Graphics\" gives "C:\P\Graphics\Imported .Net Controls". This folder is
                // not created, and with no project only the folder name is returned.
                return GraphicsPath + ImportedControlsFolder;
            }
        }

        public const string ImportedControlsFolder = @"Imported .Net Controls";

        public static string RemoveDiacritics(string text)
        {
            string normalized;
            StringBuilder sb;
            int i;
            char c;

            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // FormD splits accented letters into a base letter plus combining marks. The marks are
            // dropped, and FormC recomposes what remains: "ação" gives "acao". Null and "" give
            // "".
            normalized = text.Normalize(NormalizationForm.FormD);
            sb = new StringBuilder();

            for (i = 0; i < normalized.Length; i++)
            {
                c = normalized[i];

                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                {
                    continue;
                }
                sb.Append(c);
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string ConverterImageWebPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return "";

            var dir = Path.GetDirectoryName(path);
            // The file name keeps only ASCII letters, digits, '.', '_', space, parentheses and
            // '-'. "C:\P\Images\Logo ção.png" with ProjectPath "C:\P\" gives "Images\Logo o.png".
            var name = Regex.Replace(Path.GetFileName(path), @"[^a-zA-Z0-9._ ()-]", "");

            return dir.Replace(ProjectPath, "") + Path.DirectorySeparatorChar + name;
        }

        /// <summary>
        /// Returns the cached value, or false when the path is absent. Callers treat true as a
        /// cache hit and false as "ask again". If the sweep removes the key between ContainsKey and
        /// the indexer, the KeyNotFoundException is caught and reported as false.
        /// </summary>
        private static bool CheckCache(object path, out bool exists)
        {
            exists = false;
            try
            {
                if (_directoryFileCache != null)
                {
                    if (_directoryFileCache.ContainsKey(((string)path).ToUpper()))
                    {
                        exists = _directoryFileCache[((string)path).ToUpper()].Value;
                    }
                }

            }
            catch (Exception)
            {
                exists = false;
            }

            return exists;
        }

        /// <summary>
        /// Procura no cache caminhos de pastas que já estão expirados, e os exclui do cache.
        /// </summary>
        private static void CheckCacheTime()
        {
            try
            {
                while (!ConfigSuite.RuntimeConfiguration.Program.AbortAllGraphicsThreads)
                {
                    if (tokenSource != null)
                    {
                        var token = tokenSource.Token;

                        if (token.IsCancellationRequested)
                        {
                            // Throwing here lands in the OperationCanceledException handler, which
                            // clears tokenSource so the next cache insert can start a fresh sweep.
                            token.ThrowIfCancellationRequested();
                        }
                    }

                    if (_directoryFileCache == null)
                    {
                        _directoryFileCache = new Dictionary<string, CacheEntry>();
                    }

                    // The dictionary is held in a local so that Monitor.Exit releases the same
                    // object that was locked, even if another thread replaces the field meanwhile.
                    var cache = _directoryFileCache;
                    bool lockTaken = false;

                    try
                    {
                        System.Threading.Monitor.Enter(cache, ref lockTaken);
                        // Keys are copied first because removing entries while enumerating the
                        // dictionary's own Keys would throw.
                        var keys = new List<string>(_directoryFileCache.Keys);
                        int i;

                        for (i = keys.Count - 1; i > -1; i--)
                        {
                            var key = keys[i];

                            if (_directoryFileCache[key].Expiration < DateTime.Now)
                            {
                                _directoryFileCache.Remove(key);
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken) System.Threading.Monitor.Exit(cache);
                    }

                    Thread.Sleep(60000);
                }
            }
            catch (OperationCanceledException)
            {
                tokenSource = null;
            }
            catch
            {

            }
        }

        public static void FinalizeCacheThread()
        {
            // Sets the same flag the sweep loop tests, so the loop ends at its next check even if
            // the cancellation is not observed; the flag stays set afterwards.
            ConfigSuite.RuntimeConfiguration.Program.AbortAllGraphicsThreads = true;

            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

            if (_directoryFileCache != null)
            {
                // Dropping the dictionary empties the cache at once; Exists and DirectoryExists
                // create a new one on their next call.
                _directoryFileCache.Clear();
                _directoryFileCache = null;
            }
        }

        /// <summary>
        /// Recupera um path relativo path relativo para um path do servidor SmartView
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetRemotePath(string path)
        {
            // Only paths under ProjectPath are mapped; the rest of the path is placed under
            // RemoteProjectsPath and the project name. Example: "C:\P\Graphics\Main.gra" with
            // ProjectPath "C:\P\" and ProjectFile "Plant" gives the Projects root plus
            // "Plant\Graphics\Main.gra". Other paths give null.
            if (path.StartsWith(ProjectPath))
            {
                path = path.Substring(ProjectPath.Length);
                path = Path.Combine(RemoteProjectsPath, ProjectFile, path);
            }
            else
            {
                return null;
            }

            return path;
        }

        /// <summary>
        /// Retorna nome dos diretórios e arquivos do diretório especificado.
        /// </summary>
        /// <param name="dirPath">String contendo o caminho desejado.</param>
        /// <param name="showFiles">Lógico que indica se deseja-se recuperar também os nomes dos arquivos</param>
        /// <param name="topNode">Caminho anterior do diretório passado como parametro.</param>
        /// <param name="extensions">Filtro por extensões de arquivo (indicar extensão com '.' no início).</param>
        /// <returns>Um MapField contendo o nome de todos os diretórios existentes no caminho informado e, se displayfiles=true, retornará também os nomes dos arquivos existentes no caminho.</returns>
        public static Google.Protobuf.Collections.MapField<string, bool> GetNodeNames(string dirPath, bool showFiles, ref string topNode, string[] extensions)
        {
            // An empty dirPath means the top level. On Windows the fixed drives are listed, with
            // names such as "C:\" marked true, and topNode becomes "My Computer"; elsewhere
            // topNode becomes "/" and the map stays empty. Otherwise full paths are added: folders
            // true, files false. File system errors are not caught.
            MapField<string, bool> nodeNames = new MapField<string, bool>();
            string[] sSubDirs;
            string[] sSubFiles;

            if (string.IsNullOrEmpty(dirPath))
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    topNode = "My Computer";
                    foreach (System.IO.DriveInfo di in DriveInfo.GetDrives())
                    {
                        if (di.DriveType == DriveType.Fixed)
                        {
                            nodeNames.Add(di.Name, true);
                        }
                    }
                }
                else
                {
                    topNode = @"/";
                }
            }
            else
            {
                topNode = "";
                //Files and folders
                sSubDirs = Directory.GetDirectories(dirPath, "*");

                if (sSubDirs != null)
                {
                    foreach (string sDir in sSubDirs)
                    {
                        nodeNames.Add(sDir, true);
                    }
                }

                if (showFiles)
                {
                    // Each extension is expected once. Listing the same extension twice makes
                    // MapField.Add throw on a key it already holds.
                    if (extensions != null && extensions.Length > 0)
                    {
                        foreach (string sExtension in extensions)
                        {
                            if (!string.IsNullOrEmpty(sExtension))
                            {
                                // Extensions are given with their dot, so ".gra" becomes the
                                // pattern "*.gra".
                                sSubFiles = Directory.GetFiles(dirPath, "*" + sExtension);

                                foreach (string sFile in sSubFiles)
                                {
                                    nodeNames.Add(sFile, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        sSubFiles = Directory.GetFiles(dirPath);
                        foreach (string sFile in sSubFiles)
                        {
                            nodeNames.Add(sFile, false);
                        }
                    }
                }
            }

            return nodeNames;
        }

        /// <summary>
        /// Retorna nome dos diretórios e arquivos do diretório especificado.
        /// </summary>
        /// <param name="dirPath">String contendo o caminho desejado.</param>
        /// <param name="showFiles">Lógico que indica se deseja-se recuperar também os nomes dos arquivos</param>
        /// <param name="topNode">Caminho anterior do diretório passado como parametro.</param>
        /// <param name="extension">Filtro por extensões de arquivo (indicar extensão com '.' no início).</param>
        /// <returns>Um MapField contendo o nome de todos os diretórios existentes no caminho informado e, se displayfiles=true, retornará também os nomes dos arquivos existentes no caminho.</returns>
        /// 
        public static Google.Protobuf.Collections.MapField<string, bool> GetNodeNames(string dirPath, bool showFiles, ref string topNode, string extension)
        {
            // A null or empty extension becomes a null array, which lists every file.
            return GetNodeNames(dirPath, showFiles, ref topNode, string.IsNullOrEmpty(extension) ? null : new string[] { extension });
        }

        /// <summary>
        /// Immutable pair of a cached existence answer and the time after which the sweep may
        /// remove it.
        /// </summary>
        private sealed class CacheEntry
        {
            public CacheEntry(bool value, DateTime expiration)
            {
                Value = value;
                Expiration = expiration;
            }

            public bool Value { get; }

            public DateTime Expiration { get; }
        }
    }
}
