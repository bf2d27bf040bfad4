/*
 * Turns the control's generated CodeDOM units into C# source, compiles them in memory with a
 * LogicalCompiler, and returns the interface type named after the control. It also gathers logical
 * units from the control's event scripts into a list the caller supplies. At initialization it
 * writes constant property values onto the underlying control instance. CompileScriptType stores
 * the generated text in InterfaceSourceCode and ClassSourceCode before it compiles, so both keep
 * the latest source even when compilation fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Reflection.Emit;
using Microsoft.CSharp;
using Microsoft.CodeAnalysis.CSharp;
using ConfigSuite.AttributeHelper;
using WPFHelpers;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using ConfigSuite.ProjectSettings;
using Microsoft.CodeAnalysis.Emit;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Messages;
using Kernel.Logic;
using System.IO;
using System.Diagnostics;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        #region Private methods
        /// <summary>
        /// Compiles a created c# class and returns it as <see cref="Type"/>
        /// </summary>
        /// <returns></returns>
        private Type CompileScriptType()
        {
            // The interface unit and the wrapper unit are turned into text separately below, but
            // both go to the compiler together as one source list.
            CodeCompileUnit compileUnit = CreateInterfaceUnit();
            CodeCompileUnit compileUnitClass = GenerateWrapperUnit();

            // This is the directory of the assembly that defines System.Windows.Forms.Control; the
            // WPF and XAML assemblies are looked up in that same directory.
            string logPath = Path.GetDirectoryName(typeof(Control).GetTypeInfo().Assembly.Location);

            //reset compile parameters and assemblies to reference against
            CompilerParameters compilerparams = new CompilerParameters();
            compilerparams.ReferencedAssemblies.Add(string.Format("{0}\\WindowsBase.dll", logPath));
            compilerparams.ReferencedAssemblies.Add(string.Format("{0}\\PresentationCore.dll", logPath));
            compilerparams.ReferencedAssemblies.Add(string.Format("{0}\\PresentationFramework.dll", logPath));
            compilerparams.ReferencedAssemblies.Add(string.Format("{0}\\WindowsFormsIntegration.dll", logPath));
            compilerparams.ReferencedAssemblies.Add(string.Format("{0}\\System.Xaml.dll", logPath));
            compilerparams.ReferencedAssemblies.Add(string.Format("{0}\\System.Windows.Forms.dll", logPath));

            // This directory comes from the runtime assembly that defines GCSettings, which may
            // differ from the Windows Forms directory used above.
            string assemblyPath = Path.GetDirectoryName(typeof(GCSettings).GetTypeInfo().Assembly.Location);
            compilerparams.ReferencedAssemblies.Add(string.Format("{0}\\System.RunTime.Serialization.dll", assemblyPath));
            compilerparams.ReferencedAssemblies.Add("System.dll");
            compilerparams.ReferencedAssemblies.Add(Paths.AppendInstallPath("Editors.dll"));
            compilerparams.ReferencedAssemblies.Add(Paths.AppendInstallPath("ConfigSuite.dll"));
            compilerparams.ReferencedAssemblies.Add(Paths.AppendInstallPath("Graphics.dll"));
            compilerparams.ReferencedAssemblies.Add(Paths.AppendInstallPath("WPFHelpers.dll"));
            compilerparams.ReferencedAssemblies.Add(Paths.AppendInstallPath("Kernel.dll"));

            // Relative imported paths are resolved against the project path. Files that do not
            // exist are skipped without any message.
            foreach (string importedPath in ProjectSettingsHandler.ImportedNetControls)
            {
                string path = importedPath;
                if (!Path.IsPathRooted(path))
                {
                    path = Paths.GetPathAbsolutFromProjectPath(path, "");
                }

                if (File.Exists(path))
                {
                    compilerparams.ReferencedAssemblies.Add(path);
                }
            }

            compilerparams.GenerateInMemory = true;
            compilerparams.TempFiles = new TempFileCollection(Path.GetTempPath(), false);

            compilerparams.CompilerOptions = string.Format("/lib:@\"{0}\"", Path.GetFullPath(Process.GetCurrentProcess().MainModule.FileName));

            StringWriter sw = new StringWriter();

            //convert classes and interfaces to csharp code
            CodeGeneratorOptions opts = new CodeGeneratorOptions();
            opts.BlankLinesBetweenMembers = true;
            opts.IndentString = "\t";
            CSharpCodeProvider provider = new CSharpCodeProvider();
            // The options only affect layout (tabs and blank lines between members), not the
            // meaning of the generated source.
            provider.GenerateCodeFromCompileUnit(compileUnit, sw, opts);
            InterfaceSourceCode = sw.ToString();

            // A fresh writer keeps the class source from also containing the interface text
            // written above.
            sw = new StringWriter();
            provider.GenerateCodeFromCompileUnit(compileUnitClass, sw, opts);
            ClassSourceCode = sw.ToString();

            List<string> soruceCode = new List<string>() { InterfaceSourceCode, ClassSourceCode };

            //create a logical compiler
            LogicalCompiler compiler = new LogicalCompiler();

            //load assemblies into the logical compiler
            ParentDocument.loadAssemblyNetControl(compiler);

            // Graphics.dll is added after the document's own assemblies have been loaded into the
            // compiler.
            compiler.ImportList.Add(Paths.AppendInstallPath("Graphics.dll"));
            MemoryStream ms = new MemoryStream();
            Assembly assembly = null;
            Microsoft.CodeAnalysis.Emit.EmitResult emitResult;

            // The finally block disposes the stream whether Emit succeeds or throws. On success
            // the bytes have already been copied by ToArray, so the loaded assembly does not
            // depend on the stream.
            try
            {
                //compile source-code as an assembly and returns it as .net type
                emitResult = compiler.GenerateCode(soruceCode).Emit(ms);
                if (emitResult.Success)
                {
                    ms.Position = 0;
                    assembly = Assembly.Load(ms.ToArray());
                }
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
            }

            // Only diagnostics with Error severity go into the message; warnings are dropped. The
            // message is logged with the document's full name and editor reference, and null is
            // returned, so callers must handle a null type.
            if (!emitResult.Success || assembly == null)
            {
                string errors = "Compiler errors:\n";
                foreach (Microsoft.CodeAnalysis.Diagnostic diagnostic in emitResult.Diagnostics)
                {
                    if (diagnostic.Severity == Microsoft.CodeAnalysis.DiagnosticSeverity.Error)
                        errors = string.Concat(errors, diagnostic.GetMessage(), "\n");
                }

                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(errors, ParentDocument.FullNameDocument, GetEditorReference()));
                return null;
            }

            // For example, Name.Text "Button1" gives "Graphics.Objects.ScriptObjects.IButton1".
            // Assembly.GetType returns null if the compiled assembly has no such type.
            string fulltypename = string.Format("Graphics.Objects.ScriptObjects.I{0}", Name.Text);

            return assembly.GetType(fulltypename);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets logic elements and returns them by add them to the given parameter
        /// </summary>
        /// <param name="units">The list of logic start units</param>
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);

            LogicalUnit source = new LogicalUnit();
            LogicalFactory factory = new LogicalFactory();

            // Events whose script has no LogicalUnit are skipped. A unit is added to Config only
            // when its Id is non-empty. Config.GetLogics still runs once for every event that has
            // a unit, including ones whose unit was not added.
            for (int i = 0; i < Config.ControlEvents.Count(); i++)
            {
                if (Config.ControlEvents[i].EventsScript.LogicalUnit != null)
                {
                    if (Config.ControlEvents[i].EventsScript.LogicalUnit.Id.Length > 0)
                        Config.AddUnit(Config.ControlEvents[i].EventsScript.LogicalUnit);
                    Config.GetLogics(units);
                }
            }
        }
        #endregion

        #region Overrides methods
        /// <summary>
        /// Sets the initial state of all constant properties
        /// </summary>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            object formsControl = null;

            // Non-constant properties are skipped. The target object is found only when the first
            // constant property is reached and is then reused. If there are no constant
            // properties, no target is looked up.
            for (int i = 0; i < Config.ControlProperties.Count; i++)
            {
                PropertiesConfiguration pc = Config.ControlProperties[i];

                if (!pc.IsConstant)
                    continue;

                if (formsControl == null)
                {
                    // WPF controls use controlInstance directly. Windows Forms controls use the
                    // wrapped FormsControl when the component is a NetControlWrapper, and fall
                    // back to controlInstance otherwise.
                    if (Config.IsWPF)
                        formsControl = controlInstance;
                    else if (_component is NetControlWrapper)
                        formsControl = ((NetControlWrapper)_component).FormsControl;
                    else
                        formsControl = controlInstance;
                }

                // Each constant property is applied to the same resolved target, in the order the
                // properties appear in Config.ControlProperties.
                ApplyPropertyValue(pc, formsControl);
            }
        }
        #endregion
    }
}
