/*
 * Rewrites script text according to the requested structure type. For arrays, each `new
 * ...Array(...);` or `new ...Array;` construction in the script becomes a bracket literal. For
 * lists and dictionaries, variable names are first collected from matching generic declarations in
 * the C# text, and then script usages of those names are rewritten. Generic constructions become
 * `new JSList()` or `new JSDictionary()`, `$$TKey` suffixes on get_Item/set_Item calls are
 * dropped, and dictionaries on PHI lines are expanded to their key and value parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Graphics.Objects.ScriptObjects;
using ConfigSuite.Security;
using Kernel.Tag;
using Editors;


namespace Graphics
{
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
	{
		#region Methods

		/// <summary>
		/// Returns a rewritten copy of js; cs is only read to collect variable names, and the array
		/// branch ignores it.
		/// </summary>
		public string ParseDictionariesArraysOrLists(string js, string cs, GDocument.EnumJSStructureTypes structureType)
		{
			string items = js;
			int i;
			int startindex;
			int endindex;
			MatchCollection matches;
			Match match = null;

			if (structureType == GDocument.EnumJSStructureTypes.Array)
			{
				Regex array = new Regex(@"(new)\s+\w*(Array)\s*(\(\s*\w+(,\s*\w+)*\s*\))?;");
				matches = array.Matches(items);
				i = 0;
				while (matches.Count > 0)
				{
					match = matches[i];
					if (string.IsNullOrEmpty(match.ToString()))
					{
						i++;
						continue;
					}

					// Arguments are turned into brackets first, so "new Array(a, b);" becomes "new
					// Array[a, b];", and then the "new Array[" prefix is matched and replaced by
					// "[", giving "[a, b];".
					if (match.ToString().Contains("(") && match.ToString().Contains(")"))
					{
						Regex jsmu = new Regex(@"(new)\s+\w*(Array\[)");
						items = items.Replace(match.ToString(), match.ToString().Replace("(", "[").Replace(")", "]"));
						match = jsmu.Match(items);
					}
					// Without arguments the whole match, such as "new Array;", ends with ";" and
					// becomes "[];". The search then restarts on the updated text until no
					// construction is left.
					items = items.Replace(match.ToString(), match.ToString().EndsWith(";") ? "[];" : "[");
					array = new Regex(@"(new)\s+\w*(Array)\s*(\(\s*\w+(,\s*\w+)*\s*\))?;");
					matches = array.Matches(items);
					match = null;
				}
				return items;
			}

			List<string> values = new List<string>();
			// Matches a declaration with or without the namespace prefix, such as "List<int> a ="
			// or "Dictionary<string, int> d;", up to the first "=" or ";".
			Regex declaration = new Regex("(" + structureType.ToString() + "|System.Collections.Generic." + structureType.ToString() + @")( )*<.*>\s+(\w+(\w*|\d*))\s*(=|;)");
			int position = 0;
			matches = declaration.Matches(cs, position);

			foreach (Match declarationMatch in matches)
			{
				// Only List declarations are checked for extra comma-separated declarators; for
				// other types this loop adds nothing.
				if (structureType.ToString() != "List")
					continue;

				string statement = cs.Substring(declarationMatch.Index, cs.IndexOf(';', declarationMatch.Index) - declarationMatch.Index);
				if (!statement.Contains(','))
					continue;

				if (statement.Count(c => c == '<') != statement.Count(c => c == '>'))
					continue;

				// For "List<int> a = new List<int>(), b = null", each part after the first comma
				// that holds "=" yields a name, here "b". The first name is found by the loop
				// below.
				string[] parts = statement.Split(',');
				for (int p = 1; p < parts.Length; p++)
				{
					if (parts[p].Contains('='))
						values.Add(parts[p].Substring(0, parts[p].IndexOf('=')).Trim());
				}
			}

			char item;
			// Each pass takes the first declaration at or after position, so the scan moves
			// forward through cs one match at a time.
			while (matches.Count > 0)
			{
				position = matches[0].Index + matches[0].Length;
				i = matches[0].Length - 1;
				if (i > -1)
				{
					string variable = matches[0].ToString();
					if (variable.Count(c => c == '<') == variable.Count(c => c == '>'))
					{
						// Walks back from the end past "=", spaces and ";" to the last name
						// character; in "List<int> a =" this stops at "a".
						for (; ; i--)
						{
							item = variable[i];
							if (!item.Equals('=') && !item.Equals(' ') && !item.Equals(';'))
								break;
						}
						int endIndex = i + 1;

						// Continues back to the space or ">" before the name, so startIndex and
						// endIndex bracket just "a".
						for (; ; i--)
						{
							item = variable[i];
							if (item.Equals(' ') || item.Equals('>'))
								break;
						}
						int startIndex = i + 1;

						variable = variable.Substring(startIndex, endIndex - startIndex).Trim();
						if (!values.Contains(variable) && !variable.StartsWith("("))
							values.Add(variable);
					}
				}
				matches = declaration.Matches(cs, position);
			}

			foreach (string match2 in values)
			{
				// Covers typed declarations assigned a new instance or null, bare declarations,
				// member access, assignment or indexing on the name, and PHI lines mentioning it,
				// each with and without the namespace prefix.
				Regex usage = new Regex(structureType.ToString() + @"( )*<.*>( )+" + match2 + @"( )*=( )*(new( )+" + structureType.ToString() + @"( )*<.*>( )*(.*)( )*|null);|" + structureType.ToString() + @"( )*<.*>( )*" + match2 + @"( )*;|" + match2 + @"(\.|( )*=|\[).*;?|PHI(.*)" + match2 + @"(.*);"
					+ @"|System.Collections.Generic." + structureType.ToString() + @"( )*<.*>( )+" + match2 + @"( )*=( )*(new( )+System.Collections.Generic." + structureType.ToString() + @"( )*<.*>( )*(.*)( )*|null);|System.Collections.Generic." + structureType.ToString() + @"( )*<.*>( )*" + match2 + @"( )*;|" + match2 + @"(\.|( )*=|\[).*;?|PHI(.*)" + match2 + @"(.*);");
				string newStructure = @"new JS" + structureType.ToString() + @"()";

				matches = usage.Matches(items);
				i = 0;
				// Every branch restarts the search past the point it handled, so the loop ends
				// once no usage remains after it.
				while (matches.Count > 0)
				{
					match = matches[i];
					if (string.IsNullOrEmpty(match.ToString()))
					{
						i++;
						continue;
					}

					if (match.ToString().Contains(@"new System.Collections.Generic." + structureType.ToString()))
					{
						startindex = items.IndexOf(@"new System.Collections.Generic." + structureType.ToString(), match.Index);
						endindex = items.IndexOf(";", startindex);
						if (structureType.ToString() == "List")
						{
							// For a List, the replacement stops at the first comma outside brackets
							// so that the following declarators are kept.
							int comma = IndexOfTopLevelComma(items, startindex, endindex);
							if (comma >= 0)
								endindex = comma;
						}

						// string.Replace swaps every identical occurrence of this construction
						// text in items, not only the matched one.
						string dt = items.Substring(startindex, endindex - startindex);
						items = items.Replace(dt, newStructure);
						matches = usage.Matches(items, items.IndexOf(newStructure, match.Index) + newStructure.Length);
					}
					else if (match.ToString().StartsWith("PHI"))
					{
						if (structureType == GDocument.EnumJSStructureTypes.Dictionary)
						{
							// On a PHI line, the first occurrence of a dictionary name d in the
							// match becomes "d.dicKeys, d.dicValues"; for lists the line is left
							// unchanged.
							string keysAndValues = string.Format("{0}{1}, {0}{2}", match2, ".dicKeys", ".dicValues");
							items = items.Remove(match.Index + match.ToString().IndexOf(match2), match2.Length);
							items = items.Insert(match.Index + match.ToString().IndexOf(match2), keysAndValues);
							matches = usage.Matches(items, items.IndexOf(keysAndValues, match.Index) + keysAndValues.Length);
						}
						else
						{
							matches = usage.Matches(items, items.IndexOf(match.ToString(), match.Index) + match.ToString().Length);
						}
					}
					else if (match.ToString().Contains(".get_Item$$TKey"))
					{
						// Removes the six-character "$$TKey" suffix, and the next search starts at
						// the match end shifted back by those six characters.
						endindex = items.IndexOf("$$TKey", match.Index);
						items = items.Remove(endindex, 6);
						matches = usage.Matches(items, match.Index + match.Length - 6);
					}
					else if (match.ToString().Contains(".set_Item$$TKey"))
					{
						endindex = items.IndexOf("$$TKey", match.Index);
						items = items.Remove(endindex, 6);
						matches = usage.Matches(items, match.Index + match.Length - 6);
					}
					else
					{
						matches = usage.Matches(items, match.Index + match.Length);
					}
					i = 0;
				}
			}

			values.Clear();
			return items;

		}

		/// <summary>
		/// Returns the first comma in [start, end) not nested in &lt;&gt;, (), [] or {}, or -1 if
		/// there is none; in "new List&lt;int&gt;(), b = null" it is the comma after "()".
		/// </summary>
		private static int IndexOfTopLevelComma(string text, int start, int end)
		{
			int depth = 0;
			for (int k = start; k < end; k++)
			{
				char c = text[k];
				if (c == '<' || c == '(' || c == '[' || c == '{')
					depth++;
				else if (c == '>' || c == ')' || c == ']' || c == '}')
					depth--;
				else if (c == ',' && depth == 0)
					return k;
			}
			return -1;
		}

#endregion
	}
}
