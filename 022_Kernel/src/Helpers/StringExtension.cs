/*
 * Splits comma or separator lists and finds matching closing brackets while skipping nested pairs.
 * Each method tracks nesting with one counter: it rises on an opening character and falls on a
 * closing one. A separator or closing character counts only at depth zero. Results are raw
 * substrings of the input and are not trimmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kernel.Helpers
{
    public static class StringExtension
    {
        /// <summary>
        /// Scanning starts one character after indexOpenChar; the character at that index is not
        /// checked. For "(a(b)c)" with index 0, the inner '(' raises the depth, its ')' lowers it
        /// back to zero, and the result is 6. If the text ends before a match, the result is -1.
        /// </summary>
        public static int GetClosingCharIndex(this string code, int indexOpenChar, char openingChar, char closingChar)
        {
            if (indexOpenChar < 0)
                return -1;

            int indexCloseChar = indexOpenChar + 1;
            int valCloseBracket = 0;
            var isNested = false;

            while (true)
            {
                if (indexCloseChar >= code.Length)
                    return -1;

                // When openingChar equals closingChar, this test returns first, so no nesting is
                // ever seen.
                if (!isNested && code.ElementAt(indexCloseChar) == closingChar)
                    return indexCloseChar;

                if (code.ElementAt(indexCloseChar) == openingChar)
                {
                    valCloseBracket++;
                    isNested = true;
                }

                if (code.ElementAt(indexCloseChar) == closingChar)
                {
                    valCloseBracket--;

                    if (valCloseBracket == 0)
                        isNested = false;
                }

                indexCloseChar++;
            }
        }

        /// <summary>
        /// When '[' is absent or first appears at position 0, all spaces are removed and the text
        /// is split on every comma. Otherwise spaces are kept and only commas outside brackets
        /// split, so "a[1,2],b" gives "a[1,2]" and "b".
        /// </summary>
        public static string[] SplitIndexes(this string value)
        {
            string[] resultArray = null;

            if (value.IndexOf('[') <= 0)
            {
                resultArray = value.Replace(" ", "").Split(',');
                return resultArray;
            }

            var list = new List<string>();
            var textItem = "";
            var indexStart = 0;
            bool isInBrackets = false;
            int valCloseBracket = 0;

            for (int i = 0; i < value.Length; i++)
            {
                if (value.ElementAt(i) == '[')
                {
                    valCloseBracket++;
                    isInBrackets = true;
                }

                if (value.ElementAt(i) == ']')
                {
                    valCloseBracket--;
                    if (valCloseBracket == 0)
                        isInBrackets = false;
                }

                if (!isInBrackets)
                {
                    if (value.ElementAt(i) == ',')
                    {
                        textItem = value.Substring(indexStart, i - indexStart);
                        list.Add(textItem);
                        indexStart = i + 1;
                    }
                }
            }

            // The part after the last top-level comma is always added, even when it is empty.
            textItem = value.Substring(indexStart, value.Length - indexStart);
            list.Add(textItem);

            resultArray = list.ToArray();

            return resultArray;
        }
        /// <summary>
        /// Empty or whitespace-only input gives an empty array. When no opening character appears
        /// after position 0, the text is split on commas and spaces are kept.
        /// </summary>
        public static string[] SplitParameters(this string value, char[] openingChars, char[] closingChars, char separator)
        {
            string[] resultArray = null;

            if (value.Trim().Length < 1)
                return new string[0];

            if (value.IndexOfAny(openingChars) <= 0)
            {
                resultArray = value.Split(',');
                return resultArray;
            }

            var list = new List<string>();
            var textItem = "";
            var indexStart = 0;
            bool isInBrackets = false;
            var bracketCounter = 0;

            for (int i = 0; i < value.Length; i++)
            {
                // Every opening and closing character shares one depth counter, so different
                // bracket kinds are not matched against each other.
                if (openingChars.Contains(value.ElementAt(i)))
                {
                    bracketCounter++;
                    isInBrackets = true;
                }

                if (closingChars.Contains(value.ElementAt(i)))
                {
                    bracketCounter--;
                    if (bracketCounter == 0)
                        isInBrackets = false;
                }

                if (!isInBrackets)
                {
                    if (value.ElementAt(i) == separator)
                    {
                        textItem = value.Substring(indexStart, i - indexStart);
                        list.Add(textItem);
                        indexStart = i + 1;
                    }
                }
            }

            textItem = value.Substring(indexStart, value.Length - indexStart);
            // A trailing part is dropped only if it is whitespace; empty parts between separators
            // are kept.
            if (!string.IsNullOrEmpty(textItem.Trim()))
                list.Add(textItem);

            resultArray = list.ToArray();

            return resultArray;
        }
    }
}
