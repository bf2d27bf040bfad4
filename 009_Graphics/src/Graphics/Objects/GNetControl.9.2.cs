/*
 * Gathers the logical units declared in a .NET control's event scripts, applies constant
 * properties to the hosted control at start-up, and compiles the control's script interface at run
 * time. GetLogics lets the base class contribute first, then registers each event's unit with
 * Config before asking Config for its logic. SetObjectInitValues resolves the hosted control once
 * and passes it to each constant property. GetScriptInterfaceType turns two CodeDom units into C#
 * source, keeps both texts in properties, compiles them in memory and looks up the generated
 * interface by the control's name.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Chains;
using ConfigSuite.Factories;
using ConfigSuite.Internet;
using ConfigSuite.Project;
using ConfigSuite.ProjectSettings;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Properties;
using Graphics.Tools.Generics;
using Kernel.Basic;
using Kernel.Controls;
using Kernel.Helpers;
using Kernel.Logic;
using Memento.Basic.API;
using Memento.Basic.Chains;
using ScottPlot.Plottables;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ImageConverter = TagsGroupEditor.ImageConverter;
using Separator = System.Windows.Controls.Separator;
using TreeView = System.Windows.Controls.TreeView;
using static ConfigSuite.AttributeHelper.AttributeHelper;
using Color = System.Drawing.Color;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, Kernel.Tag.IEventHandler
    {

        #region Methods

        public override void GetLogics(
            IList<ILogicalUnit> units)
        {
            // Base units are added to the list before any unit from this control's event scripts.
            base.GetLogics(units);
            var unit = new LogicalUnit();
            var chainFactory = new LogicalFactory();
            for (int i = 0;
                i < Config.ControlEvents.Count();
                i++)
            {
                if (Config.ControlEvents[i].EventsScript.LogicalUnit != null)
                {
                    // A unit with an empty Id is not registered with Config, yet Config.GetLogics
                    // still runs for its event.
                    if (Config.ControlEvents[i].EventsScript.LogicalUnit.Id.Length > 0)
                    {
                        Config.AddUnit(
                            Config.ControlEvents[i].EventsScript.LogicalUnit);
                    }

                    // This call runs once for each event that has a unit, so with three such
                    // events Config.GetLogics is called three times on the same list.
                    Config.GetLogics(
                        units);
                }
            }
        }

        /// <summary>
        /// Set the object's initial values.
        /// </summary>
        public override void SetObjectInitValues()
        {
            object value = null;
            base.SetObjectInitValues();

            for (int i = 0; i < Config.ControlProperties.Count; i++)
            {
                PropertiesConfiguration property =
                    Config.ControlProperties[i];
                // Only constant properties are applied here.
                if (!property.IsConstant)
                    continue;

                // The target is resolved at the first constant property and reused for the rest,
                // so with no constant properties it is never resolved.
                if (value == null)
                {
                    if (Config.IsWPF)
                    {
                        value = controlInstance;
                    }
                    else if (_component is NetControlWrapper)
                    {
                        // For a Windows Forms control hosted through NetControlWrapper, properties
                        // go to the wrapped Forms control rather than to controlInstance.
                        value = ((NetControlWrapper)_component).FormsControl;
                    }
                    else
                    {
                        value = controlInstance;
                    }
                }
                SetExpressionOrValue(
                    property,
                    value);
            }
        }

        #endregion

        #region Helpers

        Type GetScriptInterfaceType()
        {
            CodeCompileUnit unit = BuildInterfaceUnit();
            CodeCompileUnit scriptUnit = BuildScriptCompileUnit();

            Assembly assembly = null;

            StringWriter writer = new StringWriter();

            CodeGeneratorOptions options = new CodeGeneratorOptions()
            {
                BlankLinesBetweenMembers = true,
                IndentString = "\t"
            };
            // Both units go through the same provider and options, so both generated sources use
            // tab indentation and blank lines between members.
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            provider.GenerateCodeFromCompileUnit(unit, writer, options);
            InterfaceSourceCode = writer.ToString();

            writer = new StringWriter();

            provider.GenerateCodeFromCompileUnit(
                scriptUnit, writer, options);

            ClassSourceCode = writer.ToString();

            List<string> sourceCode = new List<string>();
            sourceCode.Add(InterfaceSourceCode);
            sourceCode.Add(ClassSourceCode);

            LogicalCompiler compiler = new LogicalCompiler();
            // The document adds its referenced assemblies to the compiler, and Graphics.dll is
            // added from the install path so the script can reach this library's types.
            ParentDocument.loadAssemblyNetControl(compiler);
            compiler.ImportList.Add(Paths.AppendInstallPath("Graphics.dll"));

            using (MemoryStream stream = new MemoryStream())
            {
                var comp = compiler.GenerateCode(sourceCode);
                var result = comp.Emit(stream);

                if (result.Success)
                {
                    stream.Position = 0;
                    // The emitted bytes are loaded straight from memory, and no assembly file is
                    // written.
                    assembly = Assembly.Load(stream.ToArray());
                }
                else
                {
                    string data = "Compiler errors:\n";
                    // Only diagnostics of Error severity are collected, and warnings are left out
                    // of the logged message.
                    foreach (var diagnostic in result.Diagnostics)
                    {
                        if (diagnostic.Severity == Microsoft.CodeAnalysis.DiagnosticSeverity.Error)
                        {
                            data += diagnostic.GetMessage()
                                + "\n";
                        }
                    }
                    Logger.Log(
                           LogLevel.MessageSeverity.Error,
                           new Kernel.Messages.MessageData(
                               data,
                               ParentDocument.FullNameDocument,
                               GetEditorReference()));

                    // On a failed compile the errors are logged against this document and editor
                    // reference, and the caller gets null.
                    return null;
                }
            }
            if (assembly != null)
            {
                // The interface name is the control name prefixed with I, so a control named
                // Button1 gives Graphics.Objects.ScriptObjects.IButton1. GetType returns null if
                // no such type exists.
                return assembly.GetType(string.Format(
                    "Graphics.Objects.ScriptObjects.I{0}", Name.Text));
            }
            return null;
        }
        #endregion
    }
}
