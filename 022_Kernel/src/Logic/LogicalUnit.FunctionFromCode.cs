/*
 * Turns a logic unit's source code into a compilable function body and records where its
 * parameters are declared. ParseIdentifiers finds each parameter's type and zero-based line, then
 * passes the split lines to UpdateLinesToUpdateEvents. GetFunctionFromCode reads those parameter
 * lines and m_dLinesToUpdateEvents to insert UpdateRegisteredEvents and UpdateRegisteredScreenTags
 * calls. So parsing has to run before GetFunctionFromCode is called with addUpdateCode set.
 */
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Kernel.Logic
{
    /// <summary>
    /// Base class for logic units that defines the interface and basic properties for code execution.
    /// </summary>
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        #region Attributes

        /// <summary>
        /// Source code for this function.
        /// </summary>
        public virtual string SourceCode
        {
            get
            {
                return _code ?? "";
            }
            set
            {
                _code = value;
                // Clearing the parsed result forces new code to be parsed again instead of reusing
                // output from the old code.
                _parsedCode = null;
            }
        }

        /// <summary>
        /// Last message in case that code corresponding to this logic unit produces an error.
        /// </summary>
        public virtual string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
            }
        }

        /// <summary>
        /// Line number of code that generates this function.
        /// </summary>
        public virtual int Line
        {
            get
            {
                return _line;
            }
            set
            {
                _line = value;
            }
        }

        /// <summary>
        /// These properties return the internal lists themselves, so a caller that changes them
        /// changes this unit's state.
        /// </summary>
        public List<string> ParametersNames => m_lParametersNames;

        public List<string> ParametersTypes => m_lParametersTypes;

        public List<int> ParametersLines => m_lParametersLines;

        #endregion

        #region Methods

        /// <summary>
        /// Builds the function source from the given code, optionally inserting the update calls.
        /// </summary>
        protected virtual string GetFunctionFromCode(string code, bool addUpdateCode = false)
        {
            List<string> lines = !string.IsNullOrEmpty(code)
                ? code.Split('\n', StringSplitOptions.None).ToList()
                : new List<string>();

            for (int i = 0; i < lines.Count; i++)
            {
                // Removing carriage returns keeps Windows line endings from ending up inside
                // inserted lines or the lines that are passed through.
                lines[i] = lines[i].Replace("\r", "");
            }

            if (addUpdateCode)
            {
                // The array is indexed in the same order as m_lParametersNames, and each slot
                // holds the argument text for one parameter.
                string[] parameters = new string[m_lParametersNames.Count];
                // Offset counts the lines inserted so far, so an original line number plus offset
                // gives its current index in the list.
                int offset = 0;

                foreach (var lineEvents in m_dLinesToUpdateEvents)
                {
                    bool insertUpdate = true;
                    List<string> eventNames = lineEvents.Value.Value;

                    foreach (string name in eventNames)
                    {
                        parameters[m_lParametersNames.IndexOf(name)] = name;
                        // No update call is added for a line that comes before a named parameter's
                        // declaration.
                        if (lineEvents.Key < m_lParametersLines[m_lParametersNames.IndexOf(name)])
                        {
                            insertUpdate = false;
                        }
                    }

                    if (eventNames.Count < m_lParametersNames.Count)
                    {
                        foreach (string name in m_lParametersNames.Except(eventNames))
                        {
                            // A parameter not named for this line is passed as "0" if it was
                            // declared on a nonzero line, and by its name otherwise.
                            if (m_lParametersLines[m_lParametersNames.IndexOf(name)] != 0)
                            {
                                parameters[m_lParametersNames.IndexOf(name)] = "0";
                            }
                            else
                            {
                                parameters[m_lParametersNames.IndexOf(name)] = name;
                            }
                        }
                    }

                    if (!insertUpdate)
                    {
                        continue;
                    }

                    bool isBlock = lineEvents.Value.Key;
                    // Update calls whose only argument is the "index" parameter get no braces
                    // around them.
                    bool isIndexOnly = parameters.Length == 1 && parameters[0] == "index";

                    if (!isBlock && !isIndexOnly)
                    {
                        // For key 5 and offset 0, "{" goes in at 5, offset becomes 1, the update
                        // call goes in at 6, and the statement that was at 5 moves to 7.
                        lines.Insert(lineEvents.Key + offset++, "{");
                    }

                    // A block line gets the call after it, because offset is incremented before it
                    // is added. Other lines get the call before them, and it is never placed above
                    // the earliest parameter declaration.
                    int updateLine = Math.Max(m_lParametersLines.Min(), lineEvents.Key) + (isBlock ? ++offset : offset++);
                    string joinedParameters = string.Join(", ", parameters);
                    lines.Insert(updateLine, "sender.UpdateRegisteredEvents(new object[] {" + joinedParameters +
                        " }, true); sender.UpdateRegisteredScreenTags(new object[] {" + joinedParameters + " }, true);");

                    if (isBlock || isIndexOnly)
                    {
                        continue;
                    }

                    // Blank lines are skipped so the closing brace goes after the first non-empty
                    // statement, continuing the example: "}" at 8.
                    while (lines.Count > offset + lineEvents.Key && string.IsNullOrEmpty(lines[offset + lineEvents.Key]))
                    {
                        offset++;
                    }

                    offset++;
                    lines.Insert(lineEvents.Key + offset, "}");
                }
            }

            var function = new StringBuilder();
            // The header and footer are added only when the code does not already contain the full
            // prototype. This keeps complete functions from being wrapped twice.
            if (!(code ?? "").Contains(FunctionPrototype))
            {
                function = new StringBuilder(FunctionHeader);
            }

            foreach (string line in lines)
            {
                function.AppendLine(line);
            }

            if (!(code ?? "").Contains(FunctionPrototype))
            {
                function.AppendLine(FunctionFooter);
            }

            return function.ToString();
        }

        /// <summary>
        /// Finds the declared type and line of each parameter in the given code.
        /// </summary>
        protected virtual void ParseIdentifiers(string code)
        {
            if (m_lParametersNames == null || m_lParametersNames.Count == 0)
            {
                return;
            }

            int lineNumber = 0;
            string[] lines = code.Split('\n', StringSplitOptions.None);

            foreach (string line in lines)
            {
                // A parameter name with a known C# type as the token just before it counts as a
                // declaration. If it is declared more than once, the last declaration found wins.
                string[] tokens = line.Split(Constants.Operators, StringSplitOptions.RemoveEmptyEntries);
                int index = 0;

                foreach (string token in tokens)
                {
                    if (m_lParametersNames.Contains(token) && index > 0)
                    {
                        string type = tokens[index - 1];
                        if (type != null)
                        {
                            type = type.Trim();
                        }

                        if (Constants.CSharpTypes.Contains(type))
                        {
                            m_lParametersTypes[m_lParametersNames.IndexOf(token)] = type;
                            // Line numbers are zero-based, matching the list indices
                            // GetFunctionFromCode later inserts into.
                            m_lParametersLines[m_lParametersNames.IndexOf(token)] = lineNumber;
                        }
                    }

                    index++;
                }

                lineNumber++;
            }

            UpdateLinesToUpdateEvents(lines);
        }

        #endregion
    }
}
