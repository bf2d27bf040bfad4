/*
 * Normalizes script lines and checks tag assignments in a unit's script for type mismatches,
 * collecting warnings in _unitWarnings. ValidateLineExpr finds the first assignment to a tag and
 * passes its right side to ValidateRightSide. ValidateRightSide checks string and char literals,
 * declared variables, numeric constants and tag references in turn, and returns the first mismatch
 * message. GetValidTypes and GetInvalidPrimitives derive the allowed tag classes and the rejected
 * primitive names from the target tag's class. IsVariableInvalid scans the whole _code text for
 * declarations of the variables found on that right side.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using ConfigSuite.Internationalization;

using Kernel.Tag;

using Kernel.Helpers;

namespace Kernel.Logic
{
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        protected string ParseInvalidsCharacter(string line)
        {
            // Delegates to the shared helper and passes this unit's FunctionName along with the
            // line.
            return ParserHelper.ParseInvalidsCharacter(FunctionName, line);
        }

        protected string ParsePHIFunctionLibraryLine(string line)
        {
            bool finished = false;
            int checkLenght = 0;

            // Each pass handles one "PHI…" occurrence. checkLenght moves to that call's "(", so
            // the next IndexOf starts past it and the loop always advances.
            while (!finished)
            {
                int nextPHIIndex = line.ToUpper().IndexOf("PHI", checkLenght);
                if (nextPHIIndex < 0)
                {
                    finished = true;
                    continue;
                }

                int dotIndex = line.IndexOf(".", nextPHIIndex);
                if (dotIndex < 0)
                {
                    finished = true;
                    continue;
                }

                // Rewrites each library key found in the line to its dictionary spelling. The
                // ContainsKey lookup below is case-sensitive, so "phimath" must first become
                // "PHIMath". Replace changes every occurrence of the first spelling found.
                foreach (var keys in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                {
                    if (line.ToUpper().Contains(keys.ToUpper()))
                    {
                        int startPos = line.ToUpper().IndexOf(keys.ToUpper());
                        string keyToVerify = line.Substring(startPos, keys.Length);
                        line = line.Replace(keyToVerify, keys);
                    }
                }

                int newIndex = line.IndexOf("(", dotIndex);
                if (newIndex < 0)
                {
                    finished = true;
                    continue;
                }

                // subLine is the text from "PHI" to the dot, and readFunctionName is the text
                // between the dot and "(". For "x = PHIMath.sqrt(2);" they are "PHIMath" and
                // "sqrt".
                string subLine = line.Substring(nextPHIIndex, dotIndex - nextPHIIndex);
                string readFunctionName = line.Substring(dotIndex + 1, newIndex - dotIndex - 1);
                string writeFunctionName = "";
                checkLenght = newIndex;

                if (PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.ContainsKey(subLine))
                {
                    // Function names are compared ignoring case. With a listed "Sqrt", the line
                    // becomes "x = PHIMath.Sqrt(2);". Replace rewrites every occurrence of
                    // readFunctionName in the line.
                    foreach (var key in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary[subLine])
                    {
                        if (key.ToUpper() == readFunctionName.ToUpper())
                        {
                            writeFunctionName = key;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(writeFunctionName))
                {
                    line = line.Replace(readFunctionName, writeFunctionName);
                }
            }

            return line;
        }

        #region Validator Methods

        protected void ValidateLineExpr(ITagItem tagItem, string expr, int line)
        {
            string tagFull;
            ExpressionWarning warning;

            // Escapes the brackets in TagFull so an indexed tag name such as "A[1]" is matched
            // literally in the pattern below.
            tagFull = tagItem.TagFull.Replace("[", "\\[");
            tagFull = tagFull.Replace("]", "\\]");

            warning = new ExpressionWarning();
            // Stores the passed line value plus one.
            warning.Line = line + 1;

            // When the tag itself has no properties, the first item along its Member chain that
            // has them stands in for it. String tags are never checked.
            if (tagItem.Prop == null)
                tagItem = GetTagProperties(tagItem);

            if (tagItem == null || tagItem.Prop.Type == EnumTagType.String)
                return;

            // Matches the tag, optional spaces, an optional + or -, then "=" and text up to ";" or
            // ")". This handles "=", "+=" and "-=" assignments.
            Regex expLeft = new Regex(string.Format("{0}\\s*[+-]?=([^;|\\)|==]+)[;|\\)]", tagFull));

            List<Type> validTypes = GetValidTypes(tagItem);
            string invalidPrimitives = GetInvalidPrimitives(tagItem);

            // Match returns only the first assignment in expr, so later assignments to the same
            // tag on this line are not validated.
            if (expLeft.IsMatch(expr))
            {
                Match matchLeft;
                Match matchRight;

                matchLeft = expLeft.Match(expr);
                matchRight = RegularExpressions.CompleteRightSideSintax.Match(matchLeft.Value);
                warning.Message = ValidateRightSide(matchRight.Value, matchLeft.Value, invalidPrimitives, validTypes, tagItem);

                // A warning is recorded only when ValidateRightSide returns a non-empty message.
                if (!string.IsNullOrEmpty(warning.Message))
                {
                    _unitWarnings.Add(warning);
                }
            }
        }

        private string ValidateRightSide(string fullExpr, string wholeMatch, string invalidPrimitives, List<Type> validTypes, ITagItem tagItem)
        {
            var expr = fullExpr;
            if (expr != null)
            {
                // Strips a leading "=" and a trailing ";" so the checks below see only the
                // assigned value.
                if (expr.StartsWith("="))
                {
                    expr = expr.Substring(1);
                }
                if (expr.EndsWith(";"))
                {
                    expr = expr.Substring(0, expr.Length - 1);
                }
            }

            // Removes method-call text first, so literals and names inside call arguments do not
            // count as the assigned value.
            if ((RegularExpressions.MethodSintax.IsMatch(expr)))
            {
                expr = RegularExpressions.MethodSintax.Replace(expr, "");
            }

            bool isString = RegularExpressions.IsStringSintax.IsMatch(expr);
            bool isChar = RegularExpressions.CharConstantSintax.IsMatch(expr);

            if (isString)
            {
                // For a numeric tag, "string" is in the list, so any string literal yields a
                // warning.
                if (invalidPrimitives.Contains("string"))
                {
                    return string.Format(StringTable.Script_AssociatingStringType, tagItem.Prop.Type, wholeMatch);
                }
                else
                {
                    // A Boolean tag accepts a string only if it matches BooleanStringSintax. Once
                    // such a string is accepted, numeric primitives are also rejected for the rest
                    // of this expression.
                    if ((tagItem.Prop.Type == EnumTagType.Boolean) && (!RegularExpressions.BooleanStringSintax.IsMatch(expr)))
                    {
                        return string.Format(StringTable.Script_AssociatingIncorrectStringToBool, wholeMatch);
                    }
                    else if (tagItem.Prop.Type == EnumTagType.Boolean)
                    {
                        invalidPrimitives = invalidPrimitives + "|short|int|float|double|long|ushort|uint|udouble|ulong";
                    }

                    // Literals are removed after their check so their contents cannot match the
                    // variable, numeric or tag patterns below.
                    expr = RegularExpressions.IsStringSintax.Replace(expr, "");
                }
            }

            if (isChar)
            {
                if (invalidPrimitives.Contains("char"))
                {
                    return string.Format(StringTable.Script_AssociatingCharType, tagItem.Prop.Type, wholeMatch);
                }

                expr = RegularExpressions.CharConstantSintax.Replace(expr, "");
            }

            if (RegularExpressions.VariableSintax.IsMatch(expr))
            {
                // The first variable whose declared type is in the invalid list ends validation
                // with its type in the message.
                foreach (Match matchExpr in RegularExpressions.VariableSintax.Matches(expr))
                {
                    string exprType;

                    if (IsVariableInvalid(invalidPrimitives, RegularExpressions.VariableNameSintax.Match(matchExpr.Value).Value, out exprType))
                    {
                        return string.Format(StringTable.Script_AssociatingDifferentTypes, exprType, tagItem.Prop.Type, wholeMatch);
                    }
                }
            }

            // Contains is a substring test. Numeric constants are rejected only when the list
            // includes "int", as the DateTime list does.
            if (invalidPrimitives.Contains("int") && RegularExpressions.NumericConstantSintax.IsMatch(expr))
            {
                return string.Format(StringTable.Script_AssociatingNumericType, tagItem.Prop.Type, wholeMatch);
            }

            // Tag references are checked last, so an earlier literal or variable mismatch takes
            // precedence.
            if (RegularExpressions.ScriptTagSintax.IsMatch(expr))
            {
                return ValidateTagComponent(expr, wholeMatch, validTypes, tagItem);
            }

            return "";
        }

        private string ValidateTagComponent(string strTag, string wholeMatch, List<Type> validTypes, ITagItem tagItem)
        {
            string message = "";
            // Only the first tag the enumerator yields is checked. An invalid parse leaves the
            // message empty.
            TagEnumerator tagScriptEnumerator = new TagEnumerator(strTag, null);

            if (tagScriptEnumerator.MoveNext())
            {
                ITagItem _localTag = tagScriptEnumerator.Current;

                if (_localTag.IsValid)
                {
                    if (_localTag.Prop == null)
                        _localTag = GetTagProperties(_localTag);

                    if (_localTag != null && !IsTagValid(_localTag, validTypes))
                        message = string.Format(StringTable.Script_AssociatingDifferentTypes, _localTag.Prop.Type, tagItem.Prop.Type, wholeMatch);
                }
            }

            // The enumerator is disposed on every path, whether or not a tag was found.
            tagScriptEnumerator.Dispose();

            return message;
        }

        protected bool IsVariableInvalid(string type, string name, out string variableType)
        {
            bool hasError = false;

            // type is a pipe-separated list such as "string|char|DateTime|byte", so it works
            // directly as a regex alternation.
            Regex typeMatch = new Regex(string.Format("({0})", type));
            // The name must follow whitespace or a comma. This matches it as a declared name in a
            // list such as "int a, b;".
            Regex nameMatch = new Regex(string.Format("[\\s,]+{0}[\\s,=;]?", name));
            Regex varAssignMatch = new Regex(string.Format("({0})[^;]+;", type));
            variableType = "";

            if (varAssignMatch.IsMatch(_code))
            {
                // Scans every "type … ;" declaration in the whole _code, not just the current
                // line. RightSideSintax removes part of each match before the name test.
                foreach (Match matchLine in varAssignMatch.Matches(this._code))
                {
                    string rightVarMatchs = RegularExpressions.RightSideSintax.Replace(matchLine.Value, "");

                    // hasError takes the value of each declaration examined. The loop stops at the
                    // first declaration that names the variable and yields a type, and that type
                    // is returned in variableType.
                    hasError = nameMatch.IsMatch(rightVarMatchs);

                    if (hasError)
                    {
                        Match varType = typeMatch.Match(rightVarMatchs);

                        if (varType != null && !string.IsNullOrEmpty(varType.Value))
                        {
                            variableType = varType.Value;
                            break;
                        }
                    }
                }
            }

            return hasError;
        }

        protected bool IsTagValid(ITagItem tagItem, List<Type> validTypes)
        {
            // Compares the exact runtime class of the source tag, so a subclass of an allowed
            // class does not pass.
            return validTypes.Contains(tagItem.Prop.Tag.GetType());
        }

        protected List<Type> GetValidTypes(ITagItem tagItem)
        {
            List<Type> validTypes = new List<Type>();

            // A tag that is not numeric, Boolean or DateTime gets an empty list, so every tag
            // assigned to it fails IsTagValid.
            if (tagItem.Prop.Tag is ITagNumeric)
            {
                validTypes.Add(typeof(TagFloat));
                validTypes.Add(typeof(TagFloat));
                validTypes.Add(typeof(TagInteger));
            }
            else if (tagItem.Prop.Tag is TagBool)
            {
                validTypes.Add(typeof(TagFloat));
                validTypes.Add(typeof(TagFloat));
                validTypes.Add(typeof(TagInteger));
                validTypes.Add(typeof(TagTypes.TagString));
            }
            else if (tagItem.Prop.Tag is TagDateTime)
            {
                validTypes.Add(typeof(TagDateTime));
                validTypes.Add(typeof(TagTypes.TagString));
            }

            return validTypes;
        }
        protected string GetInvalidPrimitives(ITagItem tagItem)
        {
            // Returns names separated by "|". ValidateRightSide tests them with Contains, and
            // IsVariableInvalid uses them as a regex alternation. Other tag classes get "", so
            // nothing is rejected by name.
            string invalidPrimitives = "";
            if (tagItem.Prop.Tag is ITagNumeric)
            {
                invalidPrimitives = "string|char|DateTime|byte";
            }
            else if (tagItem.Prop.Tag is TagBool)
            {
                invalidPrimitives = "DateTime|char|byte";
            }
            else if (tagItem.Prop.Tag is TagDateTime)
            {
                invalidPrimitives = "short|int|float|double|long|ushort|uint|udouble|ulong|bool|char|byte";
            }

            return invalidPrimitives;
        }

        private ITagItem GetTagProperties(ITagItem tagItem)
        {
            // Walks the Member chain until an item has Prop. The result is null when the chain
            // ends without one.
            while (tagItem != null)
            {
                if (tagItem.Prop != null)
                {
                    return tagItem;
                }

                tagItem = tagItem.Member;
            }

            return tagItem;
        }

        #endregion
    }
}
