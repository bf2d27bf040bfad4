using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using System.CodeDom.Compiler;

using Kernel.Tag;
using Kernel.Helpers;
using Kernel.AppClient;
using Kernel.Messages;

using Paths = Kernel.Helpers.Paths;
using System.Collections.Generic;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;

namespace Kernel.Logic
{
	/// <summary>
	/// Contains the most common static methods used across the system.
	/// </summary>
	public abstract class LogicalHelper
	{
		/// <summary>
		/// Holds chars 128..254 in order; slot 127 stays '\0' because the loop below stops before
		/// 255.
		/// </summary>
		private static char[] extendedASCIIChars;

		/// <summary>
		/// Remote libraries already loaded, keyed by library path, so each is copied and loaded once.
		/// </summary>
		private static readonly Dictionary<string, Assembly> remoteAssemblies = new Dictionary<string, Assembly>();

		static LogicalHelper()
		{
			extendedASCIIChars = new char[128];

			// A byte counter cannot reach 256, so the bound is kept below 255 to end the loop;
			// char 255 is never added.
			for (byte i=128; i<255; ++i)
				extendedASCIIChars[i-128] = (char)i;
		}

		/// <summary>
		/// Validates a logical expression syntax by compiling to memory.
		/// </summary>
		/// <param name="newExpr">The new expression.</param>
		/// <param name="generateDll">Whether a dll is generated.</param>
		/// <returns><c>true</c> if the expression compiles.</returns>
		public static bool ValidateExpression(string newExpr, bool generateDll)
		{
			ILogicalCompiler compiler=new LogicalCompiler();
			compiler.GenerateDll=generateDll;

			ILogicalExpr exp=new LogicalExpr();
			exp.SourceCode=newExpr;

			compiler.Units.Add(exp);

			compiler.Name="Validation";

			// Compiles under the fixed unit name "Validation"; the result only says whether the
			// expression compiles.
			return compiler.Compile(true);
		}

