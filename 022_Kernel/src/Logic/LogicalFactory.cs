/*
 * Builds the logic expression, unit and compiler objects that callers use through ILogicalExpr,
 * ILogicalUnit and ILogicalCompiler, picking a constructor overload from arguments such as isGuid.
 * Both compiler methods finish in CreateCompilerHelper. It rebuilds the compiler's ImportList in
 * this order: runtime assemblies, install-directory assemblies, a platform-specific editor
 * assembly, then the optional numeric, user-function and project script references. The
 * parameter-based unit methods parse a signature string into alternating type and name entries and
 * then call SetParams. Dispose only records that the instance was disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Helpers;

namespace Kernel.Logic {
    /// <summary>
    /// Class used to encapsulate the creation of all the possibile 
    /// instance of the logic objects.
    /// </summary>
    public class LogicalFactory : IDisposable {
        public ILogicalExpr CreateExpr() {
            return new LogicalExpr();
        }

        public ILogicalExpr CreateGExpr(string parentObjectName) {
            return new GLogicalExpr(parentObjectName);
        }

        /// <summary>
        /// When isGuid is true the one-argument constructor is used; otherwise the two-argument
        /// overload is called with false. LogicalExpr decides what the flag means.
        /// </summary>
        public ILogicalExpr CreateExpr(string serviceName, bool isGuid = true) {
            return isGuid ? new LogicalExpr(serviceName) : new LogicalExpr(serviceName, false);
        }

        public virtual ILogicalUnit CreateUnit() {
            return new LogicalUnit();
        }

        public virtual ILogicalUnit CreateGUnit(string parentObjectName) {
            return new GLogicalUnit(parentObjectName);
        }

        public ILogicalUnit CreateRbsUnit(string logicName, bool isGuid) {
            return new RbsLogicalUnit(logicName, isGuid);
        }

        /// <summary>
        /// Uses the same flag dispatch as CreateExpr: the one-argument constructor for true, and
        /// the two-argument constructor for false.
        /// </summary>
        public virtual ILogicalUnit CreateUnit(string serviceName, bool isGuid = true) {
            return isGuid ? new LogicalUnit(serviceName) : new LogicalUnit(serviceName, isGuid);
        }

        public virtual ILogicalUnit CreateGUnit(string parentObjectName, string serviceName, bool isGuid = true) {
            return isGuid
                ? new GLogicalUnit(parentObjectName, serviceName)
                : new GLogicalUnit(parentObjectName, serviceName, isGuid);
        }

        public ILogicalUnit CreateUnitWithoutFunctionHeader() {
            return new WithoutFunctionHeaderLogicalUnit();
        }

        public ILogicalUnit CreateUnitWithoutFunctionHeader(string serviceName) {
            return new WithoutFunctionHeaderLogicalUnit(serviceName);
        }

        /// <summary>
        /// GenerateDll is set before the helper runs, and the helper only changes ImportList, so
        /// the flag survives.
        /// </summary>
        public ILogicalCompiler CreateCompiler(bool generateDll = true) {
            ILogicalCompiler lc = new LogicalCompiler {GenerateDll = generateDll
            };
            return CreateCompilerHelper(lc);
        }

        /// <summary>
        /// Same as CreateCompiler but with the script compiler type; both share the same reference
        /// list.
        /// </summary>
        public ILogicalCompiler CreateCompilerScript(bool generateDll = true) {
            ILogicalCompiler lc = new LogicalCompilerScript {GenerateDll = generateDll
            };

            return CreateCompilerHelper(lc);
        }

        /// <summary>
        /// Virtual, so a subclass can change the reference set. The lock is taken on the list
        /// instance itself, so concurrent calls on the same compiler cannot interleave their edits.
        /// </summary>
        public virtual ILogicalCompiler CreateCompilerHelper(ILogicalCompiler lc) {
            List<string> l = lc.ImportList;
            lock (l) {
                // Clearing first means calling this twice on one compiler gives the same list
                // instead of duplicated entries.
                lc.ImportList.Clear();

                // This is the directory of the assembly that defines System.Object, where the
                // runtime's framework assemblies sit.
                string path
                    = Path.GetDirectoryName(typeof(object).GetTypeInfo().Assembly.Location);

                // TryGetDll receives a directory and a file name. What it adds when the file is
                // absent is up to the compiler implementation.
                lc.ImportList.Add(lc.TryGetDll(path, "mscorlib.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.dll"));
                lc.ImportList.Add(lc.TryGetDll(path,  "System.Core.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Linq.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Runtime.dll"));
                lc.ImportList.Add(lc.TryGetDll(path,  "System.IO.FileSystem.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Data.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Net.Primitives.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Net.Sockets.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.ComponentModel.Primitives.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Collections.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Data.Common.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Diagnostics.Process.dll"));
                lc.ImportList.Add(lc.TryGetDll(path, "System.Net.NameResolution.dll"));
                // Install-directory assemblies are added as built paths, with no existence check
                // here.
                lc.ImportList.Add(Paths.AppendInstallPath("ConfigSuite.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("ServiceCommonTypes.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("Kernel.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("WPFHelpers.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("SVFunctionLibrary.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("Npgsql.dll"));      
                lc.ImportList.Add(Paths.AppendInstallPath("MySqlConnector.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("System.Data.Odbc.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("System.Data.OleDb.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("System.Data.SqlClient.dll"));
                lc.ImportList.Add(Paths.AppendInstallPath("Oracle.ManagedDataAccess.dll"));
                    
                // Windows adds Windows Forms and LanguageEditor, and Linux adds LanguageEditorLnx.
                // On any other platform neither editor assembly is added.
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                {
                    string formsPath = GetFormsDirectory();
                    lc.ImportList.Add(lc.TryGetDll(formsPath, "System.Windows.Forms.dll"));
                    lc.ImportList.Add(Paths.AppendInstallPath("LanguageEditor.dll"));
                }else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                {
                    lc.ImportList.Add(Paths.AppendInstallPath("LanguageEditorLnx.dll"));
                }

                // From here on each entry passes a Contains check. List<string>.Contains compares
                // strings exactly, so the same path in different casing would still be added
                // twice.
                if (ProjectSettingsHandler.UseNumericDll)
                {
                    if (!lc.ImportList.Contains(Paths.DotNumericsPath))
                        lc.ImportList.Add(Paths.DotNumericsPath);
                }

                // The remote viewer reads the user function library from a separate directory.
                string functionLibraryPath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer
                    ? Paths.RemoteFunctionLibraryPath
                    : Paths.FunctionLibraryPath;
                string userFunctionDll = Path.Combine(functionLibraryPath, "SmartView.CustomLogic.UserFunction.dll");

                // The user function assembly is referenced only when the file is present.
                if (Paths.Exists(userFunctionDll))
                {
                    if (!lc.ImportList.Contains(userFunctionDll))
                        lc.ImportList.Add(userFunctionDll);
                }

                // Script reference keys are appended in the dictionary's key order. The enumerator
                // is disposed in the finally block even if adding throws.
                IEnumerator<string> list = ProjectSettingsHandler.ScriptReferences.Keys.GetEnumerator();

                try {
                    while (list.MoveNext()) {
                        string item = list.Current;


                        if (!lc.ImportList.Contains(item))
                            lc.ImportList.Add(item);
                    }
                }   finally {
                    (list as IDisposable)?.Dispose();
                }
            }

            return lc;
        }

        private static string GetFormsDirectory() {
            // Kernel references no Windows Forms, so the type is looked up by name; this runs on
            // Windows only, where the program has Windows Forms loaded.
            return Path.GetDirectoryName(Type.GetType("System.Windows.Forms.Form, System.Windows.Forms", true).GetTypeInfo().Assembly.Location);
        }

        /// <summary>
        /// Exposes the type of the non-script compiler without creating an instance.
        /// </summary>
        public static Type CompilerType => typeof (LogicalCompiler);

        /// <summary>
        /// Example: "(int a, string b)" splits on commas into "(int a" and " string b)". Trimming
        /// spaces and parentheses gives "int a" and "string b", so ParametersTypes receives "int",
        /// "a", "string", "b". A piece with no space, such as "int", throws
        /// IndexOutOfRangeException at index 1.
        /// </summary>
        public ILogicalUnit CreateUnitWithParameters(string serviceName, string parameters) {
            // The single-argument GLogicalUnitItem constructor receives serviceName.
            var item = new GLogicalUnitItem(serviceName);
            string[] p = parameters.Split(',');

            for (int i = 0; i < p.Length; i++) {
                string s = p[i];
                
                // Index 0 of the space-split piece is stored as the type and index 1 as the name.
                // Two spaces between them would make index 1 an empty string.
                item.ParametersTypes.Add(s.Trim(' ', '(', ')').Split(' ')[0]);
                item.ParametersTypes.Add(s.Trim(' ', '(', ')').Split(' ')[1]);
            }

            // SetParams runs only after every type/name pair has been added.
            item.SetParams();
            return item;
        }

        /// <summary>
        /// Parses the parameter string as in CreateUnitWithParameters, with parentObjectName passed
        /// to the constructor.
        /// </summary>
        public ILogicalUnit CreateGUnitWithParameters(string parentObjectName, string parameters) {
            var item = new GLogicalUnitItem(parentObjectName);
            string[] p = parameters.Split(',');

            for (int i = 0; i < p.Length; i++) {
                string s = p[i];
                item.ParametersTypes.Add(s.Trim(' ', '(', ')').Split(' ')[0]);
                item.ParametersTypes.Add(s.Trim(' ', '(', ')').Split(' ')[1]);

            }
            item.SetParams();
            return item;
        }
        /// <summary>
        /// Same parsing again, but the item is built with both the parent object name and the
        /// service name.
        /// </summary>
        public ILogicalUnit CreateGUnitWithParameters(string parentObjectName, string serviceName, string parameters) {
            var item = new GLogicalUnitItem(parentObjectName, serviceName);
            string[] p = parameters.Split(',');

            for (int i = 0; i < p.Length; i++) {
                string s = p[i];
                item.ParametersTypes.Add(s.Trim(' ', '(', ')').Split(' ')[0]);
                item.ParametersTypes.Add(s.Trim(' ', '(', ')').Split(' ')[1]);

            }
            item.SetParams();
            return item;
        }

        public ILogicalExpr CreateGExprItem(string parentObjectName) {
            return new GLogicalExprItem(parentObjectName);
        }

        public ILogicalExpr CreateGExprItem(string parentObjectName, string serviceName) {
            return new GLogicalExprItem(parentObjectName, serviceName);
        }

        #region IDisposable Members

        /// <summary>
        /// Set once and never reset; nothing else in this class reads it.
        /// </summary>
        private bool _isDisposed;

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// No resources are released here, and the disposing argument does not change the outcome.
        /// A subclass override can add cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!_isDisposed) {
                _isDisposed = true;
            }
            return;
        }
        #endregion

    }
}
