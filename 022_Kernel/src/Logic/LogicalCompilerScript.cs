/*
 * Compiles generated script logic with Roslyn and maps compiler errors back to the logical units
 * that produced them. Compile and CompileTemplate both take the text from BuildCode and cut it
 * just before its second-to-last closing brace. They append one stub method per service name read
 * from the service path, each calling RunServiceClient, then close the class and namespace again
 * and pass the text through ParseServiceLine. Compile emits under LogicalCompiler.locker, can
 * write the DLL, and routes diagnostics into AddError or _allErrors before LogErrors reports them
 * with data from matches and _errorList. CompileTemplate instead loads the emitted assembly and
 * hands an instance of the generated class to the given units.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;


namespace Kernel.Logic
{
    public class LogicalCompilerScript : LogicalCompiler
    {
        /// <summary>
        /// Set to true as soon as BuildCode returns in Compile, even when units then fail and
        /// Compile returns false.
        /// </summary>
        private bool _codeBuilded;
        /// <summary>
        /// Every value here is appended to AdditionalSourceCode at each Compile or CompileTemplate
        /// call.
        /// </summary>
        private Dictionary<string, string> _netControlsSourceCode = new Dictionary<string, string>();

        public Dictionary<string, string> NetControlsSourceCode
        {
            get { return _netControlsSourceCode; }
        }

        public bool CodeBuilded
        {
            get { return _codeBuilded; }
        }

        protected override void AddError(int line, string error, ILogicalCompiler compiler)
        {
            var unit = FindUnitByLine(line);

            if (unit != null)
            {
                var errorLine = GetUnitErrorLine(line);
                AddErrorUnit(unit, line - errorLine - GetUpdateRegisteredEventsCount(line - errorLine, unit.ParsedCode) - (unit.FunctionHeader.Split('\n').Length - 1) + 1, error, compiler);

                return;
            }


            // With no owning unit, the error is logged at once under the compiler name and stored
            // with line -1 and no unit.
            var data = new MessageData(error, Name ?? "");
            Logger.Log(LogLevel.MessageSeverity.Error, data);
            AddErrorUnit(null, -1, error, compiler);
        }

        /// <summary>
        /// Reports the errors gathered in _errors; nothing is logged while _canLogErrors is false
        /// or an application is being validated.
        /// </summary>
        protected override void LogErrors()
        {
            var index = 0;
            string translatedError = null;
            if (!_canLogErrors || ValidatingApplication) return;
            foreach (var e in _errors)
            {
                index = e.Line;
                // Errors without a unit point the script editor at the stored line of this
                // compiler.
                if (e.Unit == null)
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(e.Error, _name, new ScriptGraphicEditorReference(_name, index, "", null)));
                    continue;
                }

                var parentElement = "";
                // Only the four graphic unit types supply a parent object name; for all other
                // units it stays empty.
                if (e.Unit is GLogicalExpr || e.Unit is GLogicalUnit || e.Unit is GLogicalExprItem || e.Unit is GLogicalUnitItem)
                    parentElement = ((GLogicalUnit)e.Unit).ParentObjectName ?? "";

                MessageData data;
                string functionName;
                // At runtime, errors not coming from a UOChild_ element get a runtime message
                // whose function name is prefixed with the compiler name when that name is not
                // empty.
                if (!parentElement.StartsWith("UOChild_") && ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (e.Compiler.Name == "") functionName = e.Unit.FunctionName;
                    else functionName = e.Compiler.Name + "_" + e.Unit.FunctionName;
                    data = new MessageData(string.Format(ConfigSuite.Internationalization.StringTable.Runtime_CompileErrors, e.Error, functionName), functionName, new RuntimeReference { Source = RuntimeSource.Graphics });
                }
                else
                {
                    var isTrigger = false;
                    translatedError = null;
                    // Translation from the recorded error ids and quoted identifiers is skipped
                    // for UOChild_ elements, which also never count as triggers.
                    if (!parentElement.StartsWith("UOChild_"))
                    {
                        translatedError = TranslateError(_errorList, e, matches);
                        isTrigger = e.Compiler.EditorType == "Trigger";
                    }

                    if (e.Compiler.Name == "") functionName = e.Unit.FunctionName;
                    else functionName = e.Compiler.Name;
                    var message = string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error, string.IsNullOrEmpty(translatedError) ? e.Error : translatedError, parentElement, e.Unit.FunctionName);
                    EditorReference editorRef;
                    // Trigger errors open the events editor; others open the graphic script editor
                    // at the element, line and function.
                    if (isTrigger) editorRef = new EventsEditorReference();
                    else editorRef = new ScriptGraphicEditorReference(parentElement, index, e.Unit.FunctionName, null);
                    data = new MessageData(message, functionName, null, Path, editorRef);
                }

                Logger.Log(LogLevel.MessageSeverity.Error, data);
            }
        }

        /// <summary>
        /// Builds, extends and emits the script assembly, and returns true only when the emit
        /// succeeds; any exception is logged and yields false.
        /// </summary>
        public override bool Compile(bool addServicesSignatures = true)
        {
            var result = false;
            try
            {
                string temp;
                string code = null;
                string serviceCode;
                var docLines = new List<string>();
                Errors.Clear();
                List<ILogicalUnit> completed = new List<ILogicalUnit>();
                var tSC = BuildCode(_name ?? "Tmp", completed);
                _codeBuilded = true;
                // Units that BuildCode could not build are reported with their own messages and
                // stop the compile before anything is emitted.
                if (completed != null && completed.Count > 0)
                {
                    foreach (var unit in completed)
                    {
                        Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(unit.ErrorMessage, unit.FunctionName));
                    }

                    return false;
                }

                temp = tSC;
                // The first cut drops the last closing brace. j1 then finds the second-to-last
                // one, the class end, so the stubs land inside the class.
                var j1 = temp.LastIndexOf("}");
                temp = temp.Substring(0, j1);
                j1 = temp.LastIndexOf("}");
                var path = Paths.ServicePath;
                GetDocuments(path, docLines);
                serviceCode = String.Empty;
                for (int i = 0; i < docLines.Count(); i++)
                {
                    // No stub is made for a name equal, ignoring case, to the first unit's
                    // function name. With no units at all, no stubs are made.
                    if (Units.Count > 0 && Units[0].FunctionName.ToUpper().CompareTo(docLines[i].ToUpper()) != 0)
                    {
                        serviceCode = serviceCode + "public void " + docLines[i] + "(ILogicalUnit sender) {Kernel.AppClient.RunServiceClientHelper.RunServiceClient(\"" + docLines[i] + "\");}\n\n";
                    }
                }

                temp = tSC;
                temp = temp.Substring(0, j1);
                // For "namespace N { class C { ... } }", this yields "namespace N { class C {
                // ...", then the stubs, then both closing braces.
                temp = temp + serviceCode + "}\r\n}\n";
                code = ParseServiceLine(temp);
                if (NetControlsSourceCode.Count > 0)
                {
                    foreach (var item in NetControlsSourceCode)
                    {
                        AdditionalSourceCode.Add(item.Value);
                    }
                }

                // A copy is used so the generated event code is never added to
                // AdditionalSourceCode itself.
                List<string> additional_sources = new List<string>(AdditionalSourceCode);
                additional_sources.Add(code); //source code generado por los eventos
                string temp_name = CompilerFile + ".temp";

                EmitResult compileResult;
                // The shared lock serialises emitting and file access with other compilers.
                lock (LogicalCompiler.locker)
                {
                    if (File.Exists(temp_name))
                        File.Delete(temp_name);

                    using (var ms = new MemoryStream())
                    {
                        compileResult = GenerateCode(additional_sources).Emit(ms);
                        // The assembly is always emitted to memory. It is written to CompilerFile
                        // only when GenerateDll is set and the emit succeeded.
                        if (GenerateDll && compileResult.Success)
                        {
                            FileStream file = File.Create(CompilerFile);
                            ms.WriteTo(file);
                            file.Flush();
                            file.Close();
                        }
                    }
                }

                if (compileResult != null)
                {
                    if (compileResult.Success)
                    {
                        LogWarnings();
                        result = true;
                    }
                    else
                    {
                        // Warnings treated as errors count as errors here.
                        var compilationErrors = compileResult.Diagnostics.Where(diagnostic => diagnostic.IsWarningAsError || diagnostic.Severity == DiagnosticSeverity.Error);
                        foreach (var diagnostic in compilationErrors)
                        {
                            var line = GetLine(diagnostic);
                            GetLineCharacter(diagnostic);
                            var lUnit = FindUnitByLine(line);

                            // Both lists gain one entry per error diagnostic, holding its quoted
                            // identifiers and its id, for TranslateError in LogErrors.
                            matches ??= new List<string[]>();
                            matches.Add((from m in Regex.Matches(diagnostic.GetMessage(), @"'[a-zA-Z_0-9]+'").OfType<Match>() select m.Value).ToArray());

                            _errorList ??= new List<string>();
                            _errorList.Add(diagnostic.Id);

                            // The first diagnostic of each unit, including the first with no unit,
                            // goes through AddError. Later ones for a known unit go to _allErrors
                            // with the same line mapping. Later ones with no unit are dropped.
                            if (completed.Contains(lUnit) == false)
                            {
                                AddError(line, diagnostic.GetMessage(), this);
                                completed.Add(lUnit);
                                continue;
                            }

                            if (lUnit == null) continue;

                            var errorLine = GetUnitErrorLine(line);
                            line = line - errorLine - GetUpdateRegisteredEventsCount(line - errorLine, lUnit.ParsedCode) - (lUnit.FunctionHeader.Split('\n').Length - 1) + 1;
                            _allErrors.Add(new CompilationError(lUnit, line, diagnostic.GetMessage(), this));
                        }

                        LogErrors();
                        LogWarnings();
                    }
                }

                // The temporary file is removed and the per-call lists are cleared and released so
                // the next compile starts empty.
                if (File.Exists(temp_name))
                    File.Delete(temp_name);

                if (completed != null)
                {
                    completed.Clear();
                    completed = null;
                }

                if (_errorList != null)
                {
                    _errorList.Clear();
                    _errorList = null;
                }

                if (matches != null)
                {
                    matches.Clear();
                    matches = null;
                }

                if (docLines != null)
                {
                    docLines.Clear();
                    docLines = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Compiles the generated source and gives units without a compiled object an instance of
        /// the generated class. Returns true only when the emit succeeds.
        /// </summary>
        public override bool CompileTemplate(List<ILogicalUnit> units)
        {
            var result = true;
            var returnResult = false;
            Errors.Clear();
            IList<string> docLines = new List<string>();
            var path = Paths.ServicePath;
            string temp = null;
            int j1 = 0;
            List<ILogicalUnit> completed = new List<ILogicalUnit>();
            // The source is assembled exactly as in Compile, with the same service stubs and brace
            // handling.
            var c = BuildCode(_name ?? "Tmp", completed);
            temp = c;
            j1 = temp.LastIndexOf("}");
            temp = temp.Substring(0, j1);
            j1 = temp.LastIndexOf("}");
            GetDocuments(path, docLines);
            var serviceCode = "";
            for (int i = 0; i < docLines.Count; i++)
            {
                if (Units[0].FunctionName.ToUpper().CompareTo(docLines[i].ToUpper()) != 0)
                {
                    serviceCode = serviceCode + "public void " + docLines[i] + "(ILogicalUnit sender) {Kernel.AppClient.RunServiceClientHelper.RunServiceClient(\"" + docLines[i] + "\");}\n\n";
                }
            }

            temp = c;
            temp = temp.Substring(0, j1);
            temp = temp + serviceCode + "}\r\n}\n";
            var code = ParseServiceLine(temp);

            if (NetControlsSourceCode.Count > 0)
            {
                foreach (var item in NetControlsSourceCode)
                {
                    AdditionalSourceCode.Add(item.Value);
                }
            }
            var additional_sources = new List<string>(AdditionalSourceCode);
            additional_sources.Add(code);
            string temp_name = CompilerFile + ".temp";
            // An existing DLL is copied to the temporary name; that copy is deleted again once
            // compiling is done.
            if (File.Exists(CompilerFile))
            {
                if (File.Exists(temp_name))
                    File.Delete(temp_name);
                File.Copy(CompilerFile, temp_name);
            }


            lock (LogicalCompiler.locker)
            {
                using (var ms = new MemoryStream())
                {
                    // Only the generated event code is passed to GenerateCode here.
                    var compileResult = GenerateCode(code).Emit(ms);
                    if (compileResult != null && compileResult.Success)
                    {
                        // Since result is always true, a successful emit sets the return value to
                        // true.
                        returnResult |= result;
                        // The type SmartView.CustomLogic.<Name> is looked up ignoring case. A null
                        // instance leaves every unit unchanged.
                        var o = Assembly.Load(ms.ToArray()).CreateInstance("SmartView.CustomLogic." + Name, true);
                        if (o != null)
                        {
                            foreach (var unit in units)
                            {
                                // Units that already hold a compiled object keep it.
                                if (unit.CompiledObject == null) unit.CompiledObject = o;
                            }
                        }
                    }
                    else
                    {
                        // A failed emit is logged through the runtime logger and the method
                        // returns false.
                        var msgError = string.Format(StringTable.Compile_Template_Error, Name);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, msgError);
                    }
                }
            }

            if (File.Exists(temp_name))
                File.Delete(temp_name);

            if (completed != null)
            {
                completed.Clear();
                completed = null;
            }

            if (docLines != null)
            {
                docLines.Clear();
                docLines = null;
            }
            return returnResult;
        }
    }
}
