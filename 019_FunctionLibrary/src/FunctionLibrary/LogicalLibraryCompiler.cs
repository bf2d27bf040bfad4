/*
 * Turns the function library's logical units into one C# source text, and parses user function
 * code into signatures, summaries and public static members. BuildCode wraps each unit's parsed
 * code in its own static class, between a header of using directives and a namespace. It records
 * where each unit starts and logs failures through the active editor reference; GetBuildCode and
 * ParseMethods both build through it. FunctionDefinitions, FindSignatures, FindSummary and
 * FixToPublicStatic scan raw text by counting parentheses and braces. Both events are static, so
 * their handlers are shared by every instance.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using Kernel;
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Kernel.Exceptions;
using Kernel.Logic;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using Kernel.Messages;
using MessageBox = System.Windows.Forms.MessageBox;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
#endregion

namespace FunctionLibrary
{
	public class LogicalLibraryCompiler : LogicalCompiler
	{
		/// <summary>
		/// Static, so the handler that supplies the active editor reference is shared by every
		/// compiler instance; BuildCode reads it only when a unit fails.
		/// </summary>
		static event GetActiveViewReferenceHandler OnGetActiveViewReference;
		/// <summary>
		/// Raised with the compiler as argument at the end of every BuildCode run, whether or not
		/// any unit failed.
		/// </summary>
		static event MsgHandler OnCompiled;

		public static void RegisterOnGetActiveViewReference(GetActiveViewReferenceHandler handler)
		{
			// Any registered handler with the same method is removed first, so registering one
			// method twice leaves a single copy.
			if (OnGetActiveViewReference != null)
				UnregisterOnGetActiveViewReference(handler);
			OnGetActiveViewReference += handler;
		}
		public static void UnregisterOnGetActiveViewReference(GetActiveViewReferenceHandler handler)
		{
			if (OnGetActiveViewReference == null) return;
			// The invocation list is copied before the loop, so removing handlers inside it
			// doesn't disturb the iteration.
			Delegate[] delegates = OnGetActiveViewReference.GetInvocationList();
			for (int i = 0; i < delegates.Length; i++)
			{
				Delegate d = delegates[i];
				// Handlers are matched by method only, so a handler with the same method on
				// another object is removed as well.
				if (d.Method == handler.Method)
					OnGetActiveViewReference -= (GetActiveViewReferenceHandler)d;
			}
		}

		private static EditorReference OnGetActiveViewReferenceHandler()
		{
			// Returns null when no handler is registered; with several handlers, the delegate
			// returns the value of the last one called.
			if (OnGetActiveViewReference != null) return OnGetActiveViewReference();
			return null;
		}
		public static void RegisterOnCompiled(MsgHandler handler)
		{
			// A handler is added only while none is registered, so there is at most one OnCompiled
			// handler and a second registration is ignored until the first is removed.
			if (OnCompiled == null)
				OnCompiled += handler;
		}
		public static void UnregisterOnCompiled(MsgHandler handler)
		{
			if (OnCompiled == null) return;
			Delegate[] delegates = OnCompiled.GetInvocationList();
			for (int i = 0; i < delegates.Length; i++)
			{
				Delegate d = delegates[i];
				// Unlike the view-reference event, both the method and the target must match.
				if (d.Method == handler.Method && d.Target == handler.Target)
					OnCompiled -= (MsgHandler)d;
			}

		}
		#region LogicalCompiler Members
		protected override string Header
		{
			get
			{
				// Rebuilt on every read: fixed framework usings, then one per configured script
				// reference, then the numeric library's namespaces, and last an opened namespace
				// brace that Footer closes.
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("using System;");
				sb.AppendLine("using System.Collections;");
				sb.AppendLine("using System.Collections.Generic;");
				sb.AppendLine("using System.Globalization;");
				sb.AppendLine("using System.IO;");
				sb.AppendLine("using System.Linq;");
				sb.AppendLine("using System.Runtime.InteropServices;");
				sb.AppendLine("using System.Security.Cryptography;");
				sb.AppendLine("using System.Text;");
				sb.AppendLine("using System.Text.RegularExpressions;");
				sb.AppendLine("using System.Windows;");
				// Windows Forms is referenced on Windows only (LogicalFactory), as the script header takes it.
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
					sb.AppendLine("using System.Windows.Forms;");
				sb.AppendLine("using ZentaDex.Libs;");
				foreach (var lib in ProjectSettingsHandler.ScriptReferences)
				{
					// The reference key is a file name whose extension is dropped to get the
					// namespace, and a non-empty value makes it an alias: key "Foo.Bar.dll" with
					// value "" gives "using Foo.Bar;", and with value "FB" gives "using FB =
					// Foo.Bar;".
					if (string.IsNullOrEmpty(lib.Value))
						sb.AppendLine(string.Format("using {0};", System.IO.Path.GetFileNameWithoutExtension(lib.Key)));
					else
						sb.AppendLine(string.Format("using {0} = {1};", lib.Value, System.IO.Path.GetFileNameWithoutExtension(lib.Key)));
				}

				if (ProjectSettingsHandler.UseNumericDll && File.Exists(Paths.DotNumericsPath))
				{
					List<string> namespaces = new List<string>();
					// The library is loaded and its types enumerated on each Header read; each
					// distinct namespace becomes one using directive, in first-seen order.
					Type[] types = Assembly.LoadFile(Paths.DotNumericsPath).GetTypes();
					for (int i = 0; i < types.Length; i++)
					{
						if (!namespaces.Contains(types[i].Namespace))
							namespaces.Add(types[i].Namespace);
					}
					foreach (string ns in namespaces)
						sb.AppendLine(string.Format("using {0};", ns));
					namespaces.Clear();
				}

				// The doubled brace is the format escape for a literal "{"; BuildCode sets
				// ThisNamespace before it reads Header.
				sb.AppendLine(string.Format("namespace {0}{{", ThisNamespace));

				return sb.ToString();
			}
		}

		protected override string Footer
		{
			get
			{
				return "}";
			}
		}

		public string GetBuildCode(string name, ILogicalUnit addedCode, bool compileOne = false)
		{
			// Builds source with addedCode appended to the units for the duration of the call.
			// With compileOne the other units are set aside, so the source holds addedCode alone,
			// and they are put back in their original order afterwards. errorUnits is null, so
			// failing units aren't collected.
			string ret;
			List<ILogicalUnit> savedUnits = new List<ILogicalUnit>();

			if (compileOne)
			{
				foreach (var i in _units)
					savedUnits.Add(i);
				_units.Clear();
			}

			_units.Add(addedCode);
			ret = BuildCode(name, null);
			_units.Remove(addedCode);

			if (compileOne)
			{
				foreach (var i in savedUnits)
					_units.Add(i);
			}
			savedUnits.Clear();
			savedUnits = null;
			return ret;
		}

		protected override string BuildCode(string name, List<ILogicalUnit> errorUnits)
		{
			// The namespace and base file name are fixed here because Header, read just below,
			// uses ThisNamespace.
			ThisNamespace = "SmartView";
			_baseFilename = "SmartView.FunctionLibrary";
			// Rebuilt from scratch each run: one entry per unit whose parsed code was placed, in
			// unit order, so compiler line numbers can be mapped back to a unit.
			_startLines.Clear();
			StringBuilder sb = new StringBuilder();
			sb.Append(Header);

			int lineCount = GetLineCount(sb.ToString());
			// When errorUnits is passed, units already in it get their DefaultCode, and units that
			// throw a non-expression exception are added to it. A second call with the same list
			// therefore builds around the failing units.
			for (int i = 0; i < _units.Count; i++)
			{
				sb.AppendLine(string.Format("public static class {0}{{", _units[i].FunctionName));

				try
				{
					if (null == errorUnits || !errorUnits.Contains(_units[i]))
					{
						// The unit's start is the line after those counted so far; with a 20-line
						// header, the first unit records 21.
						_startLines.Add(lineCount + 1);
						try
						{
							string tmp;
							tmp = _units[i].ParsedCode;

							lineCount += GetLineCount(tmp) + 1;
							sb.AppendLine(tmp);
						}
						catch (Exception e)
						{
							// When ParsedCode throws, lineCount hasn't moved past the entry just
							// added, so the entry is dropped and the failed unit leaves no start
							// line; the rethrow passes the failure to the handlers below.
							if (lineCount < _startLines[_startLines.Count - 1])
								_startLines.RemoveAt(_startLines.Count - 1);
							throw;
						}
					}
					else
					{
						sb.AppendLine(_units[i].DefaultCode);
						// The class line and the closing brace are counted with the default code.
						lineCount += GetLineCount(_units[i].DefaultCode) + 2;
					}
				}
				catch (ExprException exc)
				{
					// An expression error keeps its line. The active editor reference is reused if
					// it belongs to the function library; otherwise a new one points at this unit
					// and line. Unlike the general case below, the unit isn't added to errorUnits.
					AddErrorUnit(_units[i], exc.Line, exc.Message, this);

					FunctionLibraryEditorReference editorReference = OnGetActiveViewReferenceHandler() as FunctionLibraryEditorReference;
					if (editorReference != null)
					{
						editorReference.m_sSignature = _units[i].FunctionName;
						editorReference.m_iLine = exc.Line;
					}
					else
						editorReference = new FunctionLibraryEditorReference(_units[i].FunctionName, name, exc.Line);

					Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(exc, name, editorReference));

				}
				catch (Exception exc)
				{
					// Other failures carry no line (-1). The unit is added to errorUnits when a
					// list was passed, so the next build with that list uses its DefaultCode.
					AddErrorUnit(_units[i], -1, exc.Message, this);

					FunctionLibraryEditorReference editorReference = OnGetActiveViewReferenceHandler() as FunctionLibraryEditorReference;

					if (editorReference != null)
						editorReference.m_sSignature = _units[i].FunctionName;
					else
						editorReference = new FunctionLibraryEditorReference(_units[i].FunctionName, name, -1);
					Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(StringTable.BuildCode_Exception, exc, name, editorReference));

					if (errorUnits != null)
						errorUnits.Add(_units[i]);
				}
				// The closing brace is written even when the unit failed, so the class stays
				// balanced and the remaining units still build.
				sb.AppendLine("}");
			}
			sb.AppendLine(Footer);

			if (OnCompiled != null)
				OnCompiled(this);
			return sb.ToString();
		}
		#endregion

		public List<string> ParseMethods()
		{
			// Compiles the current units and lists the public methods they declare, or returns an
			// empty list when emission fails; the build inside also raises OnCompiled.
			List<string> oMethodsReferenced = new List<string>();
			// The output path is a new temp file name with "tmp" replaced by "dll" across the
			// whole path.
			var fi = new FileInfo(System.IO.Path.GetTempFileName()).FullName.Replace("tmp", "dll");
			var src = BuildCode(_name == null ? "Tmp" : _name, null);

			EmitResult result;
			// The lock on locker serializes emission and the file write among callers that share
			// that lock object.
			lock (locker)
			{
				using (var ms = new MemoryStream())
				{
					result = GenerateCode(src).Emit(ms);
					var fs = File.OpenWrite(fi);
					ms.WriteTo(fs);
					fs.Flush();
					fs.Close();
				}
			}

			if (result != null && result.Success)
			{
				// The assembly is loaded from its bytes rather than from the file path.
				var a = Assembly.Load(File.ReadAllBytes(fi));

				oMethodsReferenced = ParseMethods(a);
			}

			return oMethodsReferenced;
		}

		public List<string> ParseMethodsText()
		{
			// Works on raw source rather than on a build. Every unit's SourceCode is joined with
			// no separator and scanned by FindSignatures without logging, so any line that isn't a
			// signature makes it throw.
			List<string> oMethodsReferenced = new List<string>();
			string sCode = "";

			for (int i = 0; i < _units.Count; i++)
			{
				string sCodeUnit = _units[i].SourceCode;
				sCode += sCodeUnit;
			}

			return FindSignatures(sCode, false);

		}

        public List<string> ParseMethods(Assembly oAssembly)
		{
			// Takes each method of every exported type whose module is the assembly's own. This
			// drops inherited framework methods such as ToString, and the framework type names are
			// then rewritten as C# keywords.
			List<string> oMethodsReferenced = new List<string>();

			foreach (Type type in oAssembly.GetExportedTypes())
			{
				var methods = type.GetMethods();
				MemberInfo[] members = type.GetMembers();

				foreach (MethodInfo method in methods)
				{
					//filter out framework methods
					if (method.Module.Name.CompareTo(oAssembly.ManifestModule.Name) == 0)
					{
						string item = method.ToString();

						// Plain substring replacements applied in this order; "Int32 Add(Int32,
						// Int32)" becomes "int Add(int, int)".
						item = item.Replace("Byte", "byte");
						item = item.Replace("SByte", "sbyte");
						item = item.Replace("Int32", "int");
						item = item.Replace("UInt32", "uint");
						item = item.Replace("Int16", "short");
						item = item.Replace("UInt16", "ushort");
						item = item.Replace("Int64", "long");
						item = item.Replace("UInt64", "ulong");
						item = item.Replace("Single", "float");
						item = item.Replace("Double", "double");
						item = item.Replace("Char", "char");
						item = item.Replace("Boolean", "bool");
						item = item.Replace("Object", "object");
						item = item.Replace("String", "string");
						item = item.Replace("Decimal", "decimal");
						
						oMethodsReferenced.Add(item);
					}
				}
				methods = null;
			}

			return oMethodsReferenced;
		}

		/// <summary>
		/// Return C# definitions (signatures) from function library code.
		/// </summary>
		/// <param name="sCode">C# function library code.</param>
		/// <returns>C# definitions.</returns>
		public string FunctionDefinitions(string sCode, bool addLog = false)
		{
			// Reduces code to its declarations: parameter lists spread over several lines are
			// joined, then each top-level brace block is cut out. An empty string comes back when
			// parentheses don't balance or are absent. The joined text, bodies kept, comes back
			// when braces don't balance or are absent.
			string definitions = "";
			int pOpen, pClose, pos, braceLevel;
			string s;

			braceLevel = 0;
			pOpen = 0;
			pClose = 0;
			pos = 0;

			// Only one pass is made: each pair of spaces becomes one, and a space before a line
			// end is dropped.
			sCode = sCode.Replace("  ", " ");
			sCode = sCode.Replace(" \r\n", "\r\n");

			List<TextToEscape> OrginalText = new List<TextToEscape>();
			// Quoted text is swapped out so that parentheses inside string literals aren't counted
			// or joined; NormalizeQuotes puts it back.
			if (sCode.Contains("\""))
				sCode = LogicalHelper.CleanQuotes(sCode, ref OrginalText);

			//we need to count parenthesis
			if (sCode.Split('(').Length != sCode.Split(')').Length || !sCode.Contains('('))
			{
				// Split yields one more piece than there are separators, so equal lengths mean
				// equal counts of "(" and ")". With addLog, the warning names the check that
				// failed.
				if (addLog)
				{
					if (!sCode.Contains("("))
						Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.UserFunction_Error_NoOpenParenthesis);
					else
						Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.UserFunction_Error_OpenCloseParenthesis);
				}
				sCode = LogicalHelper.NormalizeQuotes(sCode, OrginalText);
				return definitions;
			}

			//put parameters written over several lines on one line
			while (pos < sCode.Length && pos >= 0)
			{
				// A line comment is skipped to its line end; when it is on the last line, IndexOf
				// gives -1 and the loop stops.
				if (pos + 1 < sCode.Length && sCode[pos] == '/' && sCode[pos + 1] == '/')
				{
					pos = sCode.IndexOf("\r\n", pos);
					continue;
				}

				if (sCode[pos] == '(')
				{
					// From each "(", the scan runs to the next ")"; if the text ends first, an
					// empty result is returned.
					pOpen = pos;
					while (sCode[pos] != ')')
					{
						pos++;
						if (pos >= sCode.Length)
							return definitions;
					}
					pClose = pos;

					if (pClose + 1 < sCode.Length)
					{
						// A ")" followed by ";" or ")" marks a call or statement rather than a
						// signature, so it is left alone. A following "]" closes an attribute such
						// as DllImport and is kept with the span.
						if (sCode[pClose + 1] == ';' || sCode[pClose + 1] == ')')
						{
							pos++;
							continue;
						}
						if (sCode[pClose + 1] == ']')
							pClose++;
					}

					s = sCode.Substring(pOpen, pClose - pOpen + 1);
					// Line breaks inside the span become spaces, and the span is put back. The
					// scan resumes just after its "(" so nested parentheses are seen.
					s = s.Replace("\r\n", " ");

					sCode = sCode.Remove(pOpen, pClose - pOpen + 1);
					sCode = sCode.Insert(pOpen, s);
					pos = pOpen;
				}
				pos++;
			}
			sCode = LogicalHelper.NormalizeQuotes(sCode, OrginalText);

			pos = 0;
			pOpen = 0;
			pClose = 0;

			//we need to count chaves
			if (sCode.Split('{').Length != sCode.Split('}').Length || !sCode.Contains('{'))
				return sCode;

			//remove function bodies
			while (sCode.IndexOf('{') >= 0)
			{
				// Tracks brace depth from pos. When a top-level block closes, it is cut out from
				// its "{" to its "}" and the scan restarts. pos wraps to 0 at the end, the loop
				// runs until no "{" is left, and it returns early if a "}" comes before its "{".
				// "int f(int a){return a;}" becomes "int f(int a)".
				char ch = sCode[pos];
				if (ch == '{')
				{
					braceLevel++;
					if (braceLevel == 1)
						pOpen = pos;
				}

				if (ch == '}')
				{
					braceLevel--;
					if (braceLevel < 0)
						return sCode;

					if (braceLevel == 0)
					{
						pClose = pos;
						if (pOpen != pClose)
						{
							sCode = sCode.Remove(pOpen, pClose - pOpen + 1);
							pOpen = 0;
							pClose = 0;
							// pOpen was just reset to 0, so pos becomes -1 and the increment below
							// restarts the scan at 0.
							pos = pOpen - 1;
						}
					}
				}

				pos++;
				if (pos >= sCode.Length)
					pos = 0;
			}

			return sCode;
		}

		/// <summary>
		/// Return C# signatures from function library code.
		/// </summary>
		/// <param name="code">C# function library code.</param>
		/// <returns>C# signatures.</returns>
		public List<string> FindSignatures(string code, bool addLog = false)
		{
			// Tabs are removed, and the text is split on both CR and LF with empty entries dropped
			// and each trimmed, so each declaration line is checked on its own.
			string[] lines = FunctionDefinitions(code, addLog).Replace("\t", "").Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

			List<string> usedFunctions = new List<string>();

			foreach (string module in lines)
			{
				if (module.StartsWith("///"))
					continue;

				// A line is kept when it has "(" after its first character, a ")" after that, and
				// starts with "public static " or "[DllImport"; an attribute line and its extern
				// declaration count as separate entries.
				if (module.IndexOf('(') > 0 && module.IndexOf(')') > module.IndexOf('('))
				{
					if (module.StartsWith("public static ") || module.StartsWith("[DllImport"))
					{
						usedFunctions.Add(module);
						continue;
					}
				}

				// Any other line stops the whole scan, and the exception carries that line with
				// the modifier words removed.
				string s = module.Replace("public", "").Replace("static", "").Trim();
				throw new UserFunctionParseException(string.Format(StringTable.UserFunctionError_InvalidStringPosition, s), s, false);
			}

			return usedFunctions;
		}


		/// <summary>
		/// Return C# definitions (signatures) from function library code, each with its summary.
		/// </summary>
		/// <param name="sCode">C# function library code.</param>
		/// <returns>C# definitions.</returns>
		public Dictionary<string, string> FindSummary(string sCode)
		{
			// Pairs each declaration with the "///" lines before it. Summary lines accumulate
			// until a public static signature line takes them and the collection resets. Other
			// lines are ignored, a signature with no summary maps to an empty string, and a
			// repeated signature makes Add throw.
			sCode = FunctionDefinitions(sCode);

			string currentFunc = "";
			string currentSummary = "";
			Dictionary<string, string> functionSummary = new Dictionary<string, string>();

			// Splitting on CR and then stripping LF handles CRLF line ends.
			string[] code = sCode.Split('\r');

			for (int i = 0; i < code.Length; i++)
			{
				code[i] = code[i].Replace("\n", "");
				code[i] = code[i].Trim();
				if (code[i].Length > 0)
				{
					if (code[i].IndexOf('(') > 0 && code[i].IndexOf(')') > code[i].IndexOf('(') && code[i].StartsWith("public static "))
					{
						currentFunc = code[i];
						functionSummary.Add(currentFunc, currentSummary);
						currentFunc = "";
						currentSummary = "";
					}
					else if (code[i].StartsWith("///"))
					{
						currentSummary = currentSummary + code[i] + "\r\n";
					}
				}
			}

			return functionSummary;
		}

		/// <summary>
		/// Fix incomplete functions signatures. 
		/// </summary>
		/// <param name="sCode">Function library C# code.</param>
		/// <param name="sGlobalVariables">Existing global variables or static SmartView global variables that user code might refer to.</param>
		public static string FixToPublicStatic(string sCode, ref List<string> sGlobalVariables)
		{
			// Rewrites user code so that each top-level function and DllImport comes back as
			// public static. Modifiers are stripped, comments outside function bodies removed and
			// parameter lists joined onto one line. The code is then split into DllImports,
			// brace-delimited functions and ";"-ended definitions, which go to sGlobalVariables
			// instead of the result. Leftover text throws UserFunctionParseException, and
			// unbalanced or missing parentheses or braces return the partly rewritten text.
			List<string> dllImports = null;
			List<string> functionBlocks = null;
			List<TextToEscape> preserve = new List<TextToEscape>();
			string sModuleLevelCode;
			string sModuleLevelDefinition;
			string sBody;
			int OpenParenthesis, nStartModuleLevelDefinition, nEndModuleLevelDefinition, pos, pComment, nLength;

			try
			{
				functionBlocks = new List<string>();
				// Created when null. Being passed by reference, the list keeps what was added even
				// if parsing later throws.
				if (sGlobalVariables == null)
					sGlobalVariables = new List<string>();
				dllImports = new List<string>();

				OpenParenthesis = 0;
				nStartModuleLevelDefinition = 0;
				nEndModuleLevelDefinition = 0;
				pos = 0;

				//avoid dup spaces
				while (sCode.IndexOf("  ") >= 0)
					sCode = sCode.Replace("  ", " ");

				// Access and static modifiers are removed as whole words outside string literals,
				// and "public static" is added back later. String literals match first and are
				// kept as they are, and the line ends are left untouched.
				sCode = Regex.Replace(sCode, @"""(?:\\.|[^""\\\r\n])*""|\b(?:private|protected|public|static)\b", m => m.Value.StartsWith("\"") ? m.Value : "");

				//change summary to phi summary as we don't want it to be removed with the comments
				while (sCode.Contains("///"))
				{
					// The first "///" line still present has every "///" up to its line end turned
					// into a PhiSummary marker, so the "//" removal below leaves doc comments
					// alone; the markers become "///" again after it.
					pComment = sCode.IndexOf("///");
					if (sCode.Substring(pComment).Contains("\r\n"))
					{
						nLength = sCode.Substring(pComment).IndexOf("\r\n");
						string summary = sCode.Substring(pComment, nLength);
						summary = summary.Replace("///", " PhiSummary ");
						sCode = sCode.Remove(pComment, nLength);
						sCode = sCode.Insert(pComment, summary);
					}
					else
						sCode = sCode.Replace("///", " PhiSummary ");
				}

				//protect comments, regions and chaves inside function bodies
				while (sCode.Contains("{"))
				{
					// Each pass takes the first "{" and the first "}". When the "{" comes first,
					// the span between them has its comments, regions and braces replaced by
					// markers that survive the removal below. A "}" before any "{" is masked on
					// its own so the loop advances. The loop ends once no literal "{" is left, and
					// every marker becomes a brace again later.
					nStartModuleLevelDefinition = sCode.IndexOf("{");
					nEndModuleLevelDefinition = sCode.IndexOf("}");
					if (nEndModuleLevelDefinition == -1)
						break;

					if (nStartModuleLevelDefinition <= nEndModuleLevelDefinition)
					{
						sBody = sCode.Substring(nStartModuleLevelDefinition, nEndModuleLevelDefinition - nStartModuleLevelDefinition + 1);
						sBody = sBody.Replace("//", " PhiBarra ");
						sBody = sBody.Replace("/*", " PhiBarraLinha ");
						sBody = sBody.Replace("*/", " PhiBarraLinhaEnd ");
						sBody = sBody.Replace("#region", " Phiregion ");
						sBody = sBody.Replace("#endregion", " Phiendregion ");
						sBody = sBody.Replace("{", " PhiChaveOpen ");
						sBody = sBody.Replace("}", " PhiChaveEnd ");

						sCode = sCode.Remove(nStartModuleLevelDefinition, nEndModuleLevelDefinition - nStartModuleLevelDefinition + 1);
						sCode = sCode.Insert(nStartModuleLevelDefinition, sBody);
					}
					else
					{
						sCode = sCode.Remove(nEndModuleLevelDefinition, 1);
						sCode = sCode.Insert(nEndModuleLevelDefinition, " PhiChaveEnd ");
					}
				}

				//comment lines and regions
				while (sCode.Contains("//"))
				{
					// A line comment is removed with its line end; one on the last line is cut to
					// the end of the text.
					pComment = sCode.IndexOf("//");
					nLength = sCode.Substring(pComment).IndexOf("\r\n");
					if (nLength < 0)
						sCode = sCode.Remove(pComment);
					else
						sCode = sCode.Remove(pComment, nLength + "\r\n".Length);
				}
				while (sCode.Contains("/*"))
				{
					pComment = sCode.IndexOf("/*");
					nLength = sCode.Substring(pComment).IndexOf("*/");
					sCode = sCode.Remove(pComment, nLength + "*/".Length);
				}
				while (sCode.Contains("#region"))
				{
					// A #region line loses its text but keeps its line end, and #endregion lines
					// below are handled the same way.
					pComment = sCode.IndexOf("#region");
					nLength = sCode.Substring(pComment).IndexOf("\r\n");
					sCode = sCode.Remove(pComment, nLength);
				}
				while (sCode.Contains("#endregion"))
				{
					pComment = sCode.IndexOf("#endregion");
					nLength = sCode.Substring(pComment).IndexOf("\r\n");
					if (nLength <= -1)
						sCode = sCode.Remove(pComment);
					else
						sCode = sCode.Remove(pComment, nLength);
				}

				// Markers go back to their original tokens, and the spaces added around them go
				// too.
				sCode = sCode.Replace(" PhiChaveOpen ", "{");
				sCode = sCode.Replace(" PhiChaveEnd ", "}");
				sCode = sCode.Replace(" PhiBarra ", "//");
				sCode = sCode.Replace(" PhiBarraLinha ", "/*");
				sCode = sCode.Replace(" PhiBarraLinhaEnd ", "*/");
				sCode = sCode.Replace(" Phiregion ", "#region");
				sCode = sCode.Replace(" Phiendregion ", "#endregion");
				sCode = sCode.Replace(" PhiSummary ", "///");

				pos = 0;
				// With no "(" there is nothing to join, so the text returns with modifiers and
				// outside comments already stripped.
				if (!sCode.Contains('('))
					return sCode;

				if (sCode.Contains("\""))
					sCode = LogicalHelper.CleanQuotes(sCode, ref preserve);

				if (sCode.Split('(').Length != sCode.Split(')').Length)
				{
					sCode = LogicalHelper.NormalizeQuotes(sCode, preserve);
					return sCode;
				}

				//put parameters written over several lines on one line
				while (pos < sCode.Length)
				{
					// The same joining as in FunctionDefinitions: a parenthesized span not
					// followed by ";" or ")" has its line breaks turned into spaces, keeping an
					// attribute's closing "]".
					if (sCode[pos] == '(')
					{
						nStartModuleLevelDefinition = pos;
						while (sCode[pos] != ')')
						{
							pos++;
							if (pos >= sCode.Length)
								return sCode;
						}
						nEndModuleLevelDefinition = pos;

						if (nEndModuleLevelDefinition + 1 < sCode.Length)
						{
							if (sCode[nEndModuleLevelDefinition + 1] == ';' || sCode[nEndModuleLevelDefinition + 1] == ')')
							{
								pos++;
								continue;
							}
							if (sCode[nEndModuleLevelDefinition + 1] == ']')
								nEndModuleLevelDefinition++;
						}

						sModuleLevelDefinition = sCode.Substring(nStartModuleLevelDefinition, nEndModuleLevelDefinition - nStartModuleLevelDefinition + 1);
						sModuleLevelDefinition = sModuleLevelDefinition.Replace("\r\n", " ");
						sCode = sCode.Remove(nStartModuleLevelDefinition, nEndModuleLevelDefinition - nStartModuleLevelDefinition + 1);
						sCode = sCode.Insert(nStartModuleLevelDefinition, sModuleLevelDefinition);
						pos = nStartModuleLevelDefinition;
					}
					pos++;
				}
				sCode = LogicalHelper.NormalizeQuotes(sCode, preserve);

				//DLL imports
				while (sCode.Contains("[DllImport("))
				{
					// Each DllImport runs from "[DllImport(" through the next ";", so the
					// attribute and its extern declaration come out together. One with no ";"
					// after it stays in place and ends this loop.
					nStartModuleLevelDefinition = sCode.IndexOf("[DllImport(");
					nEndModuleLevelDefinition = sCode.IndexOf(";", nStartModuleLevelDefinition);
					if (nEndModuleLevelDefinition == -1)
						break;

					dllImports.Add(sCode.Substring(nStartModuleLevelDefinition, nEndModuleLevelDefinition + 1 - nStartModuleLevelDefinition));
					sCode = sCode.Remove(nStartModuleLevelDefinition, nEndModuleLevelDefinition + 1 - nStartModuleLevelDefinition);
				}

				//module level definitions and functions
				pos = 0;
				nStartModuleLevelDefinition = 0;
				nEndModuleLevelDefinition = 0;
				if (sCode.Contains('{'))
				{
					if (sCode.Split('{').Length != sCode.Split('}').Length)
						return sCode;

					while (sCode.IndexOf('{') >= 0)
					{
						// OpenParenthesis counts brace depth. A ";" at depth 0 ends a definition,
						// stored in sGlobalVariables as "public static ..." without line breaks
						// unless already there. A "}" closing depth 0 ends a function block
						// running from the front. Both are cut from the front and the scan
						// restarts, so "int n = 1; int F(){return n;}" yields global "public
						// static int n = 1;" and the block " int F(){return n;}".
						char ch = sCode[pos];
						if (ch == ';' && OpenParenthesis == 0)
						{
							sModuleLevelDefinition = sCode.Substring(nStartModuleLevelDefinition, pos + 1 - nStartModuleLevelDefinition);
							sCode = sCode.Remove(0, pos + 1);
							pos = nStartModuleLevelDefinition = nEndModuleLevelDefinition = 0;

							sModuleLevelDefinition = "public static " + sModuleLevelDefinition.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
							if (!sGlobalVariables.Contains(sModuleLevelDefinition))
								sGlobalVariables.Add(sModuleLevelDefinition);
						}

						if (ch == '{')
							OpenParenthesis++;

						if (ch == '}')
						{
							OpenParenthesis--;
							if (OpenParenthesis < 0)
								break;

							if (OpenParenthesis == 0)
							{
								nEndModuleLevelDefinition = pos;
								if (nStartModuleLevelDefinition != nEndModuleLevelDefinition)
								{
									functionBlocks.Add(sCode.Substring(nStartModuleLevelDefinition, nEndModuleLevelDefinition + 1 - nStartModuleLevelDefinition));
									sCode = sCode.Remove(0, nEndModuleLevelDefinition + 1);
									nStartModuleLevelDefinition = 0;
									nEndModuleLevelDefinition = 0;
									// pos becomes -1, so the increment below restarts the scan at
									// 0.
									pos = nStartModuleLevelDefinition - 1;
								}
							}
						}

						pos++;
						if (pos >= sCode.Length)
							pos = 0;
					}
				}

				//nothing but functions, DLL imports and definitions is allowed
				string[] restOfCode = sCode.Split('\r');
				// Whatever the scan left must be blank; the first non-blank line is reported
				// trimmed and stops the rewrite.
				for (int i = 0; i < restOfCode.Length; i++)
				{
					if (!string.IsNullOrEmpty(restOfCode[i].Trim()))
						throw new UserFunctionParseException(string.Format(StringTable.UserFunctionError_InvalidStringPosition, restOfCode[i].Trim()), restOfCode[i].Trim(), true);
				}

				sModuleLevelCode = "";

				foreach (string dllImport in dllImports)
				{
					// DllImport text is handled line by line. The attribute line must hold a
					// quoted string and end in "]", or the syntax error is thrown; it is copied as
					// written. Other lines are trimmed and have "extern" widened to "public static
					// extern", which fits because the modifiers were stripped earlier.
					List<string> dllImportLines = dllImport.Split('\r').ToList();
					for (int i = 0; i < dllImportLines.Count; i++)
					{
						string line = dllImportLines[i];
						if (line.ToUpper().StartsWith("[DLLIMPORT"))
						{
							preserve = new List<TextToEscape>();
							LogicalHelper.CleanQuotes(line, ref preserve);
							if (preserve.Count == 0 || !line.EndsWith("]"))
								throw new UserFunctionParseException(string.Format(StringTable.UserFunctionError_DllImportSintaxError, line), line, true);

							LogicalHelper.NormalizeQuotes(line, preserve);
							sModuleLevelCode = string.Concat(sModuleLevelCode, line, "\r\n");
						}
						else
						{
							line = RemoveLeadingBlanks(line);
							line = line.TrimStart(' ').TrimEnd(' ').TrimStart('\r').TrimEnd('\r').TrimStart('\n').TrimEnd('\n');
							sModuleLevelCode += string.Format("{0}\r\n", line.Replace("extern", "public static extern"));
						}
					}
				}

				foreach (string block in functionBlocks)
				{
					// A function without a leading summary gets "public static " in front; one
					// starting with "///" is rebuilt line by line so the prefix lands on its
					// signature.
					string function = RemoveLeadingBlanks(block);
					function = function.TrimStart(' ').TrimEnd(' ').TrimStart('\r').TrimEnd('\r').TrimStart('\n').TrimEnd('\n');

					if (!function.StartsWith("///"))
					{
						sModuleLevelCode += string.Format("public static {0}\r\n", function);
						continue;
					}

					//summary goes before the function definition
					string[] summary = function.Split('\r');
					string summaryCode = "";
					bool searchSignature = true;

					for (int i = 0; i < summary.Length; i++)
					{
						summary[i] = summary[i].Replace("\n", "");
						summary[i] = summary[i].TrimStart(' ');
						summary[i] = summary[i].TrimEnd(' ');

						if (summary[i].Length > 0)
						{
							// The first non-summary line with "(" after its first character and a
							// ")" after that is taken as the signature and gets the prefix; every
							// non-empty line goes on a fresh line, with CRLF before it.
							if (searchSignature && summary[i].IndexOf('(') > 0 && summary[i].IndexOf(')') > summary[i].IndexOf('(') && !summary[i].StartsWith("///"))
							{
								summary[i] = summary[i].Insert(0, "\r\npublic static ");
								searchSignature = false;
							}
							else
								summary[i] = summary[i].Insert(0, "\r\n");
						}
						summaryCode += summary[i];
					}
					sModuleLevelCode += summaryCode;
				}

				// With no functions or imports, the remaining text is returned, which the check
				// above leaves blank.
				if (functionBlocks.Count != 0 || dllImports.Count != 0)
					return sModuleLevelCode;
				return sCode;
			}
			finally
			{
				// Only the local lists are cleared; sGlobalVariables keeps its entries.
				if (dllImports != null)
				{
					dllImports.Clear();
					dllImports = null;
				}
				if (functionBlocks != null)
				{
					functionBlocks.Clear();
					functionBlocks = null;
				}
			}
		}

		private static string RemoveLeadingBlanks(string text)
		{
			// Strips leading CRLF, LF, spaces and tabs; a lone CR at the front ends the loop.
			while (text.IndexOf("\r\n") == 0 || text.IndexOf("\n") == 0 || text.IndexOf(" ") == 0 || text.IndexOf("\t") == 0)
			{
				if (text.IndexOf("\r\n") == 0)
					text = text.Remove(0, 2);
				else
					text = text.Remove(0, 1);
			}
			return text;
		}
	}
}
