/*
 * Private helpers of the document class: one collects the distinct GetKey(...) call expressions
 * found in a script text, the other builds a one-line declaration of a variable initialised to an
 * empty string.
 */
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;


#nullable enable

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, IEventHandler
    {
        #region Private Methods

        private List<string> FindGetKeyCalls(string text)
        {
            var outList = new List<string>();

            if (text.Contains("GetKey("))
            {
                var last = 0;

                while (text.IndexOf("GetKey(", last) > -1)
                {
                    var nIndex = text.IndexOf("GetKey(", last);

                    // The opening bracket is always found here, since the matched text contains
                    // it. The closing index comes from bracket matching, so nested parentheses in
                    // the argument stay inside the token.
                    var brackOpenIndex = text.IndexOf("(", nIndex);
                    var brackCloseIndex = text.GetClosingCharIndex(brackOpenIndex, '(', ')');

                    if (brackOpenIndex != -1 && brackCloseIndex != -1)
                    {
                        var token = text.Substring(nIndex, brackCloseIndex - nIndex + 1);
                        // Resuming at the closing bracket means GetKey calls nested inside the
                        // arguments are not collected separately. An unmatched bracket stops the
                        // scan.
                        last = brackCloseIndex;
                        // Repeats are dropped: "GetKey(a) + GetKey(a)" yields the single entry
                        // "GetKey(a)".
                        if (!outList.Contains(token))
                            outList.Add(token);
                        continue;
                    }

                    break;
                }
            }

            if (text.Contains("GetKey("))
            {
                var last = 0;

                while (text.IndexOf("GetKey(", last) > -1)
                {
                    var nIndex = text.IndexOf("GetKey(", last);

                    var brackOpenIndex = text.IndexOf("(", nIndex);
                    var brackCloseIndex = text.GetClosingCharIndex(brackOpenIndex, '(', ')');

                    if (brackOpenIndex != -1 && brackCloseIndex != -1)
                    {
                        var token = text.Substring(nIndex, brackCloseIndex - nIndex + 1);
                        last = brackCloseIndex;
                        if (!outList.Contains(token))
                            outList.Add(token);
                        continue;
                    }

                    break;
                }
            }


            return outList;
        }


        private string BuildVariableDeclaration(string? name, bool withDefaultName)
        {
            // With withDefaultName set, the declared type is ScreenTagDefaultName rather than
            // string. For example, name "x" with false gives string x = ""; followed by CRLF.
            var outStr = withDefaultName ? ScreenTagDefaultName : "string";

            return $"{outStr} {name} = \"\";\r\n";
        }

        #endregion
    }
}
