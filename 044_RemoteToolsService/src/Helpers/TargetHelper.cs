/*
 * Gathers host details and drives a silent install on the local machine. Install works out the OS
 * architecture and builds quoted paths to prerequisite installers under the RemoteInstaller folder
 * beside the running assembly. It optionally runs those installers, then runs the MSI package.
 * Commands go to a hidden cmd.exe through redirected standard input, so the code never reads exit
 * codes; it paces itself with sleeps and, for the MSI, by polling its log for a result line. Both
 * install paths write logs into an InstallLogs folder next to the assembly, and GetLogs later
 * copies every file there into a protobuf map keyed by file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.Protobuf;
using Google.Protobuf.Collections;
using System.Reflection;
using System.Threading;
using Console = System.Console;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RemoteToolsService.Helpers
{
    public class TargetHelper
    {
        public static string GetPlatformInfo()
        {
            // Builds newline-separated "Label: value" lines from Environment. If
            // Environment.Version is null, the ?. operator leaves the runtime version line empty
            // after its colon.
            string str = "";
            str = str + "User Name: " + Environment.UserName + "\n";
            str = str + "User Domain Name: " + Environment.UserDomainName + "\n";
            str = str + "Machine Name: " + Environment.MachineName + "\n";
            OperatingSystem oSVersion = Environment.OSVersion;
            str = str + "Operating System Platform: " + oSVersion.Platform.ToString() + "\n";
            string str2 = str;
            string str3 = "Operating System Version: ";
            oSVersion = Environment.OSVersion;
            str = str2 + str3 + oSVersion.VersionString + "\n";
            str = str + "Version: " + Environment.Version?.ToString() + "\n";
            return str;
        }

        // Get the path to the RemoteInstaller Folder

        private static string GetRemoteInstallerFolder()
        {
            // Returns the directory of the executing assembly's file. When that comes back null or
            // empty, it falls back to the relative name "RemoteInstaller", which later path joins
            // resolve against the process working directory.
            string result = string.Empty;
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            if (executingAssembly != null)
            {
                result = Path.GetDirectoryName(executingAssembly.Location);
                if (string.IsNullOrEmpty(result))
                {
                    return "RemoteInstaller";
                }
            }

            return result;
        }


        //Execute the QUAMELIN SmartView Msi file we placed under RemoteInstaller folder

        public static int Install(bool includePrerequisites) {
            // Stays 0 on every path, so callers learn about installer success or failure only from
            // the log files.
            int result = 0;

            // Install Windows Desktop Runtime 6.0.36
            string windowsDesktopFile = null; 
            string RemoteInstallerFolder = GetRemoteInstallerFolder();
            string arch = null;

            // detect the windows version it is running on
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // The architecture picks both the prerequisite folder suffix and the file names.
                // For example, 64-bit Windows gives "x64", so the redist entry ends in
                // "VC_redist_x64\VC_redist.x64.exe".
                if (Environment.Is64BitOperatingSystem)
                {
                    arch = "x64";
                }
                else
                {
                    arch = "x86";
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                arch = "linux";
            }

            // detect the prerequisites folder to use based on os architecture
            if (!string.IsNullOrEmpty(arch))
            {
                // Left null when arch is empty, that is, on a platform that is neither Windows nor
                // Linux.
                windowsDesktopFile = $"{RemoteInstallerFolder}{Path.DirectorySeparatorChar}RemoteInstaller{Path.DirectorySeparatorChar}3. QUAMELIN SmartView Pre-requisites_WindowsdesktopRuntime_{arch}";

            }

            // Install VC_redist
            string VC_redistFile = $"VC_redist.{arch}.exe";
            string RemoteInstallerVC_redistFile = $"{RemoteInstallerFolder}{Path.DirectorySeparatorChar}RemoteInstaller{Path.DirectorySeparatorChar}4. QUAMELIN SmartView Pre-requisites_VC_redist_{arch}";


            // The keys double as log file names in ExecuteExeSilent, for example
            // windowsDesktop.log and redist.log. Each value is a whole exe path wrapped in double
            // quotes, so the spaces in the folder names survive cmd.exe parsing.
            Dictionary<string, string> commandDict
                = new Dictionary<string, string>()
                    {
                        { "windowsDesktop", $"{"\"" + windowsDesktopFile + Path.DirectorySeparatorChar + $"windowsdesktop-runtime-6.0.36-win-{arch}.exe\""}" },
                        { "redist", $"{"\"" + RemoteInstallerVC_redistFile + Path.DirectorySeparatorChar + VC_redistFile + "\""}" }
                    };


            // Prerequisites run only when the caller asks for them and the architecture was
            // recognised.
            if (includePrerequisites && !string.IsNullOrEmpty(arch))
            {
                ExecuteExeSilent(commandDict);
            }

            // Gives the prerequisite installers, which were started without waiting, a fixed ten
            // seconds before the MSI runs. The pause happens even when prerequisites were skipped.
            Thread.Sleep(10000);

            ExecuteQuamelinSmartViewInstaller();

            return result;
        }

        /// <summary>
        /// Function to Execute binary silently
        /// </summary>
        /// <param name="commands">Dictionary with Exe path</param>
        public static void ExecuteExeSilent(Dictionary<string, string> commands)
        {
            // One hidden cmd.exe session receives every command through its standard input.
            // Redirecting standard input requires UseShellExecute to be false.
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = "cmd.exe";  // Specify exe name.
            start.RedirectStandardInput = true;
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            Process process = new Process();
            process.StartInfo = start;
            process.Start();

            string mainDirectory = GetRemoteInstallerFolder();
            // Shares this log folder with ExecuteQuamelinSmartViewInstaller and GetLogs; it is
            // created on first use.
            string folderForLogs = Path.Combine(mainDirectory, "InstallLogs");

            if (!Directory.Exists(folderForLogs))
                Directory.CreateDirectory(folderForLogs);

            foreach (KeyValuePair<string, string> command in commands)
            {
                // Full quoted path, so the log lands in folderForLogs whatever the cmd.exe working
                // directory is.
                string logName = "\"" + Path.Combine(folderForLogs, command.Key + ".log") + "\"";
                string switches = " /quiet /norestart /log " + logName;

                // With the key "redist", this gives the quoted exe path followed by /quiet
                // /norestart /log and the quoted path InstallLogs\redist.log.
                string cmd = command.Value + switches;
                
                process.StandardInput.WriteLine(cmd);
                
                // Spaces out the writes by five seconds each. The method then returns without
                // waiting for cmd.exe or any installer to exit.
                System.Threading.Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Function to install QUAMELIN SmartView Server
        /// </summary>
        public static void ExecuteQuamelinSmartViewInstaller()
        {
            // Install QUAMELIN SmartView Msi

            Console.WriteLine("Installing QUAMELIN SmartView");

            ProcessStartInfo start = new ProcessStartInfo
            {
                FileName = "cmd.exe",    // Specify exe name.
                RedirectStandardInput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            string fileNameForLogs = "QuamelinSmartView.log";

            Process process = new Process
            {
                StartInfo = start
            };
            process.Start();

            string RemoteInstallerFolder = GetRemoteInstallerFolder();

            string folderForLogs = Path.Combine(RemoteInstallerFolder, "InstallLogs");

            if (!Directory.Exists(folderForLogs))
                Directory.CreateDirectory(folderForLogs);

            // The wait loops below treat this file's existence and its contents as the outcome of
            // this run. An old log must therefore be removed first, or the loops would stop early
            // on a previous result.
            string logFile = Path.Combine(folderForLogs, fileNameForLogs);

            if (File.Exists(logFile))
                File.Delete(logFile);

            // Full quoted path handed to msiexec, so it matches logFile whatever the cmd.exe
            // working directory is.
            string LogFile = "\"" + logFile + "\"";


            // Runs package.msi from the RemoteInstaller subfolder, quoted because the path may
            // contain spaces, with quiet, no-restart and logging switches.
            string cmd = "\"" + RemoteInstallerFolder + Path.DirectorySeparatorChar.ToString() + "RemoteInstaller" + Path.DirectorySeparatorChar.ToString()
                + "package.msi\" /quiet /norestart /l " + LogFile;

            process.StandardInput.WriteLine(cmd);

            bool verification = true;
            FileStream fs;

            int x = 0;
            // Checks for the log five times with four five-second sleeps between them, about
            // twenty seconds in all. If the log never appears, the method returns without printing
            // the finishing message.
            while (!File.Exists(logFile))
            {
                if (x > 3)
                    return;

                Thread.Sleep(5000);
                x++;
            }

            // Polls once a second until the installer's result line for the package appears: the
            // success line, or the failure line that a failed or cancelled install writes instead
            // (the log holds this one package's run).
            while (verification)
            {
                // FileShare.ReadWrite lets this read succeed while the installer still holds the
                // log open for writing. Each pass rereads the whole file from the start.
                using (fs = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    StreamReader reader = new StreamReader(fs);
                    string content = reader.ReadToEnd();

                    if (content.Contains("Product: QUAMELIN SmartView -- Installation completed successfully.")
                        || content.Contains(" -- Installation failed."))
                        verification = false;
                    else
                        Thread.Sleep(1000);
                }
            }

            Console.WriteLine("Finished installing QUAMELIN SmartView");
        }

        // Get QUAMELIN SmartView Install logs

        public static int GetLogs(MapField<string, ByteString> dicLogs)
        {
            // Return codes are 0 when logs were copied, 1 when the InstallLogs folder is missing,
            // 2 when it holds no files, and -1 for any exception. Entries added before an
            // exception stay in dicLogs.
            int retval = 0;
            try
            {
                string exePath = GetRemoteInstallerFolder();
                exePath = Path.Combine(exePath, "InstallLogs");

                if (!Directory.Exists(exePath))
                {
                    retval = 1;
                }
                else
                {
                    string[] logsFolder = Directory.GetFiles(exePath);
                    if (logsFolder != null && logsFolder.Length > 0)
                    {
                        foreach (var log in logsFolder)
                        {
                            var bytesLog = File.ReadAllBytes(log);
                            FileInfo fileInfo = new FileInfo(log);
                            // Copies each whole file into the map as bytes. MapField.Add throws on
                            // a key already present, and the catch below turns that into -1.
                            dicLogs.Add((fileInfo.Name + "." + fileInfo.Extension), ByteString.CopyFrom(bytesLog));
                        }

                        retval = 0;
                    }
                    else
                    {
                        return 2;
                    }
                }
            }
            catch
            {
                retval = -1;
            }
            return retval;

        }
    }
}
