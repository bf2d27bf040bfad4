/*
 * Builds the C# source of a logic function for one item of a parent object. SetParams makes sure
 * "val" (ref object) and "index" (int) are among the parameters before the base class handles
 * them. GetFunctionFromCode turns user code into function text. It can insert
 * UpdateRegisteredEvents and UpdateRegisteredScreenTags calls at the lines recorded in
 * m_dLinesToUpdateEvents, and it wraps the code in FunctionPrototype when the code lacks it. The
 * same call stores the signature that FunctionSignature returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;


namespace Kernel.Logic
{
    /// <summary>
    /// Item logic unit that is serialized under the contract name and namespace given here.
    /// </summary>
    [DataContract(Name = "GLogicalUnitItem", Namespace = "Kernel.Logic")]
    public class GLogicalUnitItem : GLogicalUnit
    {
        #region [.private field's.]

        /// <summary>
        /// Empty until GetFunctionFromCode runs; it is refreshed on every build.
        /// </summary>
        private string m_sFunctionSignature;
        private bool m_bDisposed;

        #endregion
        
        #region [.ctor().]
        public GLogicalUnitItem(string parentObjectName)
            : base(parentObjectName)
        {
            m_sFunctionSignature = "";
        }

        public GLogicalUnitItem(string parentObjectName, string parameters)
            : base(parentObjectName, parameters, true)
        {
            m_sFunctionSignature = "";
        }
        #endregion

        /// <summary>
        /// Inserts "val" at position 0 and "index" at position 1 when they are missing. Parameters
        /// that already exist keep their position, but their types are forced to "ref object" and
        /// "int". Names and types stay aligned by index.
        /// </summary>
        public override void SetParams()
        {
            if (m_lParametersNames == null)
            {
                m_lParametersNames = new List<string>();
            }

            if (m_lParametersTypes == null)
            {
                m_lParametersTypes = new List<string>();
            }

            if (!m_lParametersNames.Contains("val"))
            {
                m_lParametersNames.Insert(0, "val");
                m_lParametersTypes.Insert(0, "ref object");
            }
            m_lParametersTypes[m_lParametersNames.IndexOf("val")] = "ref object";

            if (!m_lParametersNames.Contains("index"))
            {
                m_lParametersNames.Insert(1, "index");
                m_lParametersTypes.Insert(1, "int");
            }
            m_lParametersTypes[m_lParametersNames.IndexOf("index")] = "int";

            base.SetParams();
        }

        protected override string GetFunctionFromCode(string code, bool addUpdateCode = false)
        {
            // Lines are split on '\n' and trailing '\r' is removed, so CRLF and LF input give the
            // same lines.
            List<string> fc = code.Split('\n').ToList();

            for (int i = 0; i < fc.Count; ++i)
            {
                fc[i] = fc[i].Replace("\r", "");
            }

            if (addUpdateCode)
            {
                string[] ur    = new string[m_lParametersNames.Count];
                int      count = 0;

                // Each entry maps a code line to a flag and the parameters changed there; count
                // holds how many lines are already inserted, which shifts later positions.
                foreach (KeyValuePair<int, KeyValuePair<bool, List<string>>> lValue in m_dLinesToUpdateEvents)
                {
                    bool useRef = true;

                    foreach (string curParameter in lValue.Value.Value)
                    {
                        ur[m_lParametersNames.IndexOf(curParameter)] = curParameter;
                        // An update placed before a listed parameter's own line is skipped.
                        if (lValue.Key < m_lParametersLines[m_lParametersNames.IndexOf(curParameter)])
                        {
                            useRef = false;
                        }
                    }

                    if (lValue.Value.Value.Count < m_lParametersNames.Count)
                    {
                        foreach (string curParameter in m_lParametersNames.Except(lValue.Value.Value))
                        {
                            // Unlisted parameters are passed by name only when their recorded line
                            // is 0; otherwise the literal 0 is passed.
                            if (m_lParametersLines[m_lParametersNames.IndexOf(curParameter)] == 0)
                            {
                                ur[m_lParametersNames.IndexOf(curParameter)] = curParameter;
                            }
                            else
                            {
                                ur[m_lParametersNames.IndexOf(curParameter)] = "0";
                            }
                        }
                    }

                    if (!useRef)
                    {
                        continue;
                    }

                    // Braces are omitted when the entry flag is true or "index" is the only
                    // argument.
                    bool onlyIndex = (ur.Length == 1) && (ur[0] == "index");

                    if ((!lValue.Value.Key) && (!onlyIndex))
                    {
                        fc.Insert((lValue.Key + count++), "{");
                    }

                    fc.Insert((Math.Max(m_lParametersLines.Min(), lValue.Key) + (++count)), "sender.UpdateRegisteredEvents(new object[] { val, " + String.Join(", ", ur) + " }, true); sender.UpdateRegisteredScreenTags(new object[] { val, " + String.Join(", ", ur) + " }, true);");

                    if ((!lValue.Value.Key) && (!onlyIndex))
                    {
                        fc.Insert((lValue.Key + (++count)), "}");
                    }
                }
            }

            StringBuilder ret = new StringBuilder();

            // Code without the prototype is treated as a body and wrapped; code with the prototype
            // is emitted as is.
            if (!code.Contains(FunctionPrototype))//автогенерация
            {
                ret.Append(FunctionPrototype);
                ret.Append("\n{\n");
            }
            
            for (int i = 0; i < fc.Count; ++i)
            {
                ret.AppendLine(fc[i]);//code
            }

            if (!code.Contains(FunctionPrototype))
            {
                ret.Append("}\n");
            }

            m_sFunctionSignature = string.Format("{0} {1}{2}", _retType, _functionName, _funcParams);

            return ret.ToString();
        }

        public string FunctionSignature
        {
            get { return m_sFunctionSignature; }
        }

        /// <summary>
        /// Releases the signature on explicit disposal, then defers to the base class; nothing
        /// happens once m_bDisposed is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_bDisposed)
            {
                if (disposing)
                {
                    // выщвобождает управляемые ресурсы
                    m_sFunctionSignature = null;
                }

                base.Dispose(disposing);
            }
        }
    }
}