		/// <summary>
		/// Processes a User's method.
		/// {tr:Explanation:ProcessUserMethodExamples}
		/// </summary>
		/// <param name="AssemblyName">File name of the assembly</param>
		/// <param name="className">Name of the class.</param>
		/// <param name="methodName">Name of the method.</param>
		/// <param name="parameterForTheMethod">Array of parameters, if any).</param>
		public static ScriptVar ProcessUserMethod(string AssemblyName, string className,
			string methodName, object[] parameterForTheMethod)
		{
			Assembly a;
			object cls = null;
			object result = null;
			ConstructorInfo ci = null;
			MethodInfo mi = null;
			Type clsType;
			Type[] types;
			Type crntType;

			int index;
			int j;

			ScriptVar sv = new ScriptVar();

			try
			{
				// Remote mode copies the library from the remote stream into a local temp file,
				// because LoadFile needs a path on disk.
				if (Program.IsRemote)
				{
					AssemblyName = Path.Combine(Paths.FunctionLibraryPath, AssemblyName);

					lock (remoteAssemblies)
					{
						if (!remoteAssemblies.TryGetValue(AssemblyName, out a))
						{
							String tempName = Path.GetTempFileName();
							Stream inStream = null;
							FileStream outStream = null;
							bool loaded = false;

							try
							{
								inStream = new RStream (AssemblyName, null, false);
								outStream = new FileStream(tempName, FileMode.Create);
								Byte[] bytes = new Byte[inStream.Length];
								// A single Read may return fewer bytes than requested; the result is not
								// checked.
								inStream.Read(bytes, 0, (Int32)inStream.Length);
								inStream.Close();
								inStream.Dispose();
								inStream = null;

								outStream.Write(bytes,0, bytes.Length);
								outStream.Close();
								outStream.Dispose();
								outStream = null;

								// The temp file stays while the assembly is loaded, as LoadFile
								// keeps it open.
								a = Assembly.LoadFile(tempName);
								remoteAssemblies.Add(AssemblyName, a);
								loaded = true;
							}
							finally
							{
								if (inStream != null)
									inStream.Dispose();
								if (outStream != null)
									outStream.Dispose();
								if (!loaded)
									File.Delete(tempName);
							}
						}
					}
				}
				else
				{
					// Local mode appends the name straight to the library path, so that path must
					// end with a separator.
					AssemblyName = Paths.FunctionLibraryPath.Replace("\\", "/") + AssemblyName;
					a = Assembly.LoadFrom(AssemblyName);
				}

				clsType = null;

				types = a.GetTypes();

				index = 0;

				while(index<types.Length)
				{
					crntType = types[index];

					if (crntType.Name==className)
					{
						clsType = crntType;
						break;
					}
					else index++;
				}

				// Holds one slot per argument; a null argument leaves its slot null, which
				// GetMethod rejects.
				Type[] argTypes = new Type[parameterForTheMethod.GetUpperBound(0) + 1];

				j = 0;

				while(j < parameterForTheMethod.Length)
				{
					object p1=parameterForTheMethod[j];

					if (p1 != null)
					{
						if (p1 is ScriptVar)
						{
							argTypes[j] = ((ScriptVar)p1).ScriptVarType;

							// ScriptVar arguments are unwrapped in place, so the caller's array is
							// changed.
							parameterForTheMethod[j] = ((ScriptVar)parameterForTheMethod[j]).ScriptVarValue;

						}
						else
						{
							argTypes[j] = p1.GetType();
						}
					}

					j++;
				}

				mi = clsType.GetMethod(methodName, argTypes);

				// Second attempt: treat every double argument as float, for methods declared with
				// float parameters.
				if (mi == null)
				{
					j = 0;

					while(j < argTypes.Length)
					{
						if (argTypes[j].Name == TypeCode.Double.ToString())
						{
							argTypes[j] = typeof(float);
							parameterForTheMethod[j] = Convert.ToSingle(parameterForTheMethod[j]);
						}

						j++;
					}

					mi = clsType.GetMethod(methodName, argTypes);
				}

				// Instance methods need a parameterless constructor; without one the method is
				// invoked with a null target, which only works for static methods.
				ci = clsType.GetConstructor(Type.EmptyTypes);

				if (ci != null)
				{
					cls = ci.Invoke(null);
				}

				result = mi.Invoke(cls, parameterForTheMethod);

				sv.ScriptVarValue = result;

				if (result!=null)
				{
					sv.ScriptVarType=result.GetType();
				}

				return sv;
			}
			catch (Exception ex)
			{
				string message = ex.Message;

				// Logs the innermost message, as reflection wraps the method's own exception in
				// TargetInvocationException.
				while(ex.InnerException!=null)
				{
					message = ex.InnerException.Message;

					ex = ex.InnerException;
				}

				RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.FunctionLibrary,
					string.Format(StringTable.FunctionLibraryException, message, methodName, className));

				// Rethrows after logging, so callers still see the original exception.
				throw;
			}
			finally
			{
				mi = null;
				ci = null;
				cls = null;
				types = null;
				clsType = null;
			}
		}

		/// <summary>
		/// Cleans text between quotes, stores escaped data and returns a processable code.
		/// </summary>
		/// {tr:Explanation:CleanQuotes}
		/// <param name="sCode">The source code that need to be processed.</param>
		/// <param name="escapes">List of characters to escape.</param>
		/// <returns>The code with the quoted text removed.</returns>
		public static string CleanQuotes(string sCode, ref List<TextToEscape> escapes)
		{
			#region Checks for null escapes list

			if (escapes == null)
				escapes = new List<TextToEscape>();

			#endregion

			StringBuilder sb = null;
			bool addLast = false;

			try
			{
				if (sCode.Contains('"'))
				{
					string[] lines = sCode.Split('\n');

					sb = new StringBuilder();

					for (int i = 0; i < lines.Length; i++)
					{
						string line = lines[i];

						if (line.Contains('"'))
						{
							int start = line.IndexOf('"');
							int end;
							while (start >= 0)
							{
								bool text = false;

								if (line.Length < start + 1)
								{
									break;
								}

								end = line.IndexOf('"', start + 1);
								while (!text && end >= 0)
								{
									// A quote preceded by a backslash is escaped and does not
									// close the text, so the search moves on to the next quote.
									if (line[end-1].Equals('\\'))
									{
										end = line.IndexOf('"', end + 1);
									}
									else
									{
										text = true;
									}
								}

								if (end < 0)
								{
									break;
								}

								string text1 = line.Substring(start, end + 1 - start);

								// Keeps only the two quote characters, so the quoted text becomes
								// "" at the same start column; NormalizeQuotes relies on that
								// two-char placeholder.
								line = line.Substring(0, start + 1) + line.Substring(end);

								TextToEscape tte = new TextToEscape();
								tte.charPositionInLine = start;
								tte.text = text1;

								tte.lineIndex = i;

								escapes.Add(tte);

								addLast = true;

								if (line.Length < start + 2)
								{
									break;
								}

								// Skips past the placeholder "" (start and start + 1) to find the
								// next opening quote.
								start = line.IndexOf('"', start + 2);
							}
						}

						if (i == lines.Length - 1)
							sb.Append(line).Replace("\r","");
						else
							sb.AppendLine(line).Replace("\r","");
					}
				}

				if (sb!=null && addLast)
				{
					sCode = sb.ToString();
				}
			}
			catch (Exception)
			{
			}

			sb = null;

			return sCode;
		}

