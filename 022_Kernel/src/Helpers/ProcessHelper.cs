/*
 * Finds and stops processes, checks whether the current process has administrator rights, and
 * restarts it elevated when needed. HasPermissionToRun ties these together: it asks
 * IsCurrentProcessAdmin, reads an optional XML setting, and calls RelaunchAsAdministrator. That
 * method takes a Windows path (shell "runas") or a Linux path (pkexec inside a terminal), each
 * building its own quoted argument string. StopRuntime works on its own, holding a lock shared
 * with Program while it re-enables the task manager, ensures explorer runs, and closes the RunTime
 * process, killing it after a bounded wait.
 */
using ConfigSuite.RuntimeConfiguration;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Security.Principal;
using Kernel.Security;

namespace Kernel.Helpers
{
    //This is a Lib to interact with Process on machine
    public class ProcessHelper
    {
        /// <summary>
        /// Is Process Runing
        /// </summary>
        /// <param name="processName">Process Name to Verify</param>
        /// <returns>True/False - is Running</returns>
        public static bool IsProcessRuning(string processName)
        {
            foreach (var processo in System.Diagnostics.Process.GetProcesses())
            {
                // The match is a case-sensitive substring test, so "explorer" also matches any
                // process whose name merely contains it.
                if (processo.ProcessName.Contains(processName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stop RunTime.exe
        /// </summary>
        public static void StopRuntime()
        {
            try
            {
                System.Diagnostics.Process process = null;
                // Holding Program._processLock keeps this lookup and shutdown from interleaving
                // with other code that takes the same lock.
                lock (Program._processLock)
                {
                    var processes = System.Diagnostics.Process.GetProcessesByName("RunTime");
                    for (var i = 0; i < processes.Length; i++)
                    {
                        var current = processes[i];
                        // Only a live RunTime started from the install folder counts; if several
                        // match, the last one in the array is the one stopped.
                        if (!current.HasExited && current.MainModule.FileName.Equals(Paths.AppendInstallPath("RunTime.exe")))
                        {
                            process = current;
                        }
                    }

                    if (process != null)
                    {
                        //Enable task manager
                        SecurityHandler.EnableTaskSwitch(true);
                        SecurityHandler.EnableTaskManager(true);

                        //Restart explorer.exe
                        if (!IsProcessRuning("explorer"))
                        {
                            // Explorer is started only when no process name contains "explorer",
                            // so a running shell is not duplicated.
                            System.Diagnostics.Process.Start(System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "explorer.exe"));
                        }

                        //Stop process
                        process.CloseMainWindow();

                        // Closing the main window is a polite request; the loop then waits up to
                        // 10 × 200 ms, about 2 seconds, before Kill is used.
                        int tryToStop = 0;
                        //Wait process end
                        while (!process.HasExited && tryToStop < 10)
                        {
                            tryToStop++;
                            process.WaitForExit(200);
                        }

                        if (!process.HasExited)
                        {
                            process.Kill();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Check user is Administrator
        /// </summary>
        /// <param name="defaultAsAdmin">Specify result if any fails</param>
        /// <returns>Result flag</returns>
        public static bool IsCurrentProcessAdmin(bool defaultAsAdmin = false)
        {
            bool result = false;
            try
            {
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                {
                    // On Windows, the result comes from the built-in Administrators role check on
                    // the current identity.
                    result = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                {
                    result = LinuxHelper.IsCurrentProcessAdmin();
                }
                else
                {
                    // On an OS that is neither Windows nor Linux, the caller's default decides, as
                    // it does when any check throws.
                    result = defaultAsAdmin;
                }
            }
            catch
            {
                result = defaultAsAdmin;
            }
            return result;
        }

        /// <summary>
        /// Relaunch process as Administrator
        /// </summary>
        public static void RelaunchAsAdministrator(string[] args)
        {
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                // The string array is passed as object and cast back to string[] inside
                // BuildArguments.
                ProcessHelperWindows(args);
            }
            else
            {
                ProcessHelperLinux(args);
            }
        }

        private static void ProcessHelperWindows(object c)
        {
            var exeName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = exeName,
                UseShellExecute = true,
                Arguments = BuildArguments(c),
                Verb = "runas"
            };
            try
            {
                // With UseShellExecute and the "runas" verb, Windows shows its elevation prompt;
                // if the user declines, the exception is swallowed and nothing is started.
                System.Diagnostics.Process.Start(startInfo);
            }
            catch { }
        }
        private static void ProcessHelperLinux(string[] args)
        {
            //Get process path
            var exeName = Environment.ProcessPath;

            //Get terminal command && arguments
            var display = Environment.GetEnvironmentVariable("DISPLAY") ?? ":0";
            // pkexec does not carry the caller's environment over, so DISPLAY and XAUTHORITY are
            // passed explicitly through env. This lets the elevated program reach the user's X
            // display, defaulting to ":0" and ~/.Xauthority.
            var xauthority = Environment.GetEnvironmentVariable("XAUTHORITY") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".Xauthority");
            var argText = "";
            for (int i = 0; args != null && i < args.Length; i++)
            {
                argText += " " + QuoteForShell(args[i]);
            }
            // Every piece is single-quoted by QuoteForShell, so spaces or quotes in paths and
            // arguments survive the bash -c parsing.
            var tempExecuteCommand = $"pkexec env DISPLAY={QuoteForShell(display)} XAUTHORITY={QuoteForShell(xauthority)} {QuoteForShell(exeName)}{argText}";
            var terminal = LinuxHelper.GetTerminalCommand();

            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = terminal,
                Arguments = $"-- bash -c \"{tempExecuteCommand}; exec bash\"",
                UseShellExecute = false,
                RedirectStandardOutput = false,
                RedirectStandardError = false,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized,
                CreateNoWindow = true,
            };

            //Start process and wait to exit
            try
            {
                // WaitForExit blocks until the terminal process ends; the ?. skips the wait if
                // Start returns null.
                System.Diagnostics.Process.Start(startInfo)?.WaitForExit();
            }
            catch { }
        }

        private static string QuoteForShell(string value)
        {
            // A null value becomes ''. For example, it's becomes 'it'\''s', and double quotes are
            // backslash-escaped because the whole command is later wrapped in double quotes.
            return "'" + (value ?? "").Replace("'", "'\\''").Replace("\"", "\\\"") + "'";
        }

        private static string BuildArguments(object c)
        {
            var c1 = "";
            // The entries are rewritten in the caller's own array, not in a copy.
            var items = (string[])c;
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].Contains(" "))
                    {
                        // An argument containing a space, such as a b, becomes "a b", with inner
                        // double quotes backslash-escaped.
                        items[i] = $"\"{items[i].Replace("\"", "\\\"")}\"";
                    }
                    else if (items[i].Contains("\""))
                    {
                        // An argument without spaces but with a quote, such as x"y, becomes
                        // "x\"y"; all other arguments are left unchanged.
                        items[i] = $"\"{items[i].Replace("\"", "\\\"")}\"";
                    }
                }
                // A null array yields an empty argument string.
                c1 = string.Join(" ", items);
            }

            return c1;
        }

        /// <summary>
        /// Returns true only when the process already has administrator rights; otherwise it
        /// relaunches and ends this process. On Linux it always relaunches, ignoring the settings
        /// file.
        /// </summary>
        /// <summary>
        /// The program's own arguments (those after the program path), as an application's start
        /// passes them.
        /// </summary>
        public static bool HasPermissionToRun() => HasPermissionToRun(Environment.GetCommandLineArgs()[1..]);

        public static bool HasPermissionToRun(string[] args)
        {
            if (IsCurrentProcessAdmin(false) == false)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    RelaunchAsAdministrator(args);
                    Environment.Exit(0);
                    return false;
                }

                // The default is true, so a missing file, a missing setting or an unparsable value
                // all lead to relaunching.
                var configResult = true;
                var configPath = Paths.AppendInstallPath("RunAsAdmin.config");
                if (File.Exists(configPath))
                {
                    try
                    {
                        var doc = new XmlDocument();
                        doc.Load(configPath);
                        // The first element anywhere named setting with name="RunAsAdmin" is read;
                        // its "value" attribute must parse as true or false.
                        configResult = bool.Parse(doc.SelectSingleNode("//setting[@name='RunAsAdmin']").Attributes["value"].Value);
                    }
                    catch { }
                }

                // When the setting is "false", a non-admin process skips the relaunch and returns
                // true, so it runs without elevation.
                if (configResult)
                {
                    RelaunchAsAdministrator(args);
                    // The process ends whether or not the elevated copy actually started.
                    Environment.Exit(0);
                    return false;
                }
            }

            return true;
        }
    }
}
