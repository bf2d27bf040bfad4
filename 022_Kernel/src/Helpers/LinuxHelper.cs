using System;
using System.IO;
using System.Linq;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Kernel.Helpers;

/// <summary>
/// Provides helper methods for Linux-specific operations.
/// </summary>
/// <remarks>
/// This class includes methods for handling file permissions and privilege checks.
/// </remarks>
public abstract class LinuxHelper
{
    /// <summary>
    /// Checks if the current process has administrative privileges in a Linux environment.
    /// </summary>
    /// <returns>True if the current process has administrative privileges, false otherwise.</returns>
    /// <remarks>
    /// The method uses the 'geteuid' function from the 'libc' library to retrieve the effective user ID (euid) of the current process.
    /// If the euid is 0, it indicates that the process has administrative privileges, and the method returns true.
    /// If the 'geteuid' function fails to execute, an exception is caught, and the method returns false.
    /// </remarks>
    /// <code>
    /// bool isAdmin = IsCurrentProcessAdmin();
    /// if (isAdmin)
    /// {
    ///     Console.WriteLine("The current process has administrative privileges.");
    /// }
    /// else
    /// {
    ///     Console.WriteLine("The current process does not have administrative privileges.");
    /// }
    /// </code>
    public static bool IsCurrentProcessAdmin()
    {
        bool isAdmin;
        try
        {
            // Check if the current user is root (euid = 0)
            isAdmin = NativeMethods.geteuid() == 0;
        }
        catch (Exception ex)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Error checking for sudo privileges: " + ex.Message);
            Console.ResetColor();
            // A failed geteuid call is treated as unprivileged, so callers do not proceed as root;
            // the error is only printed to the console.
            isAdmin = false;
        }

        return isAdmin;
    }

    /// <summary>
    /// Changes the permissions of a file on a Linux system.
    /// </summary>
    /// <param name="filePath">The path to the file.</param>
    /// <param name="permissions">The new permissions of the file.</param> 
    /// <remarks>
    /// This method uses the 'chmod' command to change the permissions of a file. 
    /// The 'chmod' command is a shell command that can be found on Linux and Unix-like operating systems.
    /// It is usually located in the '/bin' or '/usr/bin' directory. 
    /// If the 'chmod' command is not available, an exception will be thrown.
    /// </remarks>  
    public static void ChangeFilePermissions(string filePath, string permissions)
    {
        var process = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "chmod",
                ArgumentList = { permissions ?? string.Empty, filePath ?? string.Empty },
                UseShellExecute = false,
                CreateNoWindow = true, 
            }
        };
        process.Start();
        // Blocks until chmod finishes so the new mode is in place when the caller continues; the
        // exit code is not checked, so a failed chmod goes unreported.
        process.WaitForExit();
    }

    /// <summary>
    /// Grants write permission to all users for a specified file.
    /// </summary>
    /// <param name="filePath">The path to the file.</param>
    public static void GrantAllUsersWriteFilePermission(string filePath)
    {
        ChangeFilePermissions(filePath, "a+w");
    }

    /// <summary>
    /// Sets the executable permission for the specified file.
    /// </summary>
    /// <param name="filePath">The path to the file.</param>
    public static void SetFileExecutablePermission(string filePath)
    {
        // Without a who-prefix, chmod applies +x to user, group and others, filtered by the umask.
        ChangeFilePermissions(filePath, $"+x");
    }

    /// <summary>
    /// Handles the scenario where a specific functionality is not implemented in the Linux module and logs the message.
    /// </summary>
    /// <param name="sModuleError">The message indicating the not implemented functionality and module.</param>
    public static void HandleLinuxNotImplementedException(string sModuleError)
    {
        Console.ForegroundColor = ConsoleColor.Red;
        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, string.Format(StringTable.NotImplemented_Linux, sModuleError));
        Console.WriteLine(string.Format(StringTable.NotImplemented_Linux, sModuleError));
        Console.ResetColor();
    }

    /// <summary>
    /// Determines whether a file exists, ignoring case differences in the file path.
    /// </summary>
    /// <param name="filePath">The file path to check for existence.</param>
    /// <returns>True if the file exists, otherwise false.</returns>
    /// <remarks>
    /// This method is specifically designed to address case-insensitive file existence checks on Linux systems.
    /// It retrieves the directory and filename from the given file path, then compares it against the files in that directory,
    /// ignoring case differences.
    /// </remarks>
    public static bool FileExistsIgnoreCase(string filePath)
    {
        var directory = Path.GetDirectoryName(filePath);
        var fileName = Path.GetFileName(filePath);

        // A bare file name gives an empty directory, so this returns false even if the file sits
        // in the working directory. A null path also reaches here as null and returns false.
        if (!Directory.Exists(directory))
            return false;

        // Only the top level of the directory is listed, so the directory part of the path must
        // already match its case exactly.
        var files = Directory.GetFiles(directory, "*", SearchOption.TopDirectoryOnly);
        foreach (var file in files)
        {
            // Ordinal ignore-case compares code points with simple case folding, not culture
            // rules, so "A.TXT" matches "a.txt".
            if (string.Equals(fileName, Path.GetFileName(file), StringComparison.OrdinalIgnoreCase))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the terminal command to use for opening a new terminal window.
    /// </summary>
    public static string GetTerminalCommand()
    {
        string[] terminalCommands = new[]
        {
            "/usr/bin/gnome-terminal",
            "/usr/bin/xterm",
            "/usr/bin/konsole",
            "/usr/bin/xfce4-terminal",
            "/usr/bin/lxterminal",
            "/usr/bin/tilix",
            "/usr/bin/mate-terminal",
            "/usr/bin/eterm",
            "/usr/bin/alacritty",
            "/usr/bin/terminator",
            "/usr/bin/kitty",
            "/usr/bin/st",
            "/usr/bin/urxvt"
        };

        // The array order sets the preference: the first path that exists wins. Returns null when
        // none is installed, so callers must handle null.
        var firstExistingTerminal = terminalCommands.FirstOrDefault(File.Exists);
        return firstExistingTerminal;
    }

    /// <summary>
    /// Returns true when more than one process has the platform's runtime name, since the current
    /// process counts as one of them.
    /// </summary>
    public static bool HasOthersRunTimeRunning()
    {
        Process[] processes = Array.Empty<Process>();

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // The process name differs by platform, so the same check also works when not running
            // on Linux.
            processes = Process.GetProcessesByName("RunTimeLnx");
        }
        else
        {
            processes = Process.GetProcessesByName("RunTime");
        }

        // GetProcessesByName returns an empty array rather than null when nothing matches, so this
        // mostly guards the initial value.
        if (processes != null)
            return processes.Length > 1;

        return false;
    }

    /// <summary>
    /// Interop class for accessing native methods related to user privileges in Linux.
    /// </summary>
    private static class NativeMethods
    {
        /// <summary>
        /// "libc" is resolved by the runtime's native library probing; if it cannot be loaded the
        /// call throws, which IsCurrentProcessAdmin catches.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        public static extern uint geteuid();
    }
}
