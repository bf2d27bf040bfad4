/*
 * Builds the parenthesised parameter list text in _funcParams from the parallel name and type
 * lists, e.g. names a and b with types int and bool give "(int a, bool b)", and an empty list
 * gives "()". Names shaped like object.member are not written into the list; they are only checked
 * against the known unit objects and their member names, and a warning is logged when no match is
 * found. Other members keep the return type and derive per-unit helper names from Id.
 */
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using ConfigSuite.ProjectSettings;
using System.Text.RegularExpressions;

namespace Kernel.Logic
{
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        /// <summary>
        /// Expects m_lParametersTypes to hold at least as many entries as m_lParametersNames, since
        /// both are read at the same index.
        /// </summary>
        public virtual void SetParams()
        {
            // Tracks whether the next written parameter needs a leading comma; it stays false
            // while only object.member names have been seen.
            bool bNeedComma = true;
            _funcParams = "(";

            if (m_lParametersNames.Count > 0)
            {
                // The pattern is not anchored, so any name containing non-space text on both sides
                // of a dot, optionally followed by a bracketed part, counts as a member reference.
                Regex r = new Regex(@"\S+[.]\S+(\(\S*\))?");

                if (r.Matches(m_lParametersNames[0]).Count != 0)
                {
                    // A skipped first name means the next written parameter must not start with a
                    // comma.
                    bNeedComma = false;
                    bool bEqualMethod = false;

                    foreach (KeyValuePair<string, Type> kvp in UnitObjects)
                    {
                        // The regex match guarantees a dot, so dotIndex is never -1 and the
                        // Substring calls below stay in range.
                        int dotIndex = m_lParametersNames[0].IndexOf(".");

                        if (m_lParametersNames[0].Substring(0, dotIndex) == kvp.Key)
                        { //It has a dot and KVP.key is an object and the next part (from dot till end) is a method or property of object kvp
                            foreach (KeyValuePair<Type, List<string>> kvp2 in uPropAndMethods)
                            {
                                foreach (string method in kvp2.Value)
                                {
                                    // A prefix test: a listed member name counts as a match if it
                                    // begins with the text after the dot, and the lists of every
                                    // type in uPropAndMethods are searched.
                                    if (method.StartsWith(m_lParametersNames[0].Substring(dotIndex + 1)))
                                    {
                                        //We found that our parameter is either a method or a property
                                        bEqualMethod = true;
                                        break;
                                    }
                                }
                                if (bEqualMethod)
                                {
                                    break;
                                }
                            }
                        }

                        if (bEqualMethod)
                        {
                            break;
                        }
                    }

                    // Unmatched member references are only logged; they still add nothing to the
                    // parameter text.
                    if (!bEqualMethod)
                    {
                        Logger.Log(LogLevel.MessageSeverity.warn, string.Format(StringTable.InvalidParameter_ObjectOrProperty, m_lParametersNames[0]));
                    }
                }
                else
                {
                    // The first plain parameter is written without a comma right after "(".
                    _funcParams += string.Format("{0} {1}", m_lParametersTypes[0], m_lParametersNames[0]);
                    bNeedComma = true;
                }

                // Later names follow the same check as the first, but a written parameter's
                // separator depends on bNeedComma.
                for (int y = 1; y < m_lParametersNames.Count; y++)
                {
                    if (r.Matches(m_lParametersNames[y]).Count != 0)
                    {
                        bool bEqualMethod = false;

                        foreach (KeyValuePair<string, Type> kvp in UnitObjects)
                        {
                            int dotIndex = m_lParametersNames[y].IndexOf(".");

                            if (m_lParametersNames[y].Substring(0, dotIndex) == kvp.Key)
                            {
                                foreach (KeyValuePair<Type, List<string>> kvp2 in uPropAndMethods)
                                {
                                    foreach (string method in kvp2.Value)
                                    {
                                        if (method.StartsWith(m_lParametersNames[y].Substring(dotIndex + 1)))
                                        {
                                            bEqualMethod = true;
                                            break;
                                        }
                                    }
                                    if (bEqualMethod)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (bEqualMethod)
                            {
                                break;
                            }
                        }

                        if (!bEqualMethod)
                        {
                            Logger.Log(LogLevel.MessageSeverity.warn, string.Format(StringTable.InvalidParameter_ObjectOrProperty, m_lParametersNames[y]));
                        }
                    }
                    else if (bNeedComma)
                    {
                        _funcParams += string.Format(", {0} {1}", m_lParametersTypes[y], m_lParametersNames[y]);
                    }
                    else
                    {
                        // Reached when every earlier name was a member reference, e.g. names o.P
                        // and x with x typed int give "( int x)", with a space and no comma.
                        _funcParams += string.Format(" {0} {1}", m_lParametersTypes[y], m_lParametersNames[y]);
                        bNeedComma = true;
                    }
                }
            }

            // The closing bracket is added even when no parameter was written.
            _funcParams += ")";
        }

        /// <summary>
        /// Stores the given text unchanged as the return type.
        /// </summary>
        public void SetReturnType(string myreturn)
        {
            _retType = myreturn;
        }

        /// <summary>
        /// Subclasses can override this to build expression parameters differently; by default it
        /// gives the same list as SetParams.
        /// </summary>
        protected virtual void SetExprParams()
        {
            SetParams();
        }

        /// <summary>
        /// Helper names are unique per unit because the unit's Id is appended, e.g. an Id of 7
        /// gives "GetTags7".
        /// </summary>
        protected string RetrieveTagsName => "GetTags" + Id;

        protected string RetrieveScreenTagsName => "GetScreenTags" + Id;
    }
}
