/*
 * Builds the reference list for a C#-to-JavaScript compiler. CreateLogicalLibraryCompiler makes a
 * LogicalCompiler, names it, and passes it to CreateCompilerHelper, which clears and refills its
 * ImportList. The references come from the folder of the assembly defining Runtime, the WPF
 * framework folder, the install path and its SharpKit subfolder, and the service and function
 * library paths. Some entries depend on project settings or on files existing on disk. The helper
 * changes and returns the same compiler instance it was given.
 */
using Kernel;
using Kernel.Logic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using WPFHelpers;
using Kernel.Helpers;
using System.Reflection;
using static Kernel.Helpers.Paths;
using System;
using ConfigSuite.ProjectSettings;
using System.Runtime.InteropServices;

namespace WPFHelpers.Compilers
{
    public class LogicalCsToJsFactory : LogicalFactory
    {
        /// <summary>
        /// The name is set before the helper runs, and the helper only touches ImportList, so the
        /// name is kept.
        /// </summary>
        public ILogicalCompiler CreateLogicalLibraryCompiler()
        {
            ILogicalCompiler lc = new LogicalCompiler();
            lc.Name = "CsToJs";
            lc = CreateCompilerHelper(lc);

            return lc;
        }

        public override ILogicalCompiler CreateCompilerHelper(ILogicalCompiler lc)
        {
            // Locking on the list means concurrent rebuilds of the same compiler run one at a
            // time, so a clear from one call cannot interleave with the adds of another, as long
            // as other code also locks this list.
            lock (lc.ImportList)
            {
                string pr = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
                // pr ends up as the folder holding the assembly that defines Runtime, and the core
                // runtime references below are combined onto it.
                pr = Path.GetDirectoryName(typeof(Runtime).GetTypeInfo().Assembly.Location);
                // prj is the folder of the WPF assembly defining FrameworkPropertyMetadata; the
                // Windows Forms and PresentationFramework references are taken from there.
                string prj = Path.GetDirectoryName(typeof(FrameworkPropertyMetadata).GetTypeInfo().Assembly.Location);
                string jsLibPath = Path.Combine(Paths.InstallPath, "SharpKit\\Assemblies\\v4.0\\");
                // Clearing first makes each call rebuild the list from scratch instead of adding
                // to entries from an earlier call.
                lc.ImportList.Clear();

                lc.ImportList.Add(Path.Combine(pr, "System.dll"));
                lc.ImportList.Add(Path.Combine(prj, "System.Windows.Forms.dll"));
                lc.ImportList.Add(Path.Combine(prj, "PresentationFramework.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Net.NameResolution.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Runtime.dll"));
                lc.ImportList.Add(Path.Combine(pr, "mscorlib.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Core.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Data.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Diagnostics.Process.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.ComponentModel.Primitives.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Collections.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Linq.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.IO.FileSystem.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Linq.Expressions.dll"));
                lc.ImportList.Add(Path.Combine(pr, "Microsoft.CSharp.dll"));

                lc.ImportList.Add(Path.Combine(pr, "System.Net.Primitives.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Net.Sockets.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.ObjectModel.dll"));
                lc.ImportList.Add(Path.Combine(pr, "System.Net.NameResolution.dll"));

                // Application assemblies under the install path are added without checking that
                // the files exist, unlike the conditional entries further down.
                lc.ImportList.Add(Paths.AppendInstallPath("Npgsql.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("ServiceCommonTypes.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("Kernel.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("Graphics.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("Editors.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("SVFunctionLibrary.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("ConfigSuite.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("WPFHelpers.dll"));

                lc.ImportList.Add(Paths.AppendInstallPath("LanguageEditor.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("System.Data.SqlClient.dll"));

                // The numerics library is referenced only when the project setting asks for it,
                // and the Contains check prevents a duplicate entry.
                if (ProjectSettingsHandler.UseNumericDll)
                {
                    if (!lc.ImportList.Contains(Paths.DotNumericsPath))
                    {
                        lc.ImportList.Add(Paths.DotNumericsPath);
                    }
                }

                lc.ImportList.Add(Path.Combine(jsLibPath, "SharpKit.JavaScript.dll"));
                lc.ImportList.Add(Path.Combine(jsLibPath, "SharpKit.Html.dll"));
                lc.ImportList.Add(Path.Combine(jsLibPath, "SharpKit.jQuery.dll"));

                string lrtServicePath = Path.Combine(Paths.ServicePath, "SmartView.CustomLogic.Service.dll");
                // The service logic assembly is optional and is referenced only if the file is
                // present on disk.
                if (File.Exists(lrtServicePath))
                {
                    if (!lc.ImportList.Contains(lrtServicePath))
                    {
                        lc.ImportList.Add(lrtServicePath);
                    }
                }

                string functionLibraryPath;
                // A remote viewer takes user functions from the remote library path, and all other
                // cases use the local one.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
                {
                    functionLibraryPath = Paths.RemoteFunctionLibraryPath;
                }
                else
                {
                    functionLibraryPath = Paths.FunctionLibraryPath;
                }

                string lrtPath = Path.Combine(functionLibraryPath, "SmartView.CustomLogic.UserFunction.dll");

                if (Paths.Exists(lrtPath))
                {
                    if (!lc.ImportList.Contains(lrtPath))
                    {
                        lc.ImportList.Add(lrtPath);
                    }
                }

                // Script references configured in project settings are added last, and any path
                // already in the list is skipped.
                foreach (var js in ProjectSettingsHandler.ScriptReferences.Keys)
                    if (!lc.ImportList.Contains(js))
                        lc.ImportList.Add(js);
            }
            return lc;
        }
    }
}
