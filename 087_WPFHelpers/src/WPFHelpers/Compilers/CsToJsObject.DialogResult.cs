/*
 * Helpers in the CsToJsObject class that rewrite C# source text into JavaScript-ready text.
 * ParseFormulaBackwards scans backwards from a position and recovers the expression before it,
 * plus the name it is assigned to if there is one. StripReformatDateWrapper peels ReformatDate
 * wrappers off a formula. JSCodeDialogResultTreatment swaps DialogResult member names for their
 * numeric values.
 */
using System.Windows;
using System.Text.RegularExpressions;
using System;

namespace WPFHelpers.Compilers;

public partial class CsToJsObject : IDisposable
{
    /// <summary>
    /// Returns the first match of three checks. First, the identifier or dotted path right before
    /// position. Second, if " = " comes first, the word before it (assignedName stays empty).
    /// Third, if ')' comes first, the whole call or parenthesised expression. Example: for "x =
    /// Foo(a)" with position 10, the result is "Foo(a)" and assignedName is "x".
    /// </summary>
    private string ParseFormulaBackwards(string text, int position, out string assignedName)
    {
        Regex wordRegex = new Regex(@"^\w+$");
        int depth = 0;
        int quoteCount = 0;
        string result = "";
        assignedName = "";

        // Collects word characters and dots going left until some other character, so "obj.Prop"
        // before position comes back whole.
        int offset = 1;
        while (position - offset >= 0)
        {
            char current = text[position - offset];
            if (!wordRegex.IsMatch(current.ToString()) && current != '.')
            {
                break;
            }
            result = result.Insert(0, current.ToString());
            offset++;
        }
        if (result != "")
        {
            return result;
        }

        // Nothing adjacent, so a preceding " = " means position sits just after an assignment. In
        // that case the left-hand name becomes the result.
        if (position >= 3 && text.Substring(position - 3, 3) == " = ")
        {
            position -= 3;
            int back = 1;
            while (position - back >= 0)
            {
                char current = text[position - back];
                if (!wordRegex.IsMatch(current.ToString()) && current != '.')
                {
                    return result;
                }
                result = result.Insert(0, current.ToString());
                back++;
            }
            return result;
        }

        if (position <= 0 || text[position - 1] != ')')
        {
            return result;
        }

        // The loop stops before text[0], so a character at index 0 is never added.
        int index = 1;
        while (position - index - 1 >= 0)
        {
            char current = text[position - index];
            result = result.Insert(0, current.ToString());

            // Counts only quotes not preceded by a backslash. An odd count means the scan is
            // inside a string literal, where parentheses are ignored.
            if (current == '"')
            {
                if (text[position - index - 1] != '\\')
                {
                    quoteCount++;
                }
            }
            else if (quoteCount % 2 == 0)
            {
                if (current == ')')
                {
                    depth++;
                }
                else if (current == '(')
                {
                    depth--;
                }
            }

            // Boundary checks apply only once the parentheses balance outside any string. Scanning
            // stops at a space, near the start, at an opening paren with no call name before it,
            // or when the character before is not part of a name or arithmetic.
            if (depth == 0 && quoteCount % 2 == 0)
            {
                if (position - index - 1 <= 0 || current == ' ')
                {
                    if (current == ' ')
                    {
                        result = result.Remove(0, 1);
                    }
                    break;
                }
                char previous = text[position - index - 1];
                bool previousIsWord = wordRegex.IsMatch(previous.ToString());
                if (current == '(' && !previousIsWord)
                {
                    break;
                }
                if (!previousIsWord
                    && previous != '.'
                    && previous != ')'
                    && previous != ' '
                    && previous != '+'
                    && previous != '-'
                    && previous != '*'
                    && previous != '/')
                {
                    break;
                }
            }
            index++;
        }

        // Steps back over the result and three more characters to test for " = " before the
        // expression. In the example, 10 - 6 - 3 gives 1, and Substring(1, 3) is " = ".
        position = position - result.Length - 3;
        if (position < 0 || text.Substring(position, 3) != " = ")
        {
            return result;
        }

        // The name is word characters only, with no dots, unlike the expression scans.
        int nameOffset = 1;
        while (position - nameOffset >= 0)
        {
            char current = text[position - nameOffset];
            if (!wordRegex.IsMatch(current.ToString()))
            {
                break;
            }
            assignedName = assignedName.Insert(0, current.ToString());
            nameOffset++;
        }
        return result;
    }

    /// <summary>
    /// The incoming index is overwritten before it is read. Each pass removes the 13-character
    /// "ReformatDate(" prefix and the last ", \"\")" suffix, so `ReformatDate(d, "")` becomes `d`.
    /// The parenthesised form is handled only after the plain loop has finished.
    /// </summary>
    private string StripReformatDateWrapper(string formula, int index)
    {
        while (formula.StartsWith("ReformatDate(") && formula.EndsWith(", \"\")"))
        {
            formula = formula.Remove(0, 13);
            index = formula.LastIndexOf(", \"\")");
            formula = formula.Remove(index, 5);
        }
        while (formula.StartsWith("(ReformatDate(") && formula.EndsWith(", \"\"))"))
        {
            formula = formula.Remove(0, 14);
            index = formula.LastIndexOf(", \"\"))");
            formula = formula.Remove(index, 6);
        }
        return formula;
    }

    public string JSCodeDialogResultTreatment(string codeToTreat)
    {
        // Each fully qualified name is replaced before its short form, so no
        // "System.Windows.Forms." prefix is left behind. "None" comes before "No" because
        // "DialogResult.No" is a prefix of "DialogResult.None" and would otherwise turn it into
        // "7ne".
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.Abort", "3");
        codeToTreat = codeToTreat.Replace(@"DialogResult.Abort", "3");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.OK", "1");
        codeToTreat = codeToTreat.Replace(@"DialogResult.OK", "1");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.Retry", "4");
        codeToTreat = codeToTreat.Replace(@"DialogResult.Retry", "4");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.None", "0");
        codeToTreat = codeToTreat.Replace(@"DialogResult.None", "0");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.No", "7");
        codeToTreat = codeToTreat.Replace(@"DialogResult.No", "7");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.Ignore", "5");
        codeToTreat = codeToTreat.Replace(@"DialogResult.Ignore", "5");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.Cancel", "2");
        codeToTreat = codeToTreat.Replace(@"DialogResult.Cancel", "2");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.Yes", "6");
        codeToTreat = codeToTreat.Replace(@"DialogResult.Yes", "6");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.TryAgain", "10");
        codeToTreat = codeToTreat.Replace(@"DialogResult.TryAgain", "10");
        codeToTreat = codeToTreat.Replace(@"System.Windows.Forms.DialogResult.Continue", "11");
        codeToTreat = codeToTreat.Replace(@"DialogResult.Continue", "11");
        return codeToTreat;
    }
}
