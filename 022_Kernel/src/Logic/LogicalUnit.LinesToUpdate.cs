using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kernel.Logic
{
    /// <summary>
    /// Krajnja logicka jedinica, bilo da se radi o logickom elementu ili kombinaciji logickih elemenata
    /// </summary>
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        protected void UpdateLinesToUpdateEvents(string[] lines)
        {
            if (m_dLinesToUpdateEvents == null)
                return;

            bool hasExceptions;
            var j = 0;

            while (j < m_dLinesToUpdateEvents.Count)
            {
                hasExceptions = true;
                var key = m_dLinesToUpdateEvents.ElementAt(j);

                //trazim poslednju liniju od te za koju moze da se desi dohvatanje vrednosti
                var lineNum = GetLastPossibleLine(lines, key.Key, ref hasExceptions);

                // Already on its latest possible line with the same exception flag, so the entry
                // is kept as it is and the scan moves on; any other entry is removed and re-added
                // under a new key, so j is not advanced there.
                if (lineNum == key.Key && key.Value.Key == hasExceptions)
                {
                    j++;
                    continue;
                }

                var keyVal = key.Value;
                var params_ = keyVal.Value.ToList();

                // The event cannot move above the line where any of its parameters is set, so the
                // target is raised to the highest parameter line. Example: target 5 with
                // parameters on lines 3 and 8 gives 8.
                foreach (var param in params_)
                {
                    //uzmemo u kojoj je liniji param
                    var min = m_lParametersLines[m_lParametersNames.IndexOf(param)];

                    if (min > lineNum)
                        lineNum = min;
                }

                // The old key is removed before the new one is added. An entry re-added at a later
                // key is visited again and stays only once its line and flag stop changing.
                m_dLinesToUpdateEvents.Remove(key.Key);

                // Events landing on the same line are merged: the parameter lists are joined
                // without duplicates and the flag from this event replaces the stored one.
                if (!m_dLinesToUpdateEvents.ContainsKey(lineNum))
                    m_dLinesToUpdateEvents.Add(lineNum, new KeyValuePair<bool, List<string>>(hasExceptions, params_));
                else
                {
                    foreach (var param in params_)
                    {
                        var vals = m_dLinesToUpdateEvents[lineNum];

                        var listPar = vals.Value.ToList().Union(params_).ToList();

                        m_dLinesToUpdateEvents[lineNum] = new KeyValuePair<bool, List<string>>(hasExceptions, listPar);
                    }
                }
            }

            // Second pass: drops an entry equal to the first one in line, flag and parameter
            // order. After a removal j stays put, because the next entry shifts into its place.
            if(m_dLinesToUpdateEvents.Count > 1)
            {
                var curr = m_dLinesToUpdateEvents.ElementAt(0);
                j = 1;

                while(j < m_dLinesToUpdateEvents.Count)
                {
                    var val = m_dLinesToUpdateEvents.ElementAt(j);

                    if (curr.Key == val.Key && curr.Value.Key == val.Value.Key && curr.Value.Value.SequenceEqual(val.Value.Value))
                    {
                        m_dLinesToUpdateEvents.Remove(val.Key);
                        continue;
                    }

                    j++;
                }
            }
        }

        public string RetType { get { return this._retType; } }

        /// <summary>
        /// Walks upward from the line above current (1-based) looking for the nearest enclosing
        /// line that ends in an opening brace. p_hasExceptions tells whether that block opens with
        /// a recognised keyword. The walk never goes below line 3.
        /// </summary>
        private int GetLastPossibleLine(string[] code, int current, ref bool p_hasExceptions)
        {
            p_hasExceptions = false;
            current = current - 1;

            while (current > 2)
            {

                // current is 1-based, so the line text is at current - 1 in the array.
                var line = code[current - 1];
                //Dohvatam poslednji okvir
                if (String.IsNullOrEmpty(line))
                {
                    current = current - 1;
                    continue;
                }
                // Any line not ending in a brace clears the flag, so only the nearest block header
                // decides it.
                if (line.TrimEnd().EndsWith('{'))
                {

                    var split = line.Split(Constants.OperatorsWithoutOpenCloseBrace, StringSplitOptions.RemoveEmptyEntries);
                    var hasSpace = false;
                    for (var i = 0; i < split.Length; i++)
                    {
                        string word = split[i];
                        // A lone brace token recurses from the line above and takes that
                        // result as the new position.
                        if (word.Trim() == '{'.ToString())
                        {
                            current = GetLastPossibleLine(code, current, ref p_hasExceptions);
                            hasSpace = false;
                            continue;
                        }

                        // A control-flow keyword such as if, for or try marks the block, and the
                        // scan carries on upward past it.
                        if (IsException(word))
                        {
                            p_hasExceptions = true;
                            hasSpace = false;
                            break;
                        }
                        hasSpace = true;
                    }

                    // A brace line that holds other words and no keyword is taken as the boundary,
                    // so the line right after it is returned.
                    if (hasSpace)
                        return current + 1;
                }
                else
                    p_hasExceptions = false;

                current--;
            }

            return current;
        }

        /// <summary>
        /// Case-insensitive check for control-flow keywords. Words are grouped by length and then
        /// by one letter only to avoid needless string comparisons; null gives false.
        /// </summary>
        private bool IsException(string word)
        {
            if (word == null)
                return false;

            var upperWord = word.ToUpper();
            char first;
            switch (upperWord.Length)
            {
                case 2:
                    first = upperWord[0];
                    switch (first)
                    {
                        case 'D':
                            if (upperWord == "DO")
                                return true;
                            break;
                        case 'I':
                            if(upperWord == "IF")
                                return true;
                            break;
                        default:
                            break;
                    }
                    break;
                case 3:
                    first = upperWord[0];
                    switch (first)
                    {
                        case 'F':
                            if (upperWord == "FOR")
                                return true;
                            break;
                        case 'T':
                            if (upperWord == "TRY")
                                return true;
                            break;
                        default:
                            break;
                    }
                    break;
                case 4:
                    first = upperWord[0];
                    switch (first)
                    {
                        case 'L':
                            if (upperWord == "LOCK")
                                return true;
                            break;
                        case 'E':
                            if (upperWord == "ELSE")
                                return true;
                            break;
                        case 'C':
                            if (upperWord == "CASE")
                                return true;
                            break;
                    }
                    break;
                case 5:
                    first = upperWord[0];
                    switch (first)
                    {
                        case 'C':
                            if(upperWord == "CATCH")
                                return true;
                            break;
                        case 'U':
                            if (upperWord == "USING")
                                return true;
                            break;
                        case 'W':
                            if (upperWord == "WHILE")
                                return true;
                            break;
                        default:
                            break;
                    }
                    break;
                case 6:
                    if (upperWord == "SWITCH")
                        return true;
                    break;
                case 7:
                    // For the seven-letter words the second letter is used, because FOREACH and
                    // FINALLY share their first letter.
                    first = upperWord[1];
                    switch (first)
                    {
                        case 'O':
                            if (upperWord == "FOREACH")
                                return true;
                            break;
                        case 'I':
                            if (upperWord == "FINALLY")
                                return true;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            return false;
        }
    }
}
