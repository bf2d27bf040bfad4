/*
 * Rewrites script text in three independent ways. It adds braces around unbraced one-statement
 * bodies of control statements, line by line, while tracking in local flags and counters which
 * injected braces are still open. It collects the distinct GetKey(...) call texts in a code
 * string. It builds one variable declaration line.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Graphics
{
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
	{
		/// <summary>
		/// Method that makes braces for each code block (condition, loop) with an unitary statement.
		/// </summary>
		/// <param name="jsCode">Javascript code</param>
		/// <returns>code including braces</returns>
		public string InjectBracesCode(string jsCode)
		{
		    // Matches a control keyword followed by "(" (optionally after one whitespace
		    // character), then the rest of the line up to its last ")"; headers without
		    // parentheses, such as a bare do, try or else, do not match.
		    Regex multiLineRegex = new Regex(@"(if|switch|case|while|do|for|foreach|try|catch|finally|lock)((\s\()|\()[^\n]*\)");
			var strBuilder = new StringBuilder();

			if (!string.IsNullOrEmpty(jsCode))
			{    
				var lines = jsCode.Split('\n');
				// isFound means the previous header had no "{", so the current line is its
				// unbraced body; isClosed means no injected brace is waiting to be closed;
				// isLastLine marks the extra final pass.
				bool isFound = false, isClosed = true, isLastLine = false;
				// openBrace counts every injected brace still open; chainBrace counts those of the
				// current run of nested one-statement bodies, which all end at the same line.
				int openBrace = 0, chainBrace = 0;

				// The loop runs one step past the last line, but that step is only taken when a
				// brace is still open, and it reuses the last line so that body can be closed.
				for (int linesIndex = 0; linesIndex <= lines.Length; linesIndex++)
				{
					string codeLine = "";
					if (linesIndex != lines.Length)
					{
						codeLine = lines[linesIndex];
					}
					else
					{
						if (isClosed)
							continue;
						codeLine = lines[linesIndex - 1];
						isLastLine = true;
					}

					var matches = multiLineRegex.Matches(codeLine);

					if (matches.Count > 0 || isFound)
					{
						if (isFound && !codeLine.Contains("{"))
						{
							// inject one opening brace for each one line block
							strBuilder.Append(codeLine.Insert(0, "{\n"));
							// No newline is added after the body, because any closing text
							// inserted later starts with "\n"; if the body is itself a header,
							// isFound stays set and the next line gets a further brace.
							isFound = matches.Count > 0;
							isClosed = false;
							openBrace++;
							chainBrace++;
						}
						else if (isFound)
						{
							strBuilder.Append(codeLine + "\n");
							isFound = false;
							isClosed = true;
							chainBrace = 0;
						}
						else if (isClosed)
						{
							strBuilder.Append(codeLine + "\n");
							isFound = !codeLine.Contains("{");
						}
						else
						{
							// A header right after an open body first closes every brace of the
							// current run.
							strBuilder.Append(codeLine.Insert(0, string.Concat(Enumerable.Repeat("\n}\n", chainBrace))));
							openBrace -= chainBrace;
							chainBrace = 0;
							isFound = !codeLine.Contains("{");
							if (!isFound)
							{
								strBuilder.Append("\n");
								isClosed = true;
							}
						}
					}
					else if (codeLine.Contains("}"))
					{
						if (!isClosed)
						{
							// On a line containing "}", the braces of the open run are appended
							// after that line rather than before it.
							codeLine = codeLine.Insert(codeLine.Length, string.Concat(Enumerable.Repeat("\n}\n", chainBrace)));
							openBrace -= chainBrace;
							chainBrace = 0;
						}
						isClosed = true;
						strBuilder.Append(codeLine + "\n");
					}
					else if (codeLine.Contains("else"))
					{
						if (isClosed)
						{
							strBuilder.Append(codeLine + "\n");
						}
						else
						{
							// An else closes exactly one injected brace, the innermost body it
							// follows.
							strBuilder.Append(codeLine.Insert(0, "\n}\n"));
							isClosed = true;
							isFound = !codeLine.Contains("{");
							if (!isFound)
							{
								strBuilder.Append("\n");
							}
							openBrace--;
							// An else with its own "{" starts a block; one without continues the run.
							chainBrace = isFound ? chainBrace - 1 : 0;
						}
					}
					else if (isClosed)
					{
						strBuilder.Append(codeLine + "\n");
					}
					else if (isLastLine)
					{
						// The last line is already at the end of the output built so far, so the
						// brace is closed right after it.
						strBuilder.Append("\n}\n");
						isClosed = true;
						openBrace--;
					}
					else
					{
						// For "if (a)", "x();", "y();" the output is "if (a)\n{\nx();\n}\ny();\n",
						// because the closing brace goes before the first line after the body.
						strBuilder.Append(codeLine.Insert(0, string.Concat(Enumerable.Repeat("\n}\n", chainBrace))));
						strBuilder.Append("\n");
						openBrace -= chainBrace;
						chainBrace = 0;
						isClosed = true;
					}
				}

				// Closes any braces still counted as open, so that the number of injected "{" and
				// "}" ends up equal.
				while (openBrace > 0)
				{
					strBuilder.Append("\n}\n");
					openBrace--;
				}
			}
			return strBuilder.ToString();
		}

		/// <summary>
		/// Returns each distinct call text from "GetKey" through its matching ")", in order of
		/// first appearance; "GetKey(a) + GetKey(a)" gives one entry. Calls nested inside another
		/// call's arguments are skipped, because the search resumes at the outer closing
		/// parenthesis.
		/// </summary>
		private List<string> ExtractGetKeyCalls(string stringElementCodeWithKeysInside)
		{
			List<string> keys = new List<string>();
			
			if (stringElementCodeWithKeysInside.Contains("GetKey("))
			{
				int startPosition = 0;

				while (stringElementCodeWithKeysInside.IndexOf("GetKey(", startPosition) > -1)
				{
					int workStartPosition = stringElementCodeWithKeysInside.IndexOf("GetKey(", startPosition);
					int arrowBracket = stringElementCodeWithKeysInside.IndexOf("(", workStartPosition);
					
					// find postition of close bracket
					int workEndPosition = stringElementCodeWithKeysInside.GetClosingCharIndex(arrowBracket, '(', ')');
					// If no matching ")" is found, scanning stops and the keys collected so far
					// are kept.
					if (arrowBracket == -1 || workEndPosition == -1)
						break;

					string foundKey = stringElementCodeWithKeysInside.Substring(workStartPosition, workEndPosition - workStartPosition + 1);

					// set last position
					startPosition = workEndPosition;
					if (!keys.Contains(foundKey))
						keys.Add(foundKey);
				}
			}
			if (stringElementCodeWithKeysInside.Contains("GetKey("))
			{
				int startPosition = 0;

				while (stringElementCodeWithKeysInside.IndexOf("GetKey(", startPosition) > -1)
				{
					int workStartPosition = stringElementCodeWithKeysInside.IndexOf("GetKey(", startPosition);
					int arrowBracket = stringElementCodeWithKeysInside.IndexOf("(", workStartPosition);

					// find position of close bracket
					int workEndPosition = stringElementCodeWithKeysInside.GetClosingCharIndex(arrowBracket, '(', ')');
					if (arrowBracket == -1 || workEndPosition == -1)
						break;

					string foundKey = stringElementCodeWithKeysInside.Substring(workStartPosition, workEndPosition - workStartPosition + 1);

					// set las position
					startPosition = workEndPosition;
					if (!keys.Contains(foundKey))
						keys.Add(foundKey);
				}
			}

			return keys;
		}

		/// <summary>
		/// With ("t1", true) this returns "string t1 = \"\";\r\n"; otherwise the type is
		/// ScreenTagDefaultName, and the initializer is still an empty string literal.
		/// </summary>
		private string BuildVariableDeclaration(string tagName, bool isString)
		{
			string type = isString ? "string" : ScreenTagDefaultName;
			return $"{type} {tagName} = \"\";\r\n";
		}
	}
}
