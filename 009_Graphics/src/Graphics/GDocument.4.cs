/*
 * Prepares a script compiler for code that uses .NET controls, and later takes that control code
 * back out of its sources. The first method holds a lock on the compiler's import list while it
 * adds assembly paths. These come from the function library, the install folder, the framework
 * folders and the project's imported control libraries, and a path already in the list is not
 * added again. The second method removes each source string recorded in the compiler's
 * control-source map from its additional source code, then empties the map.
 */
using ConfigSuite.Dialogs;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Editors.TextEditor;
using Graphics.Dialogs.Controls;
using Graphics.GraphicsContainer;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Tools;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace Graphics
{
    //The GDocument represents the user interface for the control and monitoring process
    //GDocument表示了用户界面，为了监控和控制过程
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        ///            <summary>
        ///            Loads the assemblies.
        ///            </summary>
        ///            <param name="_compiler">
        ///            the current compiler instance.
        ///            </param>
        public void loadAssemblyNetControl(ILogicalCompiler _compiler)
        {
            // Folder of the Windows Forms assembly; the Xaml, WindowsBase, WPF and interop
            // assemblies below are expected in this same folder.
            string directoryName = Path.GetDirectoryName(typeof(System.Windows.Forms.Control).GetTypeInfo().Assembly.Location);
            // Folder of the assembly that defines GCSettings; the System.Runtime, ObjectModel and
            // primitives assemblies are looked up here instead.
            string directoryName2 = Path.GetDirectoryName(typeof(System.Runtime.GCSettings).GetTypeInfo().Assembly.Location);
            List<string> importList = _compiler.ImportList;
            // Monitor.Enter sets this flag only once the lock is actually held, so the finally
            // block releases the lock only when it was taken.
            bool lockTaken = false;

            try
            {
                // The lock is on the list object read at the start, so other callers that also
                // lock this list cannot add entries at the same time.
                Monitor.Enter(importList, ref lockTaken);

                // The remote function library path is the default, and the local one replaces it
                // unless the program runs as a remote viewer.
                string path = Paths.RemoteFunctionLibraryPath;

                if (!ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
                {
                    path = Paths.FunctionLibraryPath;
                }

                var _source = Path.Combine(path, "SmartView.CustomLogic.UserFunction.dll");
                // The user function library is optional, so it is imported only if the file
                // exists, unlike the fixed assemblies below.
                if (!_compiler.ImportList.Contains(_source) && Paths.Exists(_source))
                {
                    _compiler.ImportList.Add(_source);
                }

                // Import modules to compile the source-code
                if (!_compiler.ImportList.Contains(Paths.AppendInstallPath("Editors.dll")))
                {
                    _compiler.ImportList.Add(Paths.AppendInstallPath("Editors.dll"));
                }

                if (!_compiler.ImportList.Contains(Paths.AppendInstallPath("WPFHelpers.dll")))
                {
                    _compiler.ImportList.Add(Paths.AppendInstallPath("WPFHelpers.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName, "System.Windows.Forms.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName, "System.Windows.Forms.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName, "System.Xaml.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName, "System.Xaml.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName, "WindowsBase.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName, "WindowsBase.dll"));
                }

                if(!_compiler.ImportList.Contains(Paths.AppendInstallPath("ConfigSuite.dll")))
                {
                     _compiler.ImportList.Add(Paths.AppendInstallPath("ConfigSuite.dll"));           
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName, "PresentationCore.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName, "PresentationCore.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName, "PresentationFramework.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName, "PresentationFramework.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName, "WindowsFormsIntegration.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName, "WindowsFormsIntegration.dll"));
                }

                // List Contains compares strings exactly, so the same file spelled with a
                // different letter case or separator counts as a new entry.
                if (!_compiler.ImportList.Contains(Path.Combine(directoryName2, "System.RunTime.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName2, "System.RunTime.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName2, "System.ObjectModel.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName2, "System.ObjectModel.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName2, "System.Net.Primitives.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName2, "System.Net.Primitives.dll"));
                }

                if (!_compiler.ImportList.Contains(Path.Combine(directoryName2, "System.ComponentModel.Primitives.dll")))
                {
                    _compiler.ImportList.Add(Path.Combine(directoryName2, "System.ComponentModel.Primitives.dll"));
                }

                // Each entry is resolved to an absolute path before the duplicate check, so a
                // relative and an absolute spelling of one file are compared in the same form;
                // entries whose file does not exist are skipped without notice.
                foreach (string extraUserLib in ProjectSettingsHandler.ImportedNetControls)
                {
                    string value = extraUserLib;
                    if (!Path.IsPathRooted(value))
                    {
                        value = Paths.GetPathAbsolutFromProjectPath(value, "");
                    }
                    if (Paths.Exists(value) && !_compiler.ImportList.Contains(value))
                    {
                        _compiler.ImportList.Add(value);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(importList);
                }
            }
        }

        ///            <summary>
        ///            Removes NetControls code from the sources source-code for compilation.
        ///            </summary>
        ///            <param name="_compiler">
        ///            the current compiler instance.
        ///            </param>
        public void CleanSourceNetControl(LogicalCompilerScript _compiler)
        {
            // Only the values matter here: each stored control source string is looked up in the
            // additional sources and taken out.
            foreach (KeyValuePair<string, string> keyValuePair in _compiler.NetControlsSourceCode)
            {
                // The Contains check means a value that is no longer in the additional sources is
                // skipped rather than treated as an error.
                if (_compiler.AdditionalSourceCode.Contains(keyValuePair.Value))
                {
                    _compiler.AdditionalSourceCode.Remove(keyValuePair.Value);
                }
            }

            // The map is cleared after the loop rather than inside it, because changing a
            // dictionary while enumerating it throws; the next compile then starts with no
            // recorded control sources.
            _compiler.NetControlsSourceCode.Clear();
        }
    }
}
