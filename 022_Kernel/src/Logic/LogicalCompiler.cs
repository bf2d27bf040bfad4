/*
 * Compiles a list of logical units into one C# class with Roslyn, then reports any compile errors
 * against the unit that produced them. BuildCodeEx joins several pieces into one source text: a
 * generated header of using directives, a class declaration with the configured interfaces, each
 * unit's ParsedCode and the footer. While doing so it records in _startLines the generated line
 * where each unit begins. Compile adds stub methods for service scripts, rewrites service calls to
 * pass sender, and emits the assembly into memory and, when GenerateDll allows, to CompilerFile.
 * On failure, diagnostic lines are mapped back through _startLines to a unit, the class is rebuilt
 * with the failing units' DefaultCode, and LogErrors reports messages shaped by EditorType. The
 * validation flags, assembly cache, OnCompiled event and the locker object are static and shared
 * by every instance.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Kernel.Logic
{
    public partial class LogicalCompiler : ILogicalCompiler, IDisposable
    {
        /// <summary>
        /// Units in the order their code is placed in the generated class. FindUnitByLine reads
        /// this list at the same index it finds in _startLines.
        /// </summary>
        protected List<ILogicalUnit> _units = new List<ILogicalUnit>();
        /// <summary>
        /// 1-based line numbers in the generated source where each included unit's code starts,
        /// filled in ascending order by BuildCodeEx. GetUnitErrorLine and FindUnitByLine search it
        /// from the end for the last start that is not after a given line.
        /// </summary>
        protected List<int> _startLines = new List<int>();
        /// <summary>
        /// Class name of the generated class, stored after the Name setter has replaced its spaces
        /// and hyphens.
        /// </summary>
        protected string _name;

        /// <summary>
        /// Raw request to write the DLL. The GenerateDll getter combines it with the static
        /// application flags.
        /// </summary>
        protected bool _generateDll = false;
        /// <summary>
        /// Static flag shared by all compilers. While it is set, LogErrors and LogWarnings do
        /// nothing, and a DLL is written only if _compilingApplication is set too.
        /// </summary>
        private static bool _validatingApplication = false;
        private static bool _compilingApplication = false;
        /// <summary>
        /// Gates both LogErrors and LogWarnings for this instance.
        /// </summary>
        protected bool _canLogErrors = true;

        /// <summary>
        /// Cache for BaseFileName, which rebuilds it whenever it no longer matches the current
        /// _name.
        /// </summary>
        protected string _baseFilename;
        /// <summary>
        /// Output directory for CompilerFile. The Path setter adds a trailing separator, but this
        /// initial value is used as it is.
        /// </summary>
        protected string _path = Kernel.Helpers.Paths.ProjectPath;

        /// <summary>
        /// Selects how LogErrors shapes each message: "Trigger", "Service" and "Tunneling" have
        /// their own branches, and any other value gets a plain script reference.
        /// </summary>
        protected string _editorType = "";

        /// <summary>
        /// Namespaces emitted by Header as extra using directives, after the script references.
        /// </summary>
        protected string[] m_vAdditionalHeaders = new string[0];
        /// <summary>
        /// Interface names placed after the class name by BuildCodeEx, in array order.
        /// </summary>
        protected string[] m_vInterfaces = new string[0];

        /// <summary>
        /// Resource key suffixes indexed by an error's position in _errors, read by TranslateError.
        /// Compile empties it and sets it to null at its end.
        /// </summary>
        protected List<string> _errorList = new List<string>();
        /// <summary>
        /// Passed to every unit as UnitObjects in BuildCodeEx.
        /// </summary>
        public Dictionary<string, Type> _objects = new Dictionary<string, Type>();
        /// <summary>
        /// Names per type. BuildCodeEx merges all of them into one list before attaching them to
        /// each unit.
        /// </summary>
        public Dictionary<Type, List<string>> _propAndMethods = new Dictionary<Type, List<string>>();
        /// <summary>
        /// Format arguments for translated errors. TranslateError tests this field, not its match
        /// parameter, for the single-empty-array case. Compile sets it to null at its end.
        /// </summary>
        protected List<string[]> matches = new List<string[]>();

        /// <summary>
        /// Held only so that Dispose can dispose it when it implements IDisposable.
        /// </summary>
        private object _pane = null;
        private object _uiObject = null;

        /// <summary>
        /// Errors deduplicated by unit, message and line. Compile clears this list at the start of
        /// every run.
        /// </summary>
        protected List<ICompilationError> _errors = new List<ICompilationError>();
        /// <summary>
        /// Every error recorded by AddErrorUnit, duplicates included. It is never cleared by
        /// Compile, so it accumulates across runs.
        /// </summary>
        protected List<ICompilationError> _allErrors = new List<ICompilationError>();
        /// <summary>
        /// Extra sources parsed as separate syntax trees, placed ahead of the generated class in
        /// Compile.
        /// </summary>
        private IList<string> _additionalSourceCode = new List<string>();

        /// <summary>
        /// Static lock object shared by every instance. Compile holds it while emitting and while
        /// rebuilding the code after a failure.
        /// </summary>
        protected static string locker = "LogicalCompilerLocker";

        private bool _disposed = false;

        public Dictionary<string, Type> Objects { get => _objects; set => _objects = value; }
        public Dictionary<Type, List<string>> PropAndMethods { get => _propAndMethods; set => _propAndMethods = value; }

        /// <summary>
        /// Static event raised at the end of every BuildCodeEx, with the compiler that built the
        /// code as its argument.
        /// </summary>
        private static event MsgHandler OnCompiled;

        /// <summary>
        /// Removes any existing entry for the same method and target before adding, so registering
        /// one handler twice still leaves a single subscription.
        /// </summary>
        public static void RegisterOnCompiled(MsgHandler handler)
        {
            if (OnCompiled != null)
            {
                UnregisterOnCompiled(handler);
            }
            OnCompiled += handler;
        }

        /// <summary>
        /// Walks the invocation list and removes every entry whose method and target both match
        /// those of the handler.
        /// </summary>
        public static void UnregisterOnCompiled(MsgHandler handler)
        {
            if (OnCompiled == null)
            {
                return;
            }
            // The invocation list is a snapshot, so removing entries from the event inside the
            // loop does not disturb the iteration.
            var invocationList = OnCompiled.GetInvocationList();
            for (var i = 0; i < invocationList.Length; i++)
            {
                var method = invocationList[i];
                if (method.Method == handler.Method && method.Target == handler.Target)
                {
                    OnCompiled -= (MsgHandler)method;
                }
            }
        }

        /// <summary>
        /// Opens the generated namespace and lists its using directives in a fixed order. The fixed
        /// usings come first, then Windows Forms on Windows only, then one per script reference,
        /// then the user-function import, the additional headers and the numerics namespaces. The
        /// namespace brace is left open: BuildCodeEx closes the class, and Footer closes the
        /// namespace.
        /// </summary>
        protected virtual string Header
        {
            get
            {
                StringBuilder customPageCode = new StringBuilder();
                customPageCode.AppendLine("using System;");
                customPageCode.AppendLine("using System.Text;");
                customPageCode.AppendLine("using System.IO;");
                customPageCode.AppendLine("using System.Data.SqlClient;");
                customPageCode.AppendLine("using System.Data.Odbc;");
                customPageCode.AppendLine("using Kernel;");
                customPageCode.AppendLine("using Kernel.Tag;");
                customPageCode.AppendLine("using Kernel.Logic;");
                customPageCode.AppendLine("using ZentaDex.Libs;");
                customPageCode.AppendLine("using System.Collections.Generic;");
                customPageCode.AppendLine("using ServiceCommonTypes.Tags;");
                customPageCode.AppendLine("using System.Linq;");
                customPageCode.AppendLine("using LanguageEditor;");

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    customPageCode.AppendLine("using System.Windows.Forms;");
                }

                // A reference with a non-empty value becomes an alias. For example, key
                // "lib/Foo.dll" with value "F" gives "using F = Foo;", and an empty value gives
                // "using Foo;".
                foreach (KeyValuePair<string, string> item in ConfigSuite.ProjectSettings.ProjectSettingsHandler.ScriptReferences)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                        customPageCode.AppendLine($"using {item.Value} = {System.IO.Path.GetFileNameWithoutExtension(item.Key)};");
                    else
                        customPageCode.AppendLine($"using {System.IO.Path.GetFileNameWithoutExtension(item.Key)};");
                }

                // The extra using is emitted only when that exact function-library path is already
                // in ImportList, so its namespace resolves only when the assembly is referenced.
                if (ImportList.Contains(System.IO.Path.Combine(Kernel.Helpers.Paths.FunctionLibraryPath, "SmartView.CustomLogic.UserFunction.dll")))
                    customPageCode.AppendLine("using SmartView;");

                foreach (string impArea in AdditionalHeaders)
                {
                    customPageCode.AppendLine("using " + impArea + ";");
                }

                // Loads the numerics assembly from its file every time Header is read, and emits
                // each namespace of its types once, in the order first seen.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.UseNumericDll && File.Exists(Kernel.Helpers.Paths.DotNumericsPath))
                {
                    List<string> namespaceList = new List<string>();
                    Type[] types = Assembly.LoadFile(Kernel.Helpers.Paths.DotNumericsPath).GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (namespaceList.Contains(types[i].Namespace))
                            continue;

                        namespaceList.Add(types[i].Namespace);
                    }

                    foreach (string namespaceName in namespaceList)
                    {
                        customPageCode.AppendLine("using " + namespaceName + ";");
                    }
                }

                // ThisNamespace is shared with FullClassName, so the class compiled here is found
                // as ThisNamespace.Name.
                customPageCode.AppendLine("namespace " + ThisNamespace + "{");

                return customPageCode.ToString();
            }
        }

        public string[] AdditionalHeaders
        {
            get
            {
                return m_vAdditionalHeaders;
            }
            set
            {
                { m_vAdditionalHeaders = value; }
            }
        }

        public string[] Interfaces
        {
            get
            {
                return m_vInterfaces;
            }
            set
            {
                { m_vInterfaces = value; }
            }
        }

        public object Pane { set { _pane = value; } get { return _pane; } }

        public object UIObject { set { _uiObject = value; } get { return _uiObject; } }

        /// <summary>
        /// Closes the namespace that Header opened. BuildCodeEx closes the class just before
        /// appending this.
        /// </summary>
        protected virtual string Footer
        {
            get
            {
                return "}";
            }
        }

        /// <summary>
        /// Dictionary assigned to each unit's ScreenTagsDic while BuildCodeEx places that unit.
        /// </summary>
        public Dictionary<string, string> ScreenTagsDic { get => _screenTagsDic; set => _screenTagsDic = value; }
        private Dictionary<string, string> _screenTagsDic = new Dictionary<string, string>();

        protected int GetUpdateRegisteredEventsCount(int line, string parsedCode)
        {
            int count = 0;
            string[] lines = parsedCode.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                if (i > line)
                    break;

                if (lines[i].Contains("UpdateRegisteredEvents"))
                {
                    count++;
                    continue;
                }

                break;
            }
            return count;
        }

        protected int GetUnitErrorLine(int line)
        {
            if (_startLines == null)
                return 0;
            for (int i = _startLines.Count - 1; i >= 0; --i)
            {
                if (_startLines[i] <= line)
                {
                    return _startLines[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Same backward search as GetUnitErrorLine, but it returns the unit at the matching index.
        /// The result is null when line comes before the first start, or when _startLines is null.
        /// </summary>
        protected ILogicalUnit FindUnitByLine(int line)
        {
            if (_startLines == null)
                return null;
            for (int i = _startLines.Count - 1; i >= 0; --i)
            {
                if (_startLines[i] <= line)
                {
                    return _units[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counts the pieces between '\n' characters, so text ending in a newline counts one extra.
        /// For example, "a\nb\n" gives 3, which is the 1-based line number where appended text
        /// begins.
        /// </summary>
        protected int GetLineCount(string s)
        {
            return s.Split('\n').Length;
        }

        protected virtual void AddError(int line, string error, ILogicalCompiler compiler)
        {
            ILogicalUnit unit = FindUnitByLine(line);
            if (unit == null)
            {
                MessageData message = new MessageData(error, Name != null ? Name : "");
                Logger.Log(LogLevel.MessageSeverity.Error, message);
                AddErrorUnit(null, -1, error, compiler);
            }
            else
                AddErrorUnit(unit, line - GetUnitErrorLine(line), error, compiler);
        }

        /// <summary>
        /// The same CompilationError instance always goes into _allErrors, but goes into _errors
        /// only when no entry with the same unit, message and line is already there.
        /// </summary>
        protected void AddErrorUnit(ILogicalUnit unit, int line, string error, ILogicalCompiler compiler)
        {
            var err = new CompilationError(unit, line, error, compiler);
            if (!_errors.Exists(e => e.Unit == unit && e.Error.Equals(error) && e.Line == line))
            {
                _errors.Add(err);
            }
            _allErrors.Add(err);
        }

        /// <summary>
        /// Looks up resource "CompilerE_" plus the err entry at e's position in _errors, then
        /// formats it with the match entry at that same position. A missing resource gives "",
        /// which callers replace with e.Error. Any exception, such as a null list, a short list or
        /// a bad format, returns the raw e.Error.
        /// </summary>
        protected string TranslateError(List<string> err, ICompilationError e, List<string[]> match)
        {
            try
            {
                string error = StringTable.ResourceManager.GetString("CompilerE_" + err[_errors.IndexOf(e)], StringTable.Culture);

                if (error == null)
                    return "";

                if (matches.Count == 1 && matches[0].Length == 0)
                    return error;

                return string.Format(error, match[_errors.IndexOf(e)]);
            }
            catch (Exception)
            {
                return e.Error;
            }
        }

        protected virtual void LogErrors()
        {
            // Errors are neither logged nor marked ErrorLogged while the application is being
            // validated or when this compiler may not log.
            if (ValidatingApplication || !_canLogErrors)
                return;

            foreach (ICompilationError error in _errors)
            {
                int line = error.Line;

                // An error without a unit has nothing to attribute it to, so it is reported
                // against the compiler name and the raw line it was stored with.
                if (error.Unit == null)
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(error.Error, _name, new ScriptEditorReference(line)));
                    error.ErrorLogged = true;
                    continue;
                }

                MessageData message = null;

                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    // At runtime the unit is named compiler_function, or just the function when
                    // the compiler name is empty. For example, compiler "Pump" and function
                    // "OnStart" give "Pump_OnStart".
                    string unitName = error.Compiler.Name == "" ? error.Unit.FunctionName : error.Compiler.Name + "_" + error.Unit.FunctionName;

                    message = new MessageData(string.Format(StringTable.Runtime_CompileErrors, error.Error, unitName), unitName, new RuntimeReference() { Source = Kernel.Messages.RuntimeSource.Graphics });
                }
                else
                {
                    // Outside runtime every branch below prefers the translated text and falls
                    // back to the raw message when translation gives "".
                    string errorMessage = TranslateError(_errorList, error, matches);

                    if (error.Compiler.EditorType == "Trigger")
                    {
                        // The GeneralValidation_Error resource is itself the format string. It
                        // receives the message, the owner name and the function name as arguments
                        // 0 to 2.
                        string title = StringTable.GeneralValidation_Error;

                        string body = string.Format(title,
                        string.IsNullOrEmpty(errorMessage) ? error.Error : errorMessage,
                        error.Compiler.Name == "" ? error.Unit.FunctionName : error.Compiler.Name,
                        error.Unit.FunctionName);

                        string unit = error.Compiler.Name == "" ? error.Unit.FunctionName : error.Compiler.Name;

                        message = new MessageData(body, unit, null, Path, new EventsEditorReference(null, error.Unit.Id));
                    }
                    else if (error.Compiler.EditorType == "Service")
                    {
                        string[] lines = error.Unit.SourceCode.Split('\n');
                        int column = 0;

                        if (line > 1)
                            line--;

                        int row = line == 0 ? 0 : line - 1;

                        // The column is taken only when the unit's source has more than one line
                        // and row exists. Otherwise it stays 0.
                        if (lines.Length > 1 && lines.Length > row)
                            column = lines[row].Length - 1;

                        // A compiler named "ClassScriptBox" is reported under the function name,
                        // just like a compiler with an empty name.
                        string unit = error.Compiler.Name == "" || error.Compiler.Name == "ClassScriptBox" ? error.Unit.FunctionName : error.Compiler.Name;

                        message = new MessageData(string.IsNullOrEmpty(errorMessage) ? error.Error : errorMessage,
                        unit,
                        line.ToString(),
                        Path,
                        new ScriptEditorReference(error.Unit.FunctionName, line, 0, column));
                    }
                    else if (error.Compiler.EditorType == "Tunneling")
                    {
                        message = new MessageData(string.IsNullOrEmpty(errorMessage) ? error.Error : errorMessage,
                        error.Compiler.Name == "" ? error.Unit.FunctionName : error.Compiler.Name,
                        null,
                        Path,
                        new TunnelingEditorReference(error.Unit.FunctionName, line));
                    }
                    else
                    {
                        // Any editor type not matched above gets a plain script editor reference
                        // to the stored line.
                        message = new MessageData(string.IsNullOrEmpty(errorMessage) ? error.Error : errorMessage,
                        error.Compiler.Name == "" ? error.Unit.FunctionName : error.Compiler.Name,
                        null,
                        Path,
                        new ScriptEditorReference(line));
                    }
                }

                Logger.Log(LogLevel.MessageSeverity.Error, message);

                // Marked even when message building fell through to a default branch, because
                // every branch assigns a message before logging.
                error.ErrorLogged = true;
            }
        }

        /// <summary>
        /// Logs the warnings collected by units whose concrete type is LogicalUnit. Other unit
        /// types are skipped. Like LogErrors, it is silent during application validation or when
        /// this compiler may not log.
        /// </summary>
        protected void LogWarnings()
        {
            if (ValidatingApplication)
                return;

            if (!_canLogErrors)
                return;

            if (_units == null)
                return;

            foreach (ILogicalUnit unit in _units)
            {
                if (unit is LogicalUnit logicalUnit)
                {
                    if (logicalUnit.UnitWarnings == null || logicalUnit.UnitWarnings.Count <= 0)
                        continue;

                    foreach (ExpressionWarning warning in logicalUnit.UnitWarnings)
                    {
                        Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(warning.Message, logicalUnit.FunctionName, new ScriptEditorReference(warning.Line)));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the full class source and refills _startLines. With errorUnits null, every unit
        /// contributes ParsedCode. On a rebuild, listed units contribute DefaultCode and get no
        /// start line. The result is "" when _startLines, Interfaces or _units is null, which is
        /// the state after Clear or Dispose.
        /// </summary>
        protected string BuildCodeEx(string name, List<ILogicalUnit> errorUnits)
        {
            if (_startLines == null || Interfaces == null || _units == null)
                return "";
            _startLines.Clear();
            StringBuilder customPageCode = new StringBuilder();
            customPageCode.Append(Header);
            // For example, name "Pump" with Interfaces ["IA", "IB"] gives "public partial class
            // Pump : IA, IB{".
            string classDeclaration = string.Format("public partial class {0}", name);
            for (int i = 0; i < Interfaces.Length; i++)
            {
                if (i == 0)
                    classDeclaration += " : " + Interfaces[i];
                else
                    classDeclaration += (", " + Interfaces[i]);
            }
            classDeclaration += "{";
            customPageCode.AppendLine(classDeclaration);
            int nextStart = GetLineCount(customPageCode.ToString());

            for (int i = 0; i < _units.Count; i++)
            {
                if (_units[i] == null)
                    continue;

                try
                {
                    // A unit placed with DefaultCode records no start line, so lines inside it map
                    // to the unit placed before it.
                    if (errorUnits == null || !errorUnits.Contains(_units[i]))
                    {
                        // The start line is recorded before ParsedCode is read. Line and nextStart
                        // change only after ParsedCode returns.
                        _startLines.Add(nextStart);
                        try
                        {
                            _units[i].ScreenTagsDic = ScreenTagsDic;
                            _units[i].UnitObjects = _objects;

                            // A single list gathers every distinct name from all PropAndMethods
                            // entries. That same list is attached to each type key the unit lacks,
                            // so {T1:[a,b], T2:[b,c]} leaves both keys holding [a,b,c].
                            List<string> methods = new List<string>();

                            if (_units[i].uPropAndMethods == null)
                                _units[i].uPropAndMethods = new Dictionary<Type, List<string>>();

                            foreach (KeyValuePair<Type, List<string>> kvp in PropAndMethods)
                            {
                                foreach (string valor in kvp.Value)
                                {
                                    if (!methods.Contains(valor))
                                        methods.Add(valor);
                                }

                                if (!_units[i].uPropAndMethods.ContainsKey(kvp.Key))
                                    _units[i].uPropAndMethods.Add(kvp.Key, methods);
                            }

                            // ParsedCode may throw the script exceptions handled by the outer
                            // catches below.
                            string code = _units[i].ParsedCode;
                            _units[i].Line = nextStart;
                            // AppendLine adds the newline that GetLineCount does not see. A
                            // two-line unit starting at 4 therefore moves nextStart to 6, where
                            // the next unit really begins.
                            nextStart += GetLineCount(code);
                            customPageCode.AppendLine(code);
                        }
                        catch (Exception ex)
                        {
                            // The message is kept on the unit, and the exception is rethrown so
                            // that the outer handlers can record it.
                            _units[i].ErrorMessage = ex.Message;
                            if (nextStart < _startLines[_startLines.Count - 1])
                                _startLines.RemoveAt(_startLines.Count - 1);
                            throw;
                        }
                    }
                    else
                    {
                        customPageCode.AppendLine(_units[i].DefaultCode);
                    }
                }
                catch (ThreadAbortException)
                {
                    // A thread abort is passed on rather than being recorded as an error of this
                    // unit.
                    throw;
                }
                catch (Kernel.Exceptions.ExprException exprException)
                {
                    AddErrorUnit(_units[i], _units[i].Line - _units[i].FunctionHeader.Split('\n').Length, exprException.Message, this);
                    errorUnits?.Add(_units[i]);
                    continue;
                }
                catch (ScriptParseException parseException)
                {
                    // The exception's line is unit-relative, so one less than the header piece
                    // count is subtracted. For example, GetLine 5 with a FunctionHeader "a\nb"
                    // gives 4. On a rebuild the unit is added to errorUnits; on the first pass the
                    // list is null.
                    AddErrorUnit(_units[i], parseException.GetLine() - (_units[i].FunctionHeader.Split('\n').Length - 1), parseException.Message, this);
                    errorUnits?.Add(_units[i]);
                    continue;
                }
                catch (ScriptSyntaxException syntaxException)
                {
                    AddErrorUnit(_units[i], syntaxException.GetLine() - (_units[i].FunctionHeader.Split('\n').Length - 1), syntaxException.Message, this);
                    errorUnits?.Add(_units[i]);
                    continue;
                }
                catch (ScriptSemanticException semanticException)
                {
                    AddErrorUnit(_units[i], semanticException.GetLine() - (_units[i].FunctionHeader.Split('\n').Length - 1), semanticException.Message, this);
                    errorUnits?.Add(_units[i]);
                    continue;
                }
                catch (ScriptTranslationException translationException)
                {
                    AddErrorUnit(_units[i], translationException.GetLine() - (_units[i].FunctionHeader.Split('\n').Length - 1), translationException.Message, this);
                    errorUnits?.Add(_units[i]);
                    continue;
                }
                catch (Exception ex)
                {
                    // With an errorUnits list, the failure is logged and the unit is excluded.
                    // Without one, the error goes straight into _errors with line -1, skipping
                    // both the duplicate check and _allErrors.
                    if (errorUnits != null)
                    {
                        Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(StringTable.BuildCode_Exception, ex, name));
                        errorUnits.Add(_units[i]);
                    }
                    else
                    {
                        var err = new CompilationError(_units[i], -1, ex.Message, this);
                        _errors.Add(err);
                    }
                }
            }
            // Closes the class; Footer then closes the namespace.
            customPageCode.AppendLine("}");
            customPageCode.AppendLine(Footer);

            // Raised after every build, including ones where units failed and the rebuild pass in
            // Compile.
            if (OnCompiled != null)
            {
                OnCompiled(this);
            }

            return customPageCode.ToString();
        }

        /// <summary>
        /// Any exception that escapes BuildCodeEx is logged with CompilerFile, and "" is returned
        /// instead.
        /// </summary>
        protected virtual string BuildCode(string name, List<ILogicalUnit> errorUnits)
        {
            try
            {
                return BuildCodeEx(name, errorUnits);
            }
            catch (Exception x)
            {
                string reason = string.Format(StringTable.AssemblyLoadError, CompilerFile, x.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.System, reason);
                return "";
            }
        }

        private string FullClassName
        {
            get
            {
                return string.Format("{0}.{1}", ThisNamespace, _name);
            }
        }

        /// <summary>
        /// Always the fixed namespace prefix plus the current _name. Both branches assign the same
        /// value, so the cache follows every rename.
        /// </summary>
        protected string BaseFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_baseFilename))
                {
                    _baseFilename = "SmartView.CustomLogic." + _name;
                }
                else if (_baseFilename != "SmartView.CustomLogic." + _name )
                {
                    _baseFilename = "SmartView.CustomLogic." + _name;
                }

                return _baseFilename;
            }
        }

        private string FullBaseFileName
        {
            get
            {
                return _path + BaseFileName;
            }
        }

        /// <summary>
        /// Full output path. It relies on _path ending with a separator, which the Path setter
        /// ensures for values it receives.
        /// </summary>
        public string CompilerFile => FullBaseFileName + ".dll";

        public string DllFilename => BaseFileName + ".dll";

        /// <summary>
        /// Returns false unless a DLL was requested. During application validation it is true only
        /// while the application is also being compiled. Outside validation the request alone
        /// decides.
        /// </summary>
        public bool GenerateDll
        {
            get
            {
                if (!_generateDll)
                    return false;
                if (_validatingApplication)
                    return _compilingApplication;
                return true;
            }
            set
            {
                _generateDll = value;
            }
        }
        public static bool ValidatingApplication
        {
            get { return _validatingApplication; }
            set { _validatingApplication = value; }
        }
        public static bool CompilingApplication
        {
            get { return _compilingApplication; }
            set { _compilingApplication = value; }
        }

        public bool CanLogErrors
        {
            get
            {
                return _canLogErrors;
            }
            set
            {
                _canLogErrors = value;
            }
        }

        /// <summary>
        /// The getter gives "" while no name is set. The setter replaces every space and hyphen, so
        /// "My Pump-1" becomes "My___COMPILER___Pump___COMPILER___1"; a null value throws in
        /// Replace.
        /// </summary>
        public string Name
        {
            get
            {
                if (_name == null)
                    return "";
                return _name;
            }
            set
            {
                _name = value.Replace(" ", "___COMPILER___").Replace("-", "___COMPILER___");
            }
        }

        /// <summary>
        /// Adds the platform separator unless the value is null, empty or already ends with it. For
        /// example, "out" becomes "out" plus the separator, while "" stays "".
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = (string.IsNullOrEmpty(value) || value.EndsWith(System.IO.Path.DirectorySeparatorChar)) ? value : value + System.IO.Path.DirectorySeparatorChar;
            }
        }

        public string EditorType
        {
            get
            {
                return _editorType;
            }
            set
            {
                _editorType = value;
            }
        }

        /// <summary>
        /// The live list of reference file paths. GenerateCode locks on it while it builds
        /// references.
        /// </summary>
        public List<string> ImportList
        {
            get
            {
                return _imps;
            }
        }

        public List<ILogicalUnit> Units
        {
            get
            {
                return _units;
            }
        }

        protected List<string> _imps = new List<string>();

        protected string ThisNamespace = "SmartView.CustomLogic";

        /// <summary>
        /// Collects the names of all .script files under the service folder. Each "Name();" whose
        /// line does not start with "PHI" after trimming is rewritten to "Name(sender);". For
        /// example, "    Pump();" becomes "    Pump(sender);". The text is returned unchanged when
        /// there are no units.
        /// </summary>
        protected string ParseServiceLine(string sourceCode)
        {
            IList<string> methods = new List<string>();
            string parentText = sourceCode;
            string serviceFolderPath = Kernel.Helpers.Paths.ServicePath;

            GetDocuments(serviceFolderPath, methods);

            if (Units.Count <= 0)
                return parentText;

            for (int i = 0; i < methods.Count; i++)
            {
                int index = parentText.IndexOf($"{methods[i]}();");

                while (index > -1)
                {
                    // Scans back to the previous newline so that functionCode spans from the start
                    // of the call's line to the end of the call.
                    int j = index - 1;
                    while (parentText[j] != '\n')
                    {
                        j--;
                    }

                    string functionCode = parentText.Substring(j + 1, index + $"{methods[i]}();".Length - 1 - j);
                    // The next search starts one character before the end of the current match.
                    index = parentText.IndexOf($"{methods[i]}();", index + $"{methods[i]}();".Length - 1);

                    if (!functionCode.Trim().StartsWith("PHI"))
                    {
                        // callStart is the offset where the method name begins, because
                        // functionCode ends exactly at the end of the call.
                        int callStart = j + 1 + functionCode.Length - $"{methods[i]}();".Length;
                        parentText = parentText.Remove(callStart, $"{methods[i]}();".Length);
                        parentText = parentText.Insert(callStart, $"{methods[i]}(sender);");
                        // After the replacement, the search resumes past the inserted text, which
                        // already contains "(sender)".
                        index = parentText.IndexOf($"{methods[i]}();", callStart + $"{methods[i]}(sender);".Length - 1);
                    }
                }
            }

            return parentText;
        }

        public CSharpCompilation GenerateCode(string sourceCode)
        {
            return GenerateCode(new List<string>() { sourceCode });
        }

        /// <summary>
        /// Parses each source as its own syntax tree with the latest language version. The
        /// references array holds the core library in slot 0 and then one slot per import, in
        /// ImportList order.
        /// </summary>
        public CSharpCompilation GenerateCode(List<string> sourceCodes)
        {
            CSharpParseOptions options = CSharpParseOptions.Default.WithLanguageVersion(LanguageVersion.Latest);
            List<SyntaxTree> syntaxTrees = new List<SyntaxTree>();
            foreach (string sourceCode in sourceCodes)
            {
                syntaxTrees.Add(SyntaxFactory.ParseSyntaxTree(sourceCode, options));
            }

            MetadataReference[] references;

            lock (_imps)
            {
                references = new MetadataReference[_imps.Count + 1];
                // On Windows, the core library's folder is cut at the last backslash. TryGetDll
                // then uses that file, or the one in the highest-numbered sibling version folder.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    references[0] = MetadataReference.CreateFromFile(TryGetDll(typeof(object).Assembly.Location.Replace("/", @"\")
                        .Substring(0, typeof(object).Assembly.Location.LastIndexOf(@"\")),
                        System.IO.Path.GetFileName(typeof(object).Assembly.Location)));
                }
                else
                {
                    references[0] = MetadataReference.CreateFromFile(TryGetDll(typeof(object).Assembly.Location
                        .Substring(0, typeof(object).Assembly.Location.LastIndexOf("/")),
                        System.IO.Path.GetFileName(typeof(object).Assembly.Location)));
                }

                for (int i = 0; i < _imps.Count; i++)
                {
                    // On Linux, an import whose path contains "wpfhelpers" is replaced by the core
                    // library, and a missing file leaves its slot null. On other platforms every
                    // import is referenced whether or not the file exists.
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && _imps[i].Contains("wpfhelpers", StringComparison.OrdinalIgnoreCase))
                    {
                        references[i + 1] = MetadataReference.CreateFromFile((typeof(object)).Assembly.Location);
                    }
                    else if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || File.Exists(_imps[i]))
                    {
                        references[i + 1] = MetadataReference.CreateFromFile((_imps[i]));
                    }
                }

                // On Linux the framework is the runtime's own (trusted platform) assemblies, with
                // Kernel; imports that are not there, such as the Windows install's libraries, are
                // left out, and each file is referenced once.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    references = references.Where(r => r != null).Cast<PortableExecutableReference>()
                        .Concat(((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(System.IO.Path.PathSeparator)
                            .Append(typeof(LogicalCompiler).Assembly.Location).Select(f => MetadataReference.CreateFromFile(f)))
                        .GroupBy(r => r.FilePath).Select(g => (MetadataReference)g.First()).ToArray();
                }
            }

            // The assembly name is BaseFileName plus ".dll", matching the DllFilename property.
            string aID = string.IsNullOrEmpty(BaseFileName) ? "QuamelinSmartview.dll" : BaseFileName + ".dll";

            // Builds a release-optimized DLL with unsafe code disallowed. The desktop identity
            // comparer is used when matching assembly versions across references.
            return CSharpCompilation.Create(aID, syntaxTrees, references, new CSharpCompilationOptions(outputKind: OutputKind.DynamicallyLinkedLibrary, assemblyIdentityComparer: DesktopAssemblyIdentityComparer.Default, optimizationLevel: OptimizationLevel.Release, allowUnsafe: false));
        }

        /// <summary>
        /// Builds, patches and emits the code. It returns true only when the emit succeeds, and
        /// false on a failed emit or on any exception, which is logged. _errors is cleared first,
        /// so Errors reflects only this run.
        /// </summary>
        public virtual bool Compile(bool addServicesSignatures = true)
        {
            try
            {
                _errors.Clear();

                // "Tmp" is used as the class name when no name has been set.
                string resultCode = BuildCode(_name == null ? "Tmp" : _name, null);

                if (addServicesSignatures)
                {
                    IList<string> services = new List<string>();

                    // The last "}" closes the namespace and the one before it closes the class.
                    // Cutting at the second one lets the stubs go inside the class before both
                    // braces are rewritten. When BuildCode returned "", LastIndexOf gives -1,
                    // Substring throws, and the outer catch returns false.
                    int lastIndex = resultCode.LastIndexOf("}");
                    lastIndex = resultCode.Substring(0, lastIndex).LastIndexOf("}");

                    GetDocuments(Kernel.Helpers.Paths.ServicePath, services);

                    string signatures = "";

                    if (Units.Count > 0)
                    {
                        for (int i = 0; i < services.Count; i++)
                        {
                            // Services are compared case-insensitively and skipped when they match
                            // the first unit's function name or the compiler name. Units[0] must
                            // be a LogicalUnit for this cast.
                            if (((LogicalUnit)Units[0]).FunctionName.ToUpper().CompareTo(services[i].ToUpper()) == 0)
                                continue;

                            if (Name.ToUpper().CompareTo(services[i].ToUpper()) == 0)
                                continue;

                            // Each stub accepts a sender and does nothing. This matches the
                            // "Name(sender);" form that ParseServiceLine writes into calls.
                            signatures += "public void " + services[i] + "(ILogicalUnit sender) {return;}\n\n";
                        }
                    }

                    resultCode = resultCode.Substring(0, lastIndex) + signatures + "}\r\n}\n";

                    services.Clear();
                    services = null;
                }

                // Service calls are rewritten after the stubs are added, so calls to other
                // services resolve to those stubs.
                resultCode = ParseServiceLine(resultCode);

                if (resultCode != null)
                {
                    // Rewrites the uppercase boolean returns into C# literals.
                    resultCode = resultCode.Replace("return TRUE;", "return true;");
                    resultCode = resultCode.Replace("return FALSE;", "return false;");
                }

                // Additional sources come first and the generated class comes last. The failure
                // path depends on that when it replaces the last element.
                List<string> sourceCode = new List<string>(AdditionalSourceCode);
                sourceCode.Add(resultCode);

                Microsoft.CodeAnalysis.Emit.EmitResult compiled = null;

                lock (locker)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        CSharpCompilation c = GenerateCode(sourceCode);
                        compiled = c.Emit(memoryStream);

                        // The emitted bytes are written only when the emit succeeded, and the
                        // file is truncated first so no old bytes remain at its end.
                        if (GenerateDll && compiled.Success && Directory.Exists(Path))
                        {
                            FileStream cilStream = File.Create(CompilerFile);
                            memoryStream.WriteTo(cilStream);
                            cilStream.Flush();
                            cilStream.Close();
                        }
                    }
                }

                if (compiled != null)
                {
                    if (compiled.Success)
                    {
                        // Of all warnings, only CS0162 (unreachable code) is reported. It is
                        // attributed to the first unit, with a unit-relative line and a 0-based
                        // column.
                        IEnumerable<Diagnostic> warnings = compiled.Diagnostics.Where(diagnostic => diagnostic.Severity == DiagnosticSeverity.Warning);

                        foreach (Diagnostic diagnostic in warnings)
                        {
                            if (diagnostic.Id != "CS0162")
                                continue;

                            int line = GetLine(diagnostic);
                            int column = GetLineCharacter(diagnostic);

                            Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(StringTable.LogicalCompiler_UnreachableCodeDetected, ((LogicalUnit)Units[0]).FunctionName, new ScriptEditorReference(((LogicalUnit)Units[0]).FunctionName, line - GetUnitErrorLine(line), column)));
                        }

                        return true;
                    }

                    // Each error diagnostic is recorded through AddError, and its unit is
                    // collected once. A diagnostic outside every unit adds a single null entry.
                    List<ILogicalUnit> failingUnits = new List<ILogicalUnit>();

                    IEnumerable<Diagnostic> failures = compiled.Diagnostics.Where(diagnostic => diagnostic.IsWarningAsError || diagnostic.Severity == DiagnosticSeverity.Error);

                    foreach (Diagnostic diagnostic in failures)
                    {
                        int line = GetLine(diagnostic);

                        GetLineCharacter(diagnostic);

                        AddError(line, diagnostic.GetMessage(), this);

                        ILogicalUnit unit = FindUnitByLine(line);
                        if (!failingUnits.Contains(unit))
                            failingUnits.Add(unit);
                    }

                    // The rebuild puts DefaultCode in place of the failing units and stores it as
                    // the last source. It also refills _startLines and raises OnCompiled again,
                    // but it does not emit.
                    lock (locker)
                    {
                        if (sourceCode.Count > 0)
                        {
                            sourceCode.RemoveAt(sourceCode.Count - 1);
                            resultCode = BuildCode(_name, failingUnits);
                            sourceCode.Add(resultCode);
                        }
                    }

                    // Logged after the rebuild, using the errors recorded during both the failed
                    // compile and the rebuild.
                    LogErrors();

                    if (failingUnits != null)
                    {
                        failingUnits.Clear();
                        failingUnits = null;
                    }
                }

                // Reached only when the emit did not succeed, because success returns earlier.
                // These lists are emptied and dropped before falling through to false.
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

                if (sourceCode != null)
                {
                    sourceCode.Clear();
                    sourceCode = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, ex);
            }

            return false;
        }

        /// <summary>
        /// Always reports success here; derived compilers may override it.
        /// </summary>
        public virtual bool CompileTemplate(List<ILogicalUnit> units)
        {
            return true;
        }

        /// <summary>
        /// Converts Roslyn's 0-based line to the 1-based numbering used in _startLines. It returns
        /// -1 when there is no diagnostic or no location.
        /// </summary>
        public int GetLine(Diagnostic diagnostic)
        {
            if (diagnostic != null && diagnostic.Location != null)
            {
                FileLinePositionSpan lineSpan = diagnostic.Location.GetLineSpan();
                LinePosition position = lineSpan.StartLinePosition;
                return position.Line + 1;
            }
            return -1;
        }

        /// <summary>
        /// Returns the 0-based column of the diagnostic's start, or -1 when there is no diagnostic
        /// or no location.
        /// </summary>
        public int GetLineCharacter(Diagnostic diagnostic)
        {
            if (diagnostic != null && diagnostic.Location != null)
            {
                FileLinePositionSpan lineSpan = diagnostic.Location.GetLineSpan();
                LinePosition position = lineSpan.StartLinePosition;
                return position.Character;
            }
            return -1;
        }

        /// <summary>
        /// Walks depth-first, adding a folder's subfolders before its own "*.script" files. Names
        /// are taken through GetNameFromPath, and duplicates from different folders are kept.
        /// </summary>
        protected virtual void GetDocuments(string path, IList<string> docs)
        {
            string[] childPaths = Kernel.Helpers.Paths.GetDirectories(path);
            if (childPaths != null)
            {
                foreach (string childPath in childPaths)
                {
                    GetDocuments(childPath, docs);
                }
            }
            foreach (string file in Kernel.Helpers.Paths.GetFiles(path, "*.script"))
            {
                docs.Add(Kernel.Helpers.Paths.GetNameFromPath(file));
            }
        }

        /// <summary>
        /// Gives the unit this compiler's compiled instance when one exists. Otherwise it returns
        /// false and leaves the unit untouched.
        /// </summary>
        public bool SetUnitCompiledObject(ILogicalUnit oUnit)
        {
            if (_compiledObject != null)
            {
                oUnit.CompiledObject = _compiledObject;
                return true;
            }
            return false;
        }

        private object _compiledObject = null;

        /// <summary>
        /// Static cache of loaded assemblies keyed by path, shared by every instance and locked on
        /// itself for changes.
        /// </summary>
        private static Dictionary<string, Assembly> _assembliesCache = new Dictionary<string, Assembly>();

        public static void RemoveAssemblyFromCache(string assemblyPath)
        {
            if (_assembliesCache == null)
                return;

            lock (_assembliesCache)
            {
                if (_assembliesCache.ContainsKey(assemblyPath))
                    _assembliesCache.Remove(assemblyPath);
            }
        }

        /// <summary>
        /// Clears the cache, or recreates it if it has been set to null.
        /// </summary>
        public static void ResetCacheAssemblies()
        {
            if (_assembliesCache == null)
            {
                _assembliesCache = new Dictionary<string, Assembly>();
                return;
            }

            lock (_assembliesCache)
            {
                _assembliesCache.Clear();
            }
        }

        /// <summary>
        /// Calls a public parameterless "Dispose" on the compiled instance if reflection finds one,
        /// then clears every unit's CompiledObject. Any exception along the way is swallowed.
        /// </summary>
        public void Unload()
        {
            try
            {
                if (_compiledObject != null)
                {
                    MethodInfo mi = _compiledObject.GetType().GetMethod("Dispose");
                    if (mi != null)
                    {
                        mi.Invoke(_compiledObject, null);
                    }
                }

                if (_units != null)
                {
                    foreach (ILogicalUnit t in _units)
                    {
                        t.CompiledObject = null;
                    }
                }
            }
            catch
            {

            }
        }

        public IList<ICompilationError> Errors
        {
            get
            {
                return _errors;
            }
        }

        public IList<ICompilationError> AllErrors
        {
            get
            {
                return _allErrors;
            }
        }

        /// <summary>
        /// Returns the path of dll in directory when that file exists. Otherwise it checks sibling
        /// folders whose names contain only digits, dots and hyphens, parsed as versions, from
        /// highest to lowest, and returns the first that contains dll. If none does, the original
        /// path is returned.
        /// </summary>
        public string TryGetDll(string directory, string dll)
        {
            List<Version> versions;

            string dllPath = System.IO.Path.Combine(directory, dll);

            if (!File.Exists(dllPath))
            {
                // The parent folder is cut at the last backslash, so for C:\rt\8.0.1 the siblings
                // searched are the folders under C:\rt.
                string diretorioAtual = directory.Replace("/", @"\")
                        .Substring(0, directory.LastIndexOf(@"\"));
                string[] directoriesArray = Directory.GetDirectories(diretorioAtual).Select(s => s.Substring(s.LastIndexOf("\\") + 1)).ToArray();

                int i = 0;

                versions = new List<Version>();

                for (string s; i < directoriesArray.Length; i++)
                {
                    s = directoriesArray[i];

                    if (Regex.IsMatch(s, "^[0-9.-]+$"))
                    {
                        versions.Add(new Version(s));
                        continue;
                    }
                }

                // Sorting and then reversing orders the versions from highest to lowest. With
                // 7.0.0, 8.0.1 and 8.0.4, the folder 8.0.4 is tried first.
                versions.Sort();
                versions.Reverse();

                foreach (Version version in versions)
                {
                    if (File.Exists(System.IO.Path.Combine(diretorioAtual + "\\" + version.ToString(), dll)))
                    {
                        dllPath = System.IO.Path.Combine(diretorioAtual + "\\" + version.ToString(), dll);
                        return dllPath;
                    }
                }
            }

            return dllPath;
        }

        #region ILogicalCompiler

        public event ClassLoadDelegate ClassLoadEvent;

        /// <summary>
        /// Same pattern as RegisterOnCompiled: earlier matching entries are removed first, so the
        /// handler ends up subscribed once.
        /// </summary>
        public void RegisterOnClassLoadEvent(ClassLoadDelegate handler)
        {
            if (ClassLoadEvent != null)
            {
                UnregisterOnClassLoadEvent(handler);
            }
            ClassLoadEvent += handler;
        }

        /// <summary>
        /// Unlike UnregisterOnCompiled, only the method is compared, so entries for that method are
        /// removed whatever their target.
        /// </summary>
        public void UnregisterOnClassLoadEvent(ClassLoadDelegate handler)
        {
            if (ClassLoadEvent == null)
            {
                return;
            }
            var invocationList = ClassLoadEvent.GetInvocationList();
            for (var i = 0; i < invocationList.Length; i++)
            {
                var method = invocationList[i];
                if (method.Method == handler.Method)
                {
                    ClassLoadEvent -= (ClassLoadDelegate)method;
                }
            }
        }

        public IList<string> AdditionalSourceCode => _additionalSourceCode;

        /// <summary>
        /// Empties the working collections and sets most of them to null. Afterwards BuildCodeEx
        /// returns "" because _units, _startLines and Interfaces are null, while _imps stays as an
        /// empty list.
        /// </summary>
        public void Clear()
        {
            _units.Clear();
            _units = null;
            _imps.Clear();
            _errors.Clear();
            _errors = null;
            m_vAdditionalHeaders = null;
            _additionalSourceCode.Clear();
            _additionalSourceCode = null;
            _screenTagsDic.Clear();
            _screenTagsDic = null;
            _startLines.Clear();
            _startLines = null;
            m_vInterfaces = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes each unit and each error, then drops the references. Errors appear in both
        /// _errors and _allErrors as the same instances, which is harmless because a second Dispose
        /// on a CompilationError does nothing. The pane and UI object are disposed only when they
        /// implement IDisposable. _disposed is set even when disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_units != null)
                {
                    for (int i = 0; i < _units.Count; i++)
                    {
                        _units[i].Dispose();
                        _units[i] = null;
                    }
                    _units.Clear();
                    _units = null;
                }

                if (_startLines != null)
                {
                    _startLines.Clear();
                    _startLines = null;
                }

                if (m_vAdditionalHeaders != null)
                {
                    for (int i = 0; i < m_vAdditionalHeaders.Length; i++)
                    {
                        m_vAdditionalHeaders[i] = null;
                    }
                    m_vAdditionalHeaders = null;
                }

                if (m_vInterfaces != null)
                {
                    for (int i = 0; i < m_vInterfaces.Length; i++)
                    {
                        m_vInterfaces[i] = null;
                    }
                    m_vInterfaces = null;
                }

                if (_errors != null)
                {
                    for (int i = 0; i < _errors.Count; i++)
                    {
                        _errors[i].Dispose();
                        _errors[i] = null;
                    }
                    _errors.Clear();
                    _errors = null;
                }

                if (_allErrors != null)
                {
                    for (int i = 0; i < _allErrors.Count; i++)
                    {
                        _allErrors[i].Dispose();
                        _allErrors[i] = null;
                    }
                    _allErrors.Clear();
                    _allErrors = null;
                }

                if (_additionalSourceCode != null)
                {
                    for (int i = 0; i < _additionalSourceCode.Count; i++)
                    {
                        _additionalSourceCode[i] = null;
                    }
                    _additionalSourceCode.Clear();
                    _additionalSourceCode = null;
                }

                if (_pane != null)
                {
                    IDisposable paneDisposable = _pane as IDisposable;
                    if (paneDisposable != null)
                    {
                        paneDisposable.Dispose();
                    }
                    _pane = null;
                }

                if (_uiObject != null)
                {
                    IDisposable tempDisposable = _uiObject as IDisposable;
                    if (tempDisposable != null)
                    {
                        tempDisposable.Dispose();
                    }
                    _uiObject = null;
                }

                _name = null;
                _baseFilename = null;
                _path = null;
            }

            _disposed = true;
        }
        #endregion

        #region ScriptError
        /// <summary>
        /// Holds one recorded error: the unit (null when the line maps to no unit), the
        /// unit-relative line (-1 when unmapped), the message and the compiler. LogErrors sets
        /// ErrorLogged after reporting it.
        /// </summary>
        public class CompilationError : ICompilationError, IDisposable
        {
            private ILogicalUnit _unit;
            private int _line;
            private string _error;
            private ILogicalCompiler _compiler;
            private bool _errorLogged = false;
            private bool disposedValue = false;

            public CompilationError(ILogicalUnit unit, int line, string error, ILogicalCompiler compiler)
            {
                _unit = unit;
                _line = line;
                _error = error;
                _compiler = compiler;
            }

            public ILogicalUnit Unit { get { return _unit; } }

            public int Line { get { return _line; } }

            public string Error { get { return _error; } }

            public ILogicalCompiler Compiler { get { return _compiler; } }

            public bool ErrorLogged { get { return _errorLogged; } set { _errorLogged = value; } }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The first call drops the references, and disposedValue makes every later call do
            /// nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        _unit = null;
                        _error = null;
                        _compiler = null;
                    }

                    disposedValue = true;
                }
            }
        }
        #endregion
    }
}