		/// <summary>
		/// Cleans and restores escaped text.
		/// </summary>
		/// <param name="sCode">The processed code.</param>
		/// <param name="escapes">The escaped texts to restore.</param>
		/// <returns>The code with the quoted text restored.</returns>
		public static string NormalizeQuotes(string sCode, List<TextToEscape> escapes)
		{
			if (escapes != null && escapes.Count > 0)
			{
				string[] lines = sCode.Split('\n');

				Dictionary<int, int> lineColumnIncreases = new Dictionary<int, int>();

				foreach (TextToEscape tte in escapes)
				{
					int lineIndex = tte.lineIndex;
					string text = tte.text;
					int positionInLine = tte.charPositionInLine;

					// Each earlier restore on the same line widened it by text.Length - 2, so
					// later positions shift right. Example: restoring "abc" (5 chars) at 3 adds 3,
					// so a placeholder recorded at 8 is now at 11. This assumes escapes are in
					// left-to-right order, as CleanQuotes adds them.
					if (lineColumnIncreases.ContainsKey(lineIndex))
					{
						positionInLine += lineColumnIncreases[lineIndex];
						lineColumnIncreases[lineIndex] += (text.Length - 2);
					}
					else
					{
						lineColumnIncreases.Add(lineIndex, text.Length - 2);
					}

					if(lines.Length>tte.lineIndex &&
					   lines[lineIndex].Length>=positionInLine+2 &&
					   text!=null)
					{
						// Replaces the two-char "" placeholder with the stored quoted text;
						// entries whose line or column no longer fits are skipped.
						lines[lineIndex] = lines[lineIndex].Remove(positionInLine, 2).Insert(positionInLine, text);
					}
				}

				StringBuilder sb = new StringBuilder();

				foreach(string line in lines)
				{
					// IndexOf finds the first equal line, so a duplicate of the last line earlier
					// in the text is also written without a newline.
					if(lines.ToList().IndexOf(line)==lines.Length-1)
					{
						sb.Append(line.Replace("\r",""));
					}
					else
					{
						sb.AppendLine(line.Replace("\r",""));
					}
				}

				sCode = sb.ToString();
				sb = null;

				escapes.Clear();
			}

			return sCode;
		}

		/// <summary>
		/// Finds the Comment Index.
		/// </summary>
		///
		/// {tr:Explanation:GetCommentIndex}
		///
		/// <param name="line">The line to search.</param>
		/// <param name="comment">The comment marker.</param>
		/// <returns>The index of the comment, or -1.</returns>
		public static int GetCommentIndex(string line, string comment)
		{
			if (!line.Contains(comment))
			{
				return -1;
			}

			if (line.Contains('"'))
			{
				int charCount = 0;
				// Counts quotes to the left; a two-char match only counts as a comment while the
				// count is even, i.e. outside a quoted string. Only two-character markers can
				// match here.
				for (int i = 0; i < line.Length - 1; i++)
				{
					if (line[i] == '"')
					{
						charCount++;
					}
					else
					{
						string a = line[i].ToString() + line[i + 1].ToString();
						if (a.ToString() == comment && charCount % 2 == 0)
						{
							return i;
						}
					}
				}

				return -1;
			}

			if (comment == "//")
			{
				if (line.Contains("https://"))
				{ 
					return IndexOf(line, comment, true);
				}

				if (line.Contains("http://"))
				{ 
					return IndexOf(line, comment);
				}
			}

			return line.IndexOf(comment);
		}

