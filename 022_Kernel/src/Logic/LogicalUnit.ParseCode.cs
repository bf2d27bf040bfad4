namespace Kernel.Logic
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Represents a element of logic, be it an eventtrigger or a function call in protocol
    /// </summary>
    /// <remarks>Control and Command can inherit from here</remarks>
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        /// <summary>
        /// Handles comments, multi lines, and Hilevel ood programming
        /// </summary>
        protected virtual string Parse(string code)
        {
            StringBuilder strbld;
            List<TextToEscape> txtToEscapeLst;
            StringReader strReader;

            bool blockComment = false;
            int lineNumber;
            string sCodeLine;

            // Reset the warnings
            if (_unitWarnings != null)
                _unitWarnings.Clear();
            else
                _unitWarnings = new List<ExpressionWarning>();

            strbld = new StringBuilder();
            txtToEscapeLst = new List<TextToEscape>();
            strReader = new StringReader(code);
            lineNumber = 0;

            sCodeLine = strReader.ReadLine();

            while (sCodeLine != null)
            {
                if (sCodeLine.Contains("\""))
                    sCodeLine = LogicalHelper.CleanQuotes(sCodeLine, ref txtToEscapeLst);

                // Handle comments
                sCodeLine = ProcessLineComments(sCodeLine, ref blockComment);

                // Normalize quotes
                if (txtToEscapeLst.Count > 0)
                    sCodeLine = LogicalHelper.NormalizeQuotes(sCodeLine, txtToEscapeLst);

                // Handle high level object oriented and add data to the string builder
                strbld.Append(ParseLine(sCodeLine, lineNumber++, 0, false) + "\n");

                sCodeLine = strReader.ReadLine();
            }

            return strbld.ToString();
        }

        /// <summary>
        /// Handles Multiple and single line comments in the code
        /// </summary>
        public static string ProcessLineComments(string code, ref bool blockComment)
        {
            int idx, idxBlock, idxBlockFinal;

            if (blockComment)
            {
                idxBlockFinal = code.IndexOf("*/");

                if (idxBlockFinal >= 0)
                {
                    blockComment = false;
                    // Text after the closing marker is returned without being checked again, so a
                    // second comment on the same line survives.
                    return code.Substring(idxBlockFinal + 2);
                }
                else
                {
                    return "";
                }
            }

            idx = LogicalHelper.GetCommentIndex(code, "//");
            idxBlock = LogicalHelper.GetCommentIndex(code, "/*");

            if (idxBlock >= 0 && idxBlock < idx)
            {
                return BlockComment(code, idxBlock, out blockComment);
            }
            else if (idx >= 0 && idx < idxBlock)
            {
                return SingleComment(code, idx);
            }
            else if (idxBlock >= 0)
            {
                return BlockComment(code, idxBlock, out blockComment);
            }
            else if (idx >= 0)
            {
                return SingleComment(code, idx);
            }

            return code;
        }

        /// <summary>
        /// Handle Single line comments
        /// </summary>
        private static string SingleComment(string code, int idx)
        {
            return code.Substring(0, idx);
        }

        /// <summary>
        /// Handles comments that Spawns multiple lines
        /// </summary>
        private static string BlockComment(string code, int idx, out bool blockComment)
        {
            int idxEnd = -1;

            blockComment = true;

            idxEnd = code.IndexOf("*/", idx + 2);

            if (idxEnd >= 0)
            {
                blockComment = false;
                return code.Remove(idx, idxEnd - idx + 2);
            }
            else
            {
                // An unclosed block keeps only the text before it, and blockComment stays true for
                // the following lines.
                return code.Substring(0, idx);
            }
        }

        /// <summary>
        /// Adds an element to a tag string LUT
        /// of tags
        /// </summary>
        /// <param name="tagExpr">EventTag string to add</param>
        public virtual void AddTag(string tagExpr)
        {
            // Duplicates are ignored, so each tag appears once in the order it was first added.
            if (!_eventTags.Contains(tagExpr))
            {
                _eventTags.Add(tagExpr);
            }
        }

        /// <summary>
        /// Adds an dynamic tag to the call used in the code
        /// </summary>
        protected virtual void AddScreenTag(string valueCall, string propCall)
        {
            // The '#' marker is stripped before the duplicate check, so "#x" and "x" count as the
            // same tag.
            valueCall = valueCall.Replace('#'.ToString(), "");
            propCall = propCall.Replace('#'.ToString(), "");

            if (!_screenTags.Contains(valueCall))
            {
                _screenTags.Add(valueCall);
            }

            if (!_screenTagsPropCall.Contains(propCall))
            {
                _screenTagsPropCall.Add(propCall);
            }
        }

        /// <summary>
        /// Gets the function prototype
        /// </summary>
        protected virtual string FunctionPrototype
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Produces text such as "public int Name(args)", with _funcParams supplying its
                // own parentheses.
                sb.Append(string.Format("public {0} ", _retType));
                sb.Append(_functionName);
                sb.Append(_funcParams);

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the prototype of the function, used to create the function with all the helper
        /// elements h to run it correctly
        /// </summary>
        public string FunctionHeader
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(this.FunctionPrototype);
                sb.AppendLine("{");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the function footer for OOP programming
        /// </summary>
        public string FunctionFooter { get => "}"; }
    }
}
