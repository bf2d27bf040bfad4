using Grpc.Core;
using Kernel.Helpers;
using RemoteToolsService.Protos;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace RemoteToolsService.Services
{
    /// <summary>
    /// The remote file tree and the runtime of the target machine (start, stop, desktop shortcut,
    /// start with the system).
    /// </summary>
    public partial class ProjectService
    {
        public override Task<BrowseRemotePcReply> BrowseRemotePc(BrowseRemotePcRequest request, ServerCallContext context)
        {
            // Folders map to true, files to false; with no folder the top node is chosen here.
            string firstNode = "";
            BrowseRemotePcReply reply = new BrowseRemotePcReply();
            reply.Nodes.Add(Paths.GetNodeNames(request.DirPath, request.ShowFiles, ref firstNode, (string[])null));
            reply.FirstNode = firstNode;
            return Task.FromResult(reply);
        }

        public override Task<PlayRemoteReply> PlayRemote(PlayRemoteRequest request, ServerCallContext context)
        {
            // 0 started, 1 no project there, 2 a runtime runs already, 3 no runtime installed,
            // -1 unexpected error.
            int status;

            try
            {
                string projectFile = GetProjectFile(Path.Combine(request.TargetPath, request.ProjectName));
                string runtime = GetRuntimePath();

                if (projectFile == null)
                {
                    status = 1;
                }
                else if (IsRuntimeRunning())
                {
                    status = 2;
                }
                else if (!File.Exists(runtime))
                {
                    status = 3;
                }
                else
                {
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                        LinuxHelper.SetFileExecutablePermission(runtime);

                    // The runtime opens the project file given as its argument.
                    ProcessStartInfo startInfo = new ProcessStartInfo(runtime);
                    startInfo.ArgumentList.Add(projectFile);
                    startInfo.UseShellExecute = false;
                    Process.Start(startInfo);

                    status = 0;
                }
            }
            catch
            {
                status = -1;
            }

            return Task.FromResult(new PlayRemoteReply { Status = status });
        }

        public override Task<StopRemoteReply> StopRemote(StopRemoteRequest request, ServerCallContext context)
        {
            int status = 0;

            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    ProcessHelper.StopRuntime();
                }
                else
                {
                    foreach (Process process in Process.GetProcessesByName(RuntimeProcessName))
                    {
                        process.Kill();
                        process.WaitForExit(2000);
                    }
                }
            }
            catch
            {
                status = -1;
            }

            return Task.FromResult(new StopRemoteReply { Status = status });
        }

        public override Task<ShortcutReply> Shortcut(ShortcutRequest request, ServerCallContext context)
        {
            // 1 no project there, 2 platform not supported: the desktop shortcut is a Windows
            // Script Host link that the studio's WPF helpers make, which this service does not
            // hold.
            int status = GetProjectFile(Path.Combine(request.TargetPath, request.ProjectName)) == null ? 1 : 2;
            return Task.FromResult(new ShortcutReply { Status = status });
        }

        public override Task<AddStartupReply> AddStartup(AddStartupRequest request, ServerCallContext context)
        {
            // 0 added, 1 an entry exists and overwrite is off, 2 no project there, -1 unexpected
            // error (also where Windows' Run key is missing).
            int status;

            try
            {
                DirectoryInfo projectFolder = new DirectoryInfo(request.ProjectPath);
                string projectFile = GetProjectFile(projectFolder.FullName);

                if (projectFile == null)
                {
                    status = 2;
                }
                else if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    status = -1;
                }
                else
                {
                    using Microsoft.Win32.RegistryKey run = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);

                    if (run.GetValue(projectFolder.Name) != null && !request.Overwrite)
                    {
                        status = 1;
                    }
                    else
                    {
                        run.SetValue(projectFolder.Name, "\"" + GetRuntimePath() + "\" \"" + projectFile + "\"");
                        status = 0;
                    }
                }
            }
            catch
            {
                status = -1;
            }

            return Task.FromResult(new AddStartupReply { Status = status });
        }

        /// <summary>
        /// The runtime beside this service: RunTimeLnx on Linux, RunTime.exe elsewhere.
        /// </summary>
        private static string GetRuntimePath()
        {
            return Paths.AppendInstallPath(RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "RunTimeLnx" : "RunTime.exe");
        }
    }
}
