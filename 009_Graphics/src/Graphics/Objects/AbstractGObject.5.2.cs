/*
 * Turns script text into JavaScript for a graphic object. User-library calls are rewritten into a
 * "SmartView."-qualified form, with newlines stripped from each call's argument list. For size
 * expressions bound to tags, it emits a read function that sets a dimension from the parsed
 * expression, plus a write-back function that runs the expression backwards to write the dimension
 * into the tag. Both builders rely on ParentDocument.Parse, which returns the translated
 * expression and, through an out parameter, a '$'-separated list of the tags it uses.
 */
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using ConfigSuite.Configuration;
using ConfigSuite.Security;

namespace Graphics.Objects
{
    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject, ISelectable, ICloneable, IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IReferencedObject, IObjectSecurity, IPropertyGridHelper, IRuntimeLoggerHelp, IPropertyGridActions, ICommomProperties, IPGUserObject
    {
        #region User Functions Code
        /// <summary>
        /// Returns "" for null or empty code or when there is no ParentDocument; otherwise returns
        /// the rewritten code. found is only ever set to true, so the caller must start it at
        /// false.
        /// </summary>
        protected string ParseUserFuntion(string code, ref bool found)
        {
            Dictionary<string, List<string>>.KeyCollection myCollection;

            if (string.IsNullOrEmpty(code))
                return "";

            if (ParentDocument == null)
                return "";

            myCollection = ConfigHelper.AutoCompleteUserFunctions.Keys;

            // Each key comes from the dictionary's own key collection, so the TryGetValue below
            // finds a list for it.
            foreach (string myClass in myCollection)
            {
                List<string> list;
                ConfigHelper.AutoCompleteUserFunctions.TryGetValue(myClass, out list);
                foreach (string function in list)
                {
                    // A call that already carries the "SmartView." prefix anywhere in the code
                    // stops this function from being rewritten a second time.
                    if (code.Contains(myClass + "." + function + "(") && !code.Contains("SmartView." + myClass + "." + function + "("))
                    {
                        found = true;

                        // Replace prefixes every occurrence of the call, but the argument scan
                        // below starts only from the first one.
                        code = code.Replace(myClass + "." + function + "(", "SmartView." + myClass + "." + function + "(");

                        int startPos = code.IndexOf("SmartView." + myClass + "." + function + "(");
                        int initialPos = startPos + ("SmartView." + myClass + "." + function + "(").Length;
                        int endPos = -1, openedChars = 0;

                        // Counts nested parentheses to find the ')' that closes the call. In
                        // "F(a(b), c)" the inner ')' only lowers the count, so endPos lands on the
                        // final ')'. If no match is found, endPos stays -1.
                        for (int i = initialPos; i < code.Length; i++)
                        {
                            if (code[i] == '(')
                            {
                                openedChars++;
                            }
                            else if (code[i] == ')')
                            {
                                if (openedChars == 0)
                                {
                                    endPos = i;
                                    break;
                                }
                                else
                                    openedChars--;
                            }
                        }

                        // With endPos at -1, the range check in RemoveNewlinesInRange returns the
                        // code unchanged.
                        code = RemoveNewlinesInRange(code, startPos, endPos);

                        // Runs once for each rewritten function, so the library-script pass may
                        // see the same code several times.
                        code = ParentDocument.ParseUserFunctionLibraryScript(code);
                    }
                }
            }

            return code;
        }
        /// <summary>
        /// Strips '\n' only, not '\r', from the inclusive range [from, to]. For "a(\nb)" with from
        /// 0 and to 4 the result is "a(b)". An invalid range returns the input untouched.
        /// </summary>
        private string RemoveNewlinesInRange(string sourceString, int from, int to)
        {
            if (string.IsNullOrEmpty(sourceString))
            {
                return "";
            }

            if (from < 0 || from > to || to >= sourceString.Length)
            {
                return sourceString;
            }
            string part1 = sourceString.Substring(0, from);
            string part2 = sourceString.Substring(from, to - from + 1);
            string part3 = sourceString.Substring(to + 1);

            part2 = part2.Replace("\n", "");

            return part1 + part2 + part3;
        }
        #endregion

        /// <summary>
        /// Builds a JavaScript write-back function that computes a tag value from the object's
        /// current dimension. It returns "" when the parse finds no tag or the last tag has no
        /// numeric index.
        /// </summary>
        private string BuildSizeExpressionScript(string script, string variable)
        {
            string retValue;
            string myParse;
            string tagName;
            string[] tokens;
            string lastTag;
            string inverseOperator;
            string inverseExpression;
            string inversePrefix;
            int tagIndex;
            double constant;

            myParse = ParentDocument.Parse(script, out tagName, false, false).TrimEnd(new char[] { '\n' });

            if (string.IsNullOrEmpty(tagName))
            {
                return "";
            }

            // Trailing '$' separators are trimmed first, so the last entry is the final real tag
            // rather than an empty string.
            tokens = tagName.TrimEnd(new char[] { '$' }).Split('$');
            lastTag = tokens[tokens.Length - 1];

            string indexText = lastTag.Substring(lastTag.LastIndexOf(";") + 1);
            retValue = string.Empty;
            if (!int.TryParse(indexText, out tagIndex))
            {
                return retValue;
            }

            lastTag = lastTag.Substring(0, lastTag.LastIndexOf(";"));
            retValue = "\n\t\t\t" + Name.Text + ".writeScriptTagExprSizeLocation = function() {\n";
            inverseExpression = "";
            inversePrefix = "";
            inverseOperator = null;

            // Only the first operator in the order + - * / counts, and each maps to its opposite.
            // So "Tag * 2 + 1" is treated as an addition.
            if (myParse.Contains("+"))
                inverseOperator = "-";
            else if (myParse.Contains("-"))
                inverseOperator = "+";
            else if (myParse.Contains("*"))
                inverseOperator = "/";
            else if (myParse.Contains("/"))
                inverseOperator = "*";

            if (!string.IsNullOrEmpty(inverseOperator))
            {
                // Only the first numeric operand is used in the inverse. For "Tag * 2", the
                // write-back becomes get_Width() / 2; for "10 - Tag", 10 - get_Width().
                string[] parts = myParse.Split(new char[] { '+', '-', '*', '/' }, StringSplitOptions.TrimEntries);
                for (int i = 0; i < parts.Length; i++)
                {
                    if (double.TryParse(parts[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out constant))
                    {
                        // A leading constant matters only for '-' and '/', where operand order
                        // changes the result. In "100 / Tag" the inverse becomes 100 /
                        // get_Width(). For '+' and '*' the constant always becomes a suffix.
                        if (i == 0 && (inverseOperator == "+" || inverseOperator == "*"))
                            inversePrefix = constant.ToString(CultureInfo.InvariantCulture) + " " + (inverseOperator == "+" ? "-" : "/") + " ";
                        else
                            inverseExpression = " " + inverseOperator + " " + constant.ToString(CultureInfo.InvariantCulture);
                        break;
                    }
                }
            }

            // For object "Box1", variable "Width" and expression "Tag * 2", this line emits "var
            // newValue = Box1.get_Width() / 2;".
            retValue += "\t\t\t\tvar newValue = " + inversePrefix + Name.Text + ".get_" + variable + "()" + inverseExpression + ";\n";
            // The index parsed earlier is written as a literal, so the generated function always
            // targets that same tag element.
            retValue += "\t\t\t\tDirectWriteTag(\"" + lastTag + "\", " + tagIndex.ToString() + ", newValue);\n";
            retValue += "\t\t\t}\n";

            return retValue;
        }

        /// <summary>
        /// Emits "function Expr_&lt;name&gt;_&lt;variable&gt;()", which applies the parsed
        /// expression through set_&lt;variable&gt;, and registers it with AddExpressionToList.
        /// Dashboard objects get an empty string.
        /// </summary>
        private string BuildDimensionScript(string variable, string script)
        {
            string retValue;
            string myParse;
            string tagName;
            string objectName;
            string methodName;
            string expressionTags;
            string dimension;
            string atRunTime;
            string offset;

            if (this is GDashboard)
            {
                return "";
            }

            objectName = Name.Text;
            methodName = "Expr_" + objectName + "_" + variable;
            retValue = "\t\t\tfunction " + methodName + "()\n\t\t\t{\n";
            myParse = ParentDocument.Parse(script, out tagName, false, false).TrimEnd(new char[] { '\n' });
            expressionTags = methodName + "$" + tagName;
            retValue += "\t\t\t\t" + objectName + ".set_" + variable + "(" + myParse + ");\n";

            // These three types render a flexigrid table, so changing a dimension must also resize
            // the grid.
            if (this is MultiTagViewer || this is GMatrixGrid || this is GAlarm)
            {
                dimension = null;
                atRunTime = null;

                // Only "Width" and "Height" set both values. Any other variable leaves them null
                // and gets no grid code.
                if (variable.Equals("Width"))
                {
                    dimension = "height";
                    atRunTime = "func('#div" + Name.Text + "').height() - 25";
                }
                else if (variable.Equals("Height"))
                {
                    dimension = "width";
                    atRunTime = "func('#div" + Name.Text + "').width()";
                }

                if (dimension != null && atRunTime != null)
                {
                    // For "Grid1", "Height" and expression "T*2", this emits
                    // flexigrid({height:(T*2) - 25, width:func('#divGrid1').width()}). Width gets
                    // no offset, and in that case the height is read from the div at run time,
                    // minus 25.
                    retValue += "\t\t\t\tfunc('#tbl" + Name.Text + "').flexigrid({" + variable.ToLower() + ":(" + myParse + ") - " + (variable.Equals("Width") ? "0" : "25") + ", " + dimension + ":" + atRunTime + "});\n";
                    // The container is looked up by id first and then by name. Its second child is
                    // taken to be the grid element.
                    retValue += "\t\t\t\tvar element = document.getElementById('div" + Name.Text + "');\n";
                    retValue += "\t\t\t\tif (element == undefined || element == null)\n";
                    retValue += "\t\t\t\t\telement = document.getElementsByName('div" + Name.Text + "')[0];\n";
                    retValue += "\t\t\t\tif (element != undefined && element != null && element.children != undefined && element.children != null && element.children.length > 1)\n";
                    retValue += "\t\t\t\t{\n";
                    retValue += "\t\t\t\t\tvar flexGrid = element.children[1];\n";
                    retValue += "\t\t\t\t\tflexGrid.style." + variable.ToLower() + " = (" + myParse + "- 10) + \"px\";\n";

                    if (variable.Equals("Height"))
                    {
                        // The body divs are shrunk further than the grid: by 40 pixels for
                        // GMatrixGrid and 30 for the other two types.
                        offset = this is GMatrixGrid ? "40" : "30";
                        retValue += "\t\t\t\t\tvar bDivs = flexGrid.getElementsByClassName('bDiv')\n";
                        retValue += "\t\t\t\t\tfor(var i = 0; i < bDivs.length; i++) {\n";
                        retValue += "\t\t\t\t\t\tbDivs[i].style.height = (" + myParse + "- " + offset + ") + \"px\";\n";
                        retValue += "\t\t\t\t\t}\n";
                    }

                    retValue += "\t\t\t\t}\n";
                }
            }

            // The method name and the parsed tag list are joined with '$' so that
            // ParseAddExpressionTags can tie the function to the tags that drive it.
            retValue += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";

            return retValue;
        }
    }
}
