/*
 * Turns C# source text into JavaScript-style text through literal string replacements and
 * character scans, with no parsing. JSCodeOperatorsTreatment rewrites parse and convert calls,
 * removes casts, adds a server update call after tag increments and decrements, and turns
 * template-child member access into get_/set_ calls. JSCodeForeachTreatment turns foreach headers
 * into for headers. CorrectCodeOperators compares original lines with translated ones and puts the
 * object name back on generated increment setter lines. Each method takes and returns a string,
 * and no state is shared between them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WPFHelpers.Compilers
{
	public partial class CsToJsObject : IDisposable
	{
		public string JSCodeSystemNetTreatment(string codeToTreat)
		{
			string newCode = codeToTreat;
			// GetNetReplacements is called once for the key list and again for each key. Each key
			// is replaced across the whole text in enumeration order, so text produced by one key
			// can be matched by a later key.
			foreach(string x in GetNetReplacements().Keys)
			{
				string newJSCode = "";
				GetNetReplacements().TryGetValue(x, out newJSCode);
				newCode = newCode.Replace(x, newJSCode);
			}
			return newCode;
		}

//JS Code Treatment
		//Write here if you want to edit some method calling to treat the C# code before translate
		public static string JSCodeOperatorsTreatment(string codeToTreat, Dictionary<string, string> TemplateChildrenWebNames = null, bool onlyTemplateTreatment = false)
		{
			string newCode = codeToTreat;

			int actualIndex = -1;

			//Standard C#
			if(!onlyTemplateTreatment)
			{
				// This block runs only when onlyTemplateTreatment is false. The replacements are
				// literal substring matches, so no surrounding context is checked.
				newCode = newCode.Replace("int.Parse(", "parseInt(");
				newCode = newCode.Replace("double.Parse(", "parseFloat(");
				newCode = newCode.Replace("float.Parse(", "parseFloat(");

				// In JavaScript an indexed ScriptTagValues[GetKey(...)] target cannot follow var,
				// so that prefix is dropped.
				newCode = newCode.Replace("var ScriptTagValues[GetKey(", "ScriptTagValues[GetKey(");
				newCode = newCode.Replace("\tvar ScriptTagValues[GetKey(", "\tScriptTagValues[GetKey(");

				//Evaluation
				newCode = newCode.Replace("System.Convert.ToDecimal(", "parseFloat(");
				newCode = newCode.Replace("System.Convert.ToDouble(", "parseFloat(");
				newCode = newCode.Replace("System.Convert.ToInt16(", "parseInt(");
				newCode = newCode.Replace("System.Convert.ToInt32(", "parseInt(");
				newCode = newCode.Replace("System.Convert.ToInt64(", "parseInt(");
				newCode = newCode.Replace("System.Convert.ToBoolean(", "ConvertToBoolean(");

				// Casts are removed only after the Convert calls have been rewritten. Only the
				// five exact forms written without spaces are matched.
				newCode = RemoveCSharpCast(newCode);

				//Remove var
				newCode = RemoveSpecificStringFromCode("bool", newCode, "var");
				newCode = RemoveSpecificStringFromCode("string", newCode, "var");
				newCode = RemoveSpecificStringFromCode("float", newCode, "var");
				newCode = RemoveSpecificStringFromCode("double", newCode, "var");
				newCode = RemoveSpecificStringFromCode("int", newCode, "var");
				newCode = RemoveSpecificStringFromCode("bool\\[\\]", newCode, "var");
				newCode = RemoveSpecificStringFromCode("string\\[\\]", newCode, "var");
				newCode = RemoveSpecificStringFromCode("float\\[\\]", newCode, "var");
				newCode = RemoveSpecificStringFromCode("double\\[\\]", newCode, "var");
				newCode = RemoveSpecificStringFromCode("int\\[\\]", newCode, "var");

				//Server tag value update function
				actualIndex = newCode.IndexOf("\")]++;");
				int firstDecIndex = newCode.IndexOf("\")]--;");
				if(actualIndex < 0 || (firstDecIndex >= 0 && firstDecIndex < actualIndex))
				{
					actualIndex = firstDecIndex;
				}
				while(actualIndex >= 0)
				{
					string tagName = "";
					// The loop walks back from the closing quote to the opening quote. For
					// ScriptTagValues[GetKey("Count")]++; it collects Count.
					for(int charIndex = actualIndex - 1; charIndex >= 0; charIndex--)
					{
						if(newCode[charIndex].ToString() == "\"")
						{
							break;
						}
						tagName = tagName.Insert(0, newCode[charIndex].ToString());
					}
					// The offset 6 is the length of the matched statement end, so the call goes
					// right after the semicolon. The result is ...("Count")]++;
					// UpdateTagsInServer(GetKey("Count"));.
					newCode = newCode.Insert(actualIndex + 6, " UpdateTagsInServer(GetKey(\"" + tagName + "\"));");
					// Searching from actualIndex + 1 skips the match just handled. The nearest
					// following "++" or "--" statement is handled next.
					int nextIndex = newCode.IndexOf("\")]++;", actualIndex + 1);
					int decIndex = newCode.IndexOf("\")]--;", actualIndex + 1);
					if(nextIndex < 0 || (decIndex >= 0 && decIndex < nextIndex))
					{
						nextIndex = decIndex;
					}
					actualIndex = nextIndex;
				}
			}

			// The template rewriting runs whether or not onlyTemplateTreatment is set.
			if(TemplateChildrenWebNames != null)
			{
				Regex word = new Regex(@"^\w+$");
				foreach(string templateName in TemplateChildrenWebNames.Keys)
				{
					// IndexOf does a plain substring search, so a template name inside a longer
					// identifier also matches.
					actualIndex = newCode.IndexOf(templateName);
					while(actualIndex >= 0)
					{
						bool isget = true;
						
						string detectedMethod = "";
						// Member handling applies only when the name is immediately followed by a
						// dot. Otherwise only the name is swapped for its web name.
						if(newCode.Length > actualIndex + templateName.Length && newCode[actualIndex + templateName.Length] == '.')
						{
							string[] charEndDetection = new string[]{ "\"", "'", "(", "{", "[" };
							int firstCharIndex = -1;
							int secondIndex = -1;
							// The scan skips the member name and gathers the non-word characters
							// after it into detectedMethod, until a word character or an opening
							// delimiter ends them. For "tpl.Text = x;" the gathered " = " reduces
							// to "=", which counts as a set. "(" goes after Text, " = " is
							// removed, and ")" is placed before the next semicolon. Anything else
							// gets "()" as a get call.
							for(int charIndex = actualIndex + templateName.Length + 1; charIndex < newCode.Length; charIndex++)
							{
								if(firstCharIndex < 0 && !word.IsMatch(newCode[charIndex].ToString()))
								{
									firstCharIndex = charIndex;
								}
								if(detectedMethod != "" && (word.IsMatch(newCode[charIndex].ToString()) || charEndDetection.Contains(newCode[charIndex].ToString())))
								{
									if(detectedMethod.Replace(" ", "").Replace("\t", "").Replace("\r", "").Replace("\n", "").Equals("="))
									{
										isget = false;
										newCode = newCode.Insert(firstCharIndex, "(");
										newCode = newCode.Remove(firstCharIndex + 1, detectedMethod.Length);
										// In the example, the "x" is found at index 11.
										// Subtracting the three removed characters and adding the
										// inserted "(" gives 10, which is where the semicolon
										// search starts.
										secondIndex = charIndex + 2 - detectedMethod.Length;
									}
									else
									{
										newCode = newCode.Insert(firstCharIndex, "()");
									}
									if(detectedMethod == "")
										detectedMethod = " ";
									break;
								}
								if(!word.IsMatch(newCode[charIndex].ToString()))
								{
									detectedMethod += newCode[charIndex].ToString();
								}
							}
							if(secondIndex > 0)
							{
								for(int charIndex2 = secondIndex; charIndex2 < newCode.Length; charIndex2++)
								{
									if(newCode[charIndex2].ToString() == ";")
									{
										newCode = newCode.Insert(charIndex2, ")");
										break;
									}
								}
							}
						}
						
						// The dot is removed together with the name because insertedText supplies
						// its own dot before get_ or set_. The example ends as "w.set_Text(x);".
						newCode = newCode.Remove(actualIndex, templateName.Length + (detectedMethod != "" ? 1 : 0));
						string insertedText = TemplateChildrenWebNames[templateName] + (detectedMethod == "" ? "" : "." + (isget ? "get_" : "set_"));
						newCode = newCode.Insert(actualIndex, insertedText);
						// The search resumes after the inserted text so that a web name containing
						// the template name is not matched again.
						actualIndex = newCode.IndexOf(templateName, actualIndex + insertedText.Length);
					}
				}
			}

			return newCode;
		}
		public static string JSCodeForeachTreatment(string codeToTreat)
		{
			string newCode = codeToTreat;
			//foreach => for
			while(newCode.IndexOf("foreach") >= 0)
			{
				//Parenthesis
				int actualIndex = newCode.IndexOf("foreach");
				// Only the first balanced parentheses after each foreach are scanned, and every
				// "var " inside them is deleted. For example, foreach(var x in list) becomes for(x
				// in list).
				int parenthesisLevel = 0;
				bool isFirst = false;
				for(int sumIndex = 0; sumIndex < newCode.Length - actualIndex; sumIndex++)
				{
					string firstChar = newCode[actualIndex + sumIndex].ToString();
					if(firstChar == "(")
					{
						parenthesisLevel++;
						isFirst = true;
					}
					if(firstChar == ")")
					{
						parenthesisLevel--;
					}
					//Elimination of words
					if(newCode.Substring(actualIndex + sumIndex, 4) == "var ")
					{
						newCode = newCode.Substring(0, actualIndex + sumIndex) + newCode.Substring(actualIndex + sumIndex + 4);
					}
					if(parenthesisLevel == 0 && isFirst)
					{
						break;
					}
				}
				// The first three letters of the keyword stay ("for") and the next four ("each")
				// are dropped. The outer loop repeats until no "foreach" remains.
				newCode = newCode.Substring(0, actualIndex + 3) + newCode.Substring(actualIndex + 7);
			}
			return newCode;
		}
		public static string JSCodeDeclaringTreatment(string codeToTreat)
		{
			// Default-constructed numbers become 0 and bool becomes false. The char and string
			// constructors are removed entirely.
			return codeToTreat.Replace("new int()", "0").Replace("new long()", "0").Replace("new float()", "0").Replace("new double()", "0").Replace("new decimal()", "0").Replace("new char()", "").Replace("new string()", "").Replace("new bool()", "false");
		}

//Correct code
		public static string CorrectCodeOperators(string newCode, string oldCode)
		{
			Regex alphaNumRegex = new Regex(@"^\w+$");
			// Both texts get the same line-ending normalization and trimming, so their split lines
			// line up for comparison. The rebuilt output ends every line, including the last, with
			// "\r\n".
			newCode = newCode.Replace("\r\n", "\n").Trim().Trim('\n');
			oldCode = oldCode.Replace("\r\n", "\n").Trim().Trim('\n');
			string[] linesNew = newCode.Split('\n');
			string[] linesOld = oldCode.Split('\n');
			for(int lineIndex = 0; lineIndex < linesOld.Length; lineIndex++)
			{
				bool isInc = true;
				// Only one operator kind starts the scan on each line: "++" if present, otherwise
				// "--".
				int actualIndex = linesOld[lineIndex].IndexOf("++");
				if(actualIndex < 0)
				{
					isInc = false;
					actualIndex = linesOld[lineIndex].IndexOf("--");
				}
				
				while(actualIndex >= 0)
				{
					string var = "";
					// This walks left over word characters and dots. For "item.Count++" it builds
					// "item.Count".
					for(int charIndex = actualIndex - 1; charIndex >= 0; charIndex--)
					{
						char charact = linesOld[lineIndex][charIndex];
						if(alphaNumRegex.IsMatch(charact.ToString()))
						{
							var = var.Insert(0, charact.ToString());
						}
						else if(charact.ToString() == ".")
						{
							var = var.Insert(0, charact.ToString());
						}
						else
						{
							break;
						}
					}
					if(var.Contains(".") && !var.EndsWith("\")]"))
					{
						for(int lineIndex2 = 0; lineIndex2 < linesNew.Length; lineIndex2++)
						{
							// A translated line must match exactly, for example
							// "this.set_Count(this.get_Count() + 1);". Every "this" in it is then
							// replaced by the first segment, here "item".
							if(linesNew[lineIndex2].Trim().Equals("this.set_" + var.Split('.').Last() + 
								"(this.get_" + var.Split('.').Last() + (isInc ? "() + 1);" : "() - 1);")))
							{
								linesNew[lineIndex2] = linesNew[lineIndex2].Replace("this", var.Split('.')[0]);
							}
						}
					}

					isInc = true;
					// Later matches on the same line are searched only in the quoted tag-index
					// form, not as bare "++" or "--".
					int nextIndex = linesOld[lineIndex].IndexOf("\")]++;", actualIndex + 1);
					if(nextIndex < 0)
					{
						isInc = false;
						nextIndex = linesOld[lineIndex].IndexOf("\")]--;", actualIndex + 1);
					}
					actualIndex = nextIndex;
				}
			}
			newCode = "";
			foreach(string newLine in linesNew)
			{
				newCode += newLine + "\r\n";
			}

			return newCode;
		}

		public static string RemoveCSharpCast(string stringToRemove)
		{
			stringToRemove = stringToRemove.Replace("(bool)", "");
			stringToRemove = stringToRemove.Replace("(string)", "");
			stringToRemove = stringToRemove.Replace("(float)", "");
			stringToRemove = stringToRemove.Replace("(double)", "");
			stringToRemove = stringToRemove.Replace("(int)", "");
			
			return stringToRemove;
		}
	}
}