		private static int IndexOf(object source, object value, bool beginningOfSequence = false)
		{
			#region Check null sources

			if (string.IsNullOrEmpty((string)source))
			{
				return -1;
			}

			if (string.IsNullOrEmpty((string)value))
			{
				return -1;
			}

			#endregion
			var msg = "http://";
			if (beginningOfSequence)
			{
				msg = "https://";
			}
			var endOfSequence = ((string)source).IndexOf(msg);
			var firstIndex = ((string)source).IndexOf((string)value);
			if (firstIndex == endOfSequence + msg.Length - 2)
			{
				return ((string)source).IndexOf((string)value, firstIndex + 1);
			}
			return ((string)source).IndexOf((string)value);
		}

		/// <summary>
		/// gets the extended ASCII characters.
		/// </summary>
		/// <value>The extended ASCII chars.</value>
		public static char[] ExtendedASCIIChars
		{
			get{return extendedASCIIChars;}
		}
		
		/// <summary>
		/// Cleans the extended chr code.
		/// </summary>
		/// <param name="sCode">The s code.</param>
		/// <param name="escapes">The Escapes.</param>
		/// <returns>The code without extended characters.</returns>
		public static string CleanExtendASCIIChars(string sCode, ref List<TextToEscape> escapes)
		{
			// escapes must not be null here, unlike CleanQuotes, which creates the list.
			if (sCode.IndexOfAny(ExtendedASCIIChars)>=0)
			{
				string[] lines = sCode.Split('\n');

				for (int i = 0; i < lines.Length; i++)
				{
					while (lines[i].IndexOfAny(extendedASCIIChars)>=0)
					{
						TextToEscape tte = new TextToEscape();

						// The position is taken after removing '\r'; it matches the raw line only
						// when no '\r' precedes the char.
						tte.charPositionInLine = lines[i].Replace("\r","").IndexOfAny(extendedASCIIChars);
						tte.text = lines[i].Substring(tte.charPositionInLine, 1);
						tte.lineIndex = i;

						// Inserting at the front reverses the order, so NormalizeExtendASCIIChars
						// reinserts later positions first and earlier insertions do not shift the
						// ones still pending.
						escapes.Insert(0, tte);

						lines[i] = lines[i].Remove(tte.charPositionInLine, 1);
					}
				}

				StringBuilder sb = new StringBuilder();

				foreach (string line in lines)
				{
					if (lines.ToList().IndexOf(line) == lines.Length - 1)
					{
						sb.Append(line.Replace("\r",""));
					}
					else
					{
						sb.AppendLine(line.Replace("\r",""));
					}
				}
				
				sCode = sb.ToString();
				sb = null;
			}

			return sCode;
		}

		/// <summary>
		/// Normalizes the ExtendASCIIChars.
		/// </summary>
		/// <param name="sCode">The s code.</param>
		/// <param name="escapes">The Escapes.</param>
		/// <returns>The code with the extended characters restored.</returns>
		public static string NormalizeExtendASCIIChars(string sCode, List<TextToEscape> escapes)
		{
			if (escapes != null && escapes.Count > 0)
			{
				string[] lines = sCode.Split('\n');

				foreach (TextToEscape tte in escapes)
				{
					// Assumes the line count and columns are unchanged since cleaning; otherwise
					// Insert throws.
					lines[tte.lineIndex] = lines[tte.lineIndex].Insert(tte.charPositionInLine, tte.text);
				}

				StringBuilder sb = new StringBuilder();

				foreach (string line in lines)
				{
					if (lines.ToList().IndexOf(line) == lines.Length - 1)
					{
						sb.Append(line.Replace("\r",""));
					}
					else
					{
						sb.AppendLine(line.Replace("\r",""));
					}
				}

				sCode = sb.ToString();
				sb = null;

				escapes.Clear();
			}

			return sCode;
		}

		/// <summary>
		/// Determines whether the specified assembly is loaded.
		/// </summary>
		/// <param name="assemblyName">Name of the assembly.</param>
		/// <returns>
		///   <c>true</c> if the assembly is loaded; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsAssemblyLoaded(string assemblyName)
		{
			if (GetLoadedAssembly(assemblyName) != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the loaded assembly.
		/// </summary>
		/// <param name="assemblyName">Name of the assembly.</param>
		/// <returns>The loaded assembly, or null.</returns>
		public static Assembly GetLoadedAssembly(string assemblyName)
		{
			Assembly assembly = null;

			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

			for (int i = 0; i < assemblies.Length; i++)
			{
				assembly = assemblies[i];
				// Compares with the full assembly display name, not the short name.
				if (assembly.FullName.Equals(assemblyName))
				{
					return assembly;
				}
			}

			return null;
		}
	}
}
