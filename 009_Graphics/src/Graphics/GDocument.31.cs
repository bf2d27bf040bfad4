/*
 * Converts the C# script snippets of a CsToJsStructure into JavaScript. ConvertScriptCsToJs first
 * strips number wrappers with RemoveNumberWrapper. It then swaps each tag read,
 * ScriptTagValues[GetKey(...)], that is written to in its statement for a numbered toReplaceN
 * variable and declares that variable with a type taken from the tag. Each snippet then goes
 * through the class's parse and convert passes. At the end the declarations are removed, the saved
 * tag expressions are put back, and JavaScript casing and tag-update code are applied. The
 * replacedTags map carries the saved expressions from the first loop to the last.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using System.Collections.Generic;
using System.Linq;
using WPFHelpers.Compilers;

namespace Graphics
{
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
	{
		/// <summary>
		/// Returns the same structure it was given, after rewriting CsCode and filling JsCode on
		/// each object.
		/// </summary>
		public CsToJsStructure ConvertScriptCsToJs(CsToJsStructure csToJsObjects)
		{
			// These locals are shared with the local functions below, which read code and update
			// searchFrom.
			int tagStart = 0;
			int tagEnd = 0;
			int searchFrom = 0;
			string code = null;
			// For each object, maps placeholder index N to the original tag expression that
			// toReplaceN stands for.
			Dictionary<CsToJsObject, Dictionary<int, string>> replacedTags = new Dictionary<CsToJsObject, Dictionary<int, string>>();
			// Operators that make a placeholder count as operated on when it is given a typed
			// declaration.
			List<string> operators = new List<string> { "==", "++", "--", "+=", "-=", "*=", "/=", "%=" };

			// True when token does not occur after from, or occurs after code.IndexOf(")", from).
			bool AfterClosingParenthesis(string token, int from)
			{
				int tokenIndex = code.IndexOf(token, from);
				return tokenIndex == -1 || tokenIndex > code.IndexOf(")", from);
			}

			// True when "=", "++" or "--" appears before the next ";" after from; "==" also
			// matches, because it contains "=".
			bool ModifiedInStatement(int from)
			{
				int statementEnd = code.IndexOf(";", from);
				foreach (string modifier in new[] { "=", "++", "--" })
				{
					int modifierIndex = code.IndexOf(modifier, from);
					if (modifierIndex >= 0 && modifierIndex < statementEnd)
					{
						return true;
					}
				}
				return false;
			}

			// Indices are given out in order per owner, so the first tag becomes toReplace0, the
			// next toReplace1, and so on.
			void ReplaceTagWithVariable(CsToJsObject owner)
			{
				if (!replacedTags.ContainsKey(owner))
				{
					replacedTags.Add(owner, new Dictionary<int, string>());
				}
				string variable = "var toReplace" + replacedTags[owner].Count;
				replacedTags[owner].Add(replacedTags[owner].Count, code.Substring(tagStart, tagEnd - tagStart));
				code = code.Substring(0, tagStart) + variable + code.Substring(tagEnd);
				// Resumes the search just past the inserted text, so later tags in the same
				// snippet are still examined.
				searchFrom = code.IndexOf(variable, tagStart) + variable.Length;
			}

			for (int objectIndex = 0; objectIndex < csToJsObjects.Count; objectIndex++)
			{
				CsToJsObject current = csToJsObjects[objectIndex];
				code = RemoveNumberWrapper(current.CsCode);

				// First pass: the next part of the line must have equal counts of the two kinds of
				// character that PredicateCache counts.
				searchFrom = 0;
				while (searchFrom < code.Length)
				{
					tagStart = code.IndexOf("ScriptTagValues[GetKey(", searchFrom);
					if (tagStart == -1)
					{
						break;
					}
					// IndexOf returns -1 when ")]" is missing, which gives 1 after adding 2.
					tagEnd = code.IndexOf(")]", tagStart) + 2;
					if (tagEnd == 1)
					{
						break;
					}
					bool equalsOutside = AfterClosingParenthesis("==", tagEnd);
					bool lessOutside = AfterClosingParenthesis("<", tagEnd);
					bool greaterOutside = AfterClosingParenthesis(">", tagEnd);
					bool notEqualsOutside = AfterClosingParenthesis("!=", tagEnd);
					int lineEnd = code.IndexOf("\r", tagEnd);
					string restOfLine = (lineEnd >= 0) ? code.Substring(tagEnd, lineEnd - tagEnd) : code.Substring(tagEnd);
					int firstCount = restOfLine.Count(PredicateCache.CharPredicates.IsFirstCountedChar);
					if (restOfLine.Count(PredicateCache.CharPredicates.IsSecondCountedChar) == firstCount && greaterOutside && notEqualsOutside && lessOutside && equalsOutside && ModifiedInStatement(tagEnd))
					{
						ReplaceTagWithVariable(current);
					}
					else
					{
						searchFrom = tagEnd;
					}
				}

				// Second pass on the already rewritten code: it accepts tags that have no ")"
				// before the next "\r".
				searchFrom = 0;
				while (searchFrom < code.Length)
				{
					tagStart = code.IndexOf("ScriptTagValues[GetKey(", searchFrom);
					if (tagStart == -1)
					{
						break;
					}
					tagEnd = code.IndexOf(")]", tagStart) + 2;
					if (tagEnd == 1)
					{
						break;
					}
					bool equalsOutside = AfterClosingParenthesis("==", tagEnd);
					bool lessOutside = AfterClosingParenthesis("<", tagEnd);
					bool greaterOutside = AfterClosingParenthesis(">", tagEnd);
					bool notEqualsOutside = AfterClosingParenthesis("!=", tagEnd);
					int closingIndex = code.IndexOf(")", tagEnd);
					bool closingAfterLine = closingIndex == -1 || closingIndex > code.IndexOf("\r", tagEnd);
					if (closingAfterLine && greaterOutside && notEqualsOutside && lessOutside && equalsOutside && ModifiedInStatement(tagEnd))
					{
						ReplaceTagWithVariable(current);
					}
					else
					{
						searchFrom = tagEnd;
					}
				}

				if (replacedTags.ContainsKey(current))
				{
					Dictionary<int, string> tagExpressions = replacedTags[current];
					// Works from the highest index down, so each placeholder's declaration is
					// prepended above those already added.
					for (int replaceIndex = tagExpressions.Count - 1; replaceIndex >= 0; replaceIndex--)
					{
						string declaration = "var toReplace" + replaceIndex + " ";
						int declarationIndex = code.IndexOf(declaration.TrimEnd());
						bool declarationFound = false;
						// Skips matches followed by a digit, so looking for toReplace1 does not
						// stop at toReplace10.
						while (!declarationFound)
						{
							if (declarationIndex < 0)
							{
								declarationFound = true;
							}
							if (code.Length > declarationIndex + declaration.TrimEnd().Length)
							{
								if (char.IsNumber(code[declarationIndex + declaration.TrimEnd().Length]))
								{
									declarationIndex = code.IndexOf(declaration.TrimEnd(), declarationIndex + 1);
								}
								else
								{
									declarationFound = true;
								}
							}
						}
						if (declarationIndex < 0)
						{
							continue;
						}
						int nameIndex = code.IndexOf("toReplace" + replaceIndex, declarationIndex);
						if (nameIndex < 0)
						{
							continue;
						}
						// Drops the "var " prefix and leaves the bare toReplaceN at its use site;
						// the declaration is prepended later.
						code = code.Substring(0, declarationIndex) + code.Substring(nameIndex);

						ITypeString tagType = null;
						string tagExpression = tagExpressions[replaceIndex];
						int keyStart = tagExpression.IndexOf("GetKey(") + "GetKey(".Length + 1;
						int keyEnd = tagExpression.IndexOf(")]", keyStart);
						if (tagExpression.Contains("GetKey"))
						{
							string tagName = tagExpression.Substring(keyStart, keyEnd - keyStart - 1).Replace('#'.ToString(), "");
							// The screen name is the part of the tag name before the first '.', or
							// the whole name when there is none.
							string screenName = tagName.Contains('.') ? tagName.Substring(0, tagName.IndexOf('.')) : tagName;
							if (screenTags.Dic.ContainsKey(screenName))
							{
								ScreenTagEnumerator screenTagEnumerator = new ScreenTagEnumerator("#" + tagName, screenTags.Dic[screenName], false);
								if (screenTagEnumerator.MoveNext())
								{
									tagType = ScreenTagEnumerator.GetMember(tagName, screenTags.Dic);
								}
								screenTagEnumerator.Dispose();
							}
						}
						if (tagType == null)
						{
							// When no screen tag matches, the name is looked up as a runtime tag
							// instead.
							string runtimeTagName = tagExpression.Substring(keyStart, keyEnd - keyStart - 1);
							if (runtimeTagName.Contains("ToString()"))
							{
								int plusStart = runtimeTagName.IndexOf("+");
								int plusEnd = runtimeTagName.IndexOf("+", plusStart + 1);
								// Replaces a concatenated index with 0. For example,
								// Motor"+i.ToString()+"Speed becomes Motor0Speed.
								runtimeTagName = runtimeTagName.Substring(0, plusStart - 1) + "0" + runtimeTagName.Substring(plusEnd + 2);
							}
							if (runtimeTagName.Contains(";"))
							{
								runtimeTagName = runtimeTagName.Substring(0, runtimeTagName.IndexOf(";"));
							}
							tagType = TagManager.GetRuntimeTagFromTagName(runtimeTagName);
						}
						if (tagType == null)
						{
							// A tag with no known type still gets an object declaration, so the
							// placeholder is always declared.
							code = declaration.Trim() + " = new object();\n" + code;
							continue;
						}

						bool isOperated = false;
						// Any listed operator between the first match of "ReplaceN" and the next
						// ";" makes the placeholder count as operated on.
						int usageIndex = code.IndexOf("Replace" + replaceIndex);
						foreach (string op in operators)
						{
							if (!code.Contains(op))
							{
								continue;
							}
							int opIndex = code.IndexOf(op, usageIndex);
							if (opIndex < 0)
							{
								continue;
							}
							int statementEnd = code.IndexOf(";", usageIndex);
							if (statementEnd < 0 || opIndex < statementEnd)
							{
								isOperated = true;
								break;
							}
						}

						declaration = declaration.Trim();
						if (isOperated)
						{
							// The declared type follows the tag type: Integer maps to int, Boolean
							// to bool, Float to double, and anything else to object.
							if (tagType.StringType == EnumTagType.Integer.ToString())
							{
								code = declaration + " = new int();\n" + code;
							}
							else if (tagType.StringType == EnumTagType.Boolean.ToString())
							{
								code = declaration + " = new bool();\n" + code;
							}
							else if (tagType.StringType == EnumTagType.Float.ToString())
							{
								code = declaration + " = new double();\n" + code;
							}
							else
							{
								code = declaration + " = new object();\n" + code;
							}
						}
						else if (code.Contains("(toReplace" + replaceIndex + ")") || code.Contains("(!toReplace" + replaceIndex + ")"))
						{
							code = declaration + " = new bool();\n" + code;
						}
						else
						{
							code = declaration + " = new object();\n" + code;
						}
					}
				}

				// These steps work on one snippet's text, in this order, before the whole list is
				// converted below.
				code = CheckServices(code, ServiceList);
				code = parseGraphicsFunctions(code);
				code = parseSetScreenWithTags(code);
				current.CsCode = parseSetScreenFunction(code);
			}

			// These conversions run on the whole list and replace csToJsObjects with what they
			// return.
			csToJsObjects = parseOperationsEqualCsToJs(csToJsObjects);
			csToJsObjects = ConvertObjectCsToJs(csToJsObjects, "");
			csToJsObjects = ConvertAndReplaceInt(csToJsObjects);
			csToJsObjects = ConvertAndReplaceObjectsProperties(csToJsObjects);

			// The forms a prepended placeholder declaration can take after the conversions above.
			// The first form that matches is removed.
			string[] constructors = new string[10]
			{
				" = new System.Object.ctor();",
				" = new object();",
				" = new System.Int32.ctor();",
				" = new System.Boolean.ctor();",
				" = new System.Single.ctor();",
				" = new System.Object();",
				" = new System.Int32();",
				" = new System.Boolean();",
				" = new System.Single();",
				" = new System.Double();"
			};
			char[] assignmentOperators = new char[6] { '=', '+', '-', '/', '*', '%' };

			for (int jsIndex = 0; jsIndex < csToJsObjects.Count; jsIndex++)
			{
				CsToJsObject jsObject = csToJsObjects[jsIndex];
				// An object that conversion left without JavaScript takes its C# text unchanged.
				if (string.IsNullOrEmpty(jsObject.JsCode) && !string.IsNullOrEmpty(jsObject.CsCode))
				{
					jsObject.JsCode = jsObject.CsCode;
				}
				if (ServiceList.Count > 0)
				{
					jsObject.JsCode = ParseServiceScript(jsObject.JsCode, ServiceList);
				}

				// The lookup relies on the conversion calls returning the same object instances
				// that were used as keys in replacedTags.
				if (replacedTags.ContainsKey(jsObject))
				{
					Dictionary<int, string> jsReplacements = replacedTags[jsObject];
					// From the highest index down, so a plain Replace of "toReplace1" finds no
					// "toReplace10" left.
					for (int replacementIndex = jsReplacements.Count - 1; replacementIndex >= 0; replacementIndex--)
					{
						foreach (string constructor in constructors)
						{
							string declarationCode = "var toReplace" + replacementIndex + constructor;
							if (jsObject.JsCode.Contains(declarationCode))
							{
								jsObject.JsCode = jsObject.JsCode.Replace(declarationCode, "");
								break;
							}
						}

						string placeholder = "toReplace" + replacementIndex + " ";
						if (!jsReplacements.ContainsKey(replacementIndex) || !jsObject.JsCode.Contains(placeholder.TrimEnd()))
						{
							continue;
						}
						string afterPlaceholder = jsObject.JsCode.Substring(jsObject.JsCode.IndexOf(placeholder.TrimEnd())).Substring(placeholder.TrimEnd().Length);
						// When the first use is directly followed by an assignment character,
						// every occurrence is replaced; otherwise only the spaced, compared,
						// assigned and parenthesised forms are.
						if (afterPlaceholder.IndexOfAny(assignmentOperators) == 0)
						{
							jsObject.JsCode = jsObject.JsCode.Replace(placeholder.TrimEnd(), jsReplacements[replacementIndex]);
						}
						else
						{
							jsObject.JsCode = jsObject.JsCode.Replace("toReplace" + replacementIndex + " ", jsReplacements[replacementIndex]);
							jsObject.JsCode = jsObject.JsCode.Replace("toReplace" + replacementIndex + "=", jsReplacements[replacementIndex] + "=");
							jsObject.JsCode = jsObject.JsCode.Replace("toReplace" + replacementIndex + "<", jsReplacements[replacementIndex] + "<");
							jsObject.JsCode = jsObject.JsCode.Replace("toReplace" + replacementIndex + ">", jsReplacements[replacementIndex] + ">");
							jsObject.JsCode = jsObject.JsCode.Replace("(toReplace" + replacementIndex + ")", "(" + jsReplacements[replacementIndex] + ")");
							jsObject.JsCode = jsObject.JsCode.Replace("(!toReplace" + replacementIndex + ")", "(!" + jsReplacements[replacementIndex] + ")");
						}
					}
				}

				jsObject.JsCode = jsObject.JsCode.TrimStart();
				if (jsObject.JsCode.Contains(".ToString()"))
				{
					jsObject.JsCode = jsObject.JsCode.Replace(".ToString()", ".toString()");
				}
				if (jsObject.JsCode.Contains("Replace"))
				{
					// Lowercases every "Replace" to JavaScript's replace, then restores
					// ReplaceTagsFromRecipe, which that step would otherwise break.
					jsObject.JsCode = jsObject.JsCode.Replace("Replace", "replace");
					if (jsObject.JsCode.Contains("replaceTagsFromRecipe"))
					{
						jsObject.JsCode = jsObject.JsCode.Replace("replaceTagsFromRecipe", "ReplaceTagsFromRecipe");
					}
				}
				jsObject.JsCode = ParseSplit(jsObject.JsCode);
				if (jsObject.CanAssingValueToTag)
				{
					// Only objects flagged CanAssingValueToTag get tag-update code, indented with
					// four tabs.
					jsObject.JsCode = InjectUpdateTagCode(jsObject.JsCode, "\t\t\t\t");
				}
			}
			return csToJsObjects;
		}

		/// <summary>
		/// Unwraps every CheckNumberOfDecimals(ParseTagFloat(GetTagNumber(parseFloat(x)))) to x.
		/// For example, that wrapper around a(b) becomes a(b).
		/// </summary>
		private static string RemoveNumberWrapper(string source)
		{
			const string wrapper = "CheckNumberOfDecimals(ParseTagFloat(GetTagNumber(parseFloat(";
			int wrapperStart = source.IndexOf(wrapper);
			while (wrapperStart >= 0)
			{
				source = source.Remove(wrapperStart, wrapper.Length);
				int depth = 0;
				int closeIndex = wrapperStart;
				// Tracks parenthesis depth, so the scan stops at the first ")" that closes the
				// inner argument and not at one inside it.
				while (closeIndex < source.Length && (source[closeIndex] != ')' || depth > 0))
				{
					if (source[closeIndex] == '(')
					{
						depth++;
					}
					else if (source[closeIndex] == ')')
					{
						depth--;
					}
					closeIndex++;
				}
				// The four closers are removed only when they follow the argument directly;
				// otherwise only the prefix is stripped.
				if (closeIndex + 4 <= source.Length && source.Substring(closeIndex, 4) == "))))")
				{
					source = source.Remove(closeIndex, 4);
				}
				// Searching again from the same position also catches a wrapper nested inside the
				// argument just exposed.
				wrapperStart = source.IndexOf(wrapper, wrapperStart);
			}
			return source;
		}
	}
}
