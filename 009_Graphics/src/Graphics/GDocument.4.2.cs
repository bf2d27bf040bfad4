using Editors;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using Xceed.Wpf.Toolkit;
using System.Windows.Ink;
using System.IO;
using Kernel.Logic;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Drawing;
using System.Drawing.Imaging;
using Ellipse = Graphics.Objects.GEllipse;
using Point = System.Windows.Point;
using System.Linq;
using Polygon = Graphics.Objects.GPolygon;
using Line = Graphics.Objects.GLine;
using System.Windows.Controls;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ChartObjects;
using Xceed.Wpf.Toolkit.Primitives;
using AlarmsEditor;
using System.Runtime.CompilerServices;
using ConfigSuite.Security;
using Microsoft.Web.WebView2.Core;
using System.Reflection;

namespace Graphics
{
    public partial class GDocument : Editors.AbstractDocument, IGDocumentWrapper, IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        #region Method

        #region loadAssemblyNetControl

        public void loadAssemblyNetControl(ILogicalCompiler _compiler)
        {
            // ImportList is locked because it can be shared by several documents, and each
            // Contains check before Add keeps the list free of duplicate paths.
            lock (_compiler.ImportList)
            {
                if (!_compiler.ImportList.Contains(Kernel.Helpers.Paths.AppendInstallPath("ConfigSuite.dll")))
                    _compiler.ImportList.Add(Kernel.Helpers.Paths.AppendInstallPath("ConfigSuite.dll"));

                if (!_compiler.ImportList.Contains(Kernel.Helpers.Paths.AppendInstallPath("Editors.dll")))
                    _compiler.ImportList.Add(Kernel.Helpers.Paths.AppendInstallPath("Editors.dll"));

                if (!_compiler.ImportList.Contains(Kernel.Helpers.Paths.AppendInstallPath("WPFHelpers.dll")))
                    _compiler.ImportList.Add(Kernel.Helpers.Paths.AppendInstallPath("WPFHelpers.dll"));

                // The Windows Forms assembly's folder is used as the framework directory, and the
                // WPF, XAML and integration assemblies below are expected to sit in that same
                // folder.
                var windowsFormsLocation = System.IO.Path.GetDirectoryName(typeof(System.Windows.Forms.Control).GetTypeInfo().Assembly.Location);
                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(windowsFormsLocation, "System.Windows.Forms.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(windowsFormsLocation, "System.Windows.Forms.dll"));

                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(windowsFormsLocation, "System.Xaml.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(windowsFormsLocation, "System.Xaml.dll"));

                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(windowsFormsLocation, "WindowsBase.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(windowsFormsLocation, "WindowsBase.dll"));

                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(windowsFormsLocation, "PresentationFramework.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(windowsFormsLocation, "PresentationFramework.dll"));
                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(windowsFormsLocation, "PresentationCore.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(windowsFormsLocation, "PresentationCore.dll"));

                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(windowsFormsLocation, "WindowsFormsIntegration.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(windowsFormsLocation, "WindowsFormsIntegration.dll"));

                // GCSettings lives in the core runtime assembly, so its folder gives the base
                // runtime directory for the reference assemblies below.
                var systemRuntimeLocation = System.IO.Path.GetDirectoryName(typeof(System.Runtime.GCSettings).GetTypeInfo().Assembly.Location);

                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(systemRuntimeLocation, "System.RunTime.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(systemRuntimeLocation, "System.RunTime.dll"));
                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(systemRuntimeLocation, "System.ObjectModel.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(systemRuntimeLocation, "System.ObjectModel.dll"));


                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(systemRuntimeLocation, "System.ComponentModel.Primitives.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(systemRuntimeLocation, "System.ComponentModel.Primitives.dll"));
                if (!_compiler.ImportList.Contains(System.IO.Path.Combine(systemRuntimeLocation, "System.Net.Primitives.dll")))
                    _compiler.ImportList.Add(System.IO.Path.Combine(systemRuntimeLocation, "System.Net.Primitives.dll"));

                // A remote viewer reads custom user functions from a separate library path. In
                // both modes the function DLL is referenced only if the file exists, so a project
                // with no custom functions still compiles.
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
                {
                    var functionLibraryDirectoryPath = Kernel.Helpers.Paths.FunctionLibraryPath;
                    var allCustomUserFunctionPath = System.IO.Path.Combine(functionLibraryDirectoryPath, "SmartView.CustomLogic.UserFunction.dll");
                    if (Kernel.Helpers.Paths.Exists(allCustomUserFunctionPath) && !_compiler.ImportList.Contains(allCustomUserFunctionPath))
                        _compiler.ImportList.Add(allCustomUserFunctionPath);
                }
                else
                {
                    var functionLibraryDirectoryPath = Kernel.Helpers.Paths.RemoteFunctionLibraryPath;
                    var allCustomUserFunctionPath = System.IO.Path.Combine(functionLibraryDirectoryPath, "SmartView.CustomLogic.UserFunction.dll");
                    if (Kernel.Helpers.Paths.Exists(allCustomUserFunctionPath) && !_compiler.ImportList.Contains(allCustomUserFunctionPath))
                        _compiler.ImportList.Add(allCustomUserFunctionPath);
                }

                // Imported controls come from the project settings. A relative path is resolved
                // against the project path, and an entry whose file is missing is skipped without
                // an error.
                foreach (var netControlPath in ProjectSettingsHandler.ImportedNetControls)
                {

                    var path = netControlPath;
                    if (System.IO.Path.IsPathRooted(path) == false)
                        path = Kernel.Helpers.Paths.GetPathAbsolutFromProjectPath(path, "");

                    if (Kernel.Helpers.Paths.Exists(path))
                    {
                        if (!_compiler.ImportList.Contains(path))
                            _compiler.ImportList.Add(path);
                    }
                }
            }
        }

        #endregion

        #region CleanSourceNetControl

        /// <summary>
        /// This undoes what addSourceNetControl registered. Only the texts recorded in
        /// NetControlsSourceCode are taken out of AdditionalSourceCode, and other additional
        /// sources stay.
        /// </summary>
        public void CleanSourceNetControl(LogicalCompilerScript _compiler)
        {
            foreach (var source in _compiler.NetControlsSourceCode)
                if (_compiler.AdditionalSourceCode.Contains(source.Value))
                    _compiler.AdditionalSourceCode.Remove(source.Value);
            // Clearing must come after the removal loop, because the loop needs the stored values
            // to find what to remove.
            _compiler.NetControlsSourceCode.Clear();
        }


        #endregion

        #region addSourceNetControl

#if false // repeat of GDocument.5.cs
        /// <summary>
        /// Returns false when the document is subscribed or when an exception is thrown. Any other
        /// object, including one that is not a GNetControl, returns true, and a non-GNetControl
        /// adds nothing.
        /// </summary>
        public bool addSourceNetControl(IGraphicObject obj, LogicalCompilerScript _compiler)
        {
            string interfacesourceCode = null;
            string classsourceCode = null;
            bool ok;
            try
            {
                if (this.IsSubscribed == false)
                {
                    if (obj is GNetControl)
                    {
                        // The interface source is keyed "I" + control name, and the class source
                        // is keyed "Script" + control name. For a control named Pump the keys are
                        // "IPump" and "ScriptPump". Two controls with the same name therefore
                        // overwrite each other's entries.
                        var name1 = string.Format("I{0}", ((GNetControl)(object)obj).Name.Text);
                        var name2 = string.Format("Script{0}", ((GNetControl)(object)obj).Name.Text);
                        classsourceCode = ((GNetControl)(object)obj).ClassSourceCode;
                        interfacesourceCode = ((GNetControl)(object)obj).InterfaceSourceCode;

                        // With no class source, only the interface entry is written. This also
                        // happens when both sources are empty, so an empty or null interface text
                        // is stored under the "I" key.
                        if (string.IsNullOrEmpty(((GNetControl)(object)obj).ClassSourceCode))
                        {
                            // Updating an existing key in place keeps a second call for the same
                            // control from throwing on a duplicate key.
                            if (_compiler.NetControlsSourceCode.ContainsKey(name1))
                            {
                                _compiler.NetControlsSourceCode[name1] = interfacesourceCode;
                            }
                            else
                            {
                                _compiler.NetControlsSourceCode.Add(name1, interfacesourceCode);
                            }
                        }
                        else if (string.IsNullOrEmpty(((GNetControl)(object)obj).InterfaceSourceCode))
                        {
                            if (_compiler.NetControlsSourceCode.ContainsKey(name2))
                            {
                                _compiler.NetControlsSourceCode[name2] = classsourceCode;
                            }
                            else
                            {
                                _compiler.NetControlsSourceCode.Add(name2, classsourceCode);
                            }
                        }
                        else
                        {

                            // When both sources are present, both entries are written. The class
                            // entry comes first, then the interface entry.
                            if (_compiler.NetControlsSourceCode.ContainsKey(name2))
                            {
                                _compiler.NetControlsSourceCode[name2] = classsourceCode;
                            }
                            else
                            {
                                _compiler.NetControlsSourceCode.Add(name2, classsourceCode);
                            }
                            if (_compiler.NetControlsSourceCode.ContainsKey(name1))
                            {
                                _compiler.NetControlsSourceCode[name1] = interfacesourceCode;
                            }
                            else
                            {
                                _compiler.NetControlsSourceCode.Add(name1, interfacesourceCode);
                            }
                        }


                        interfacesourceCode = null;

                        classsourceCode = null;

                    }
                    ok = true;
                }
                else
                {
                    ok = false;
                }
            }
            catch (Exception)
            {

                // An exception is reported only as false. Any entry written before the failure
                // stays in NetControlsSourceCode.
                ok = false;
            }
            return ok;
        }
#endif

        #endregion

        #endregion
    }
}
