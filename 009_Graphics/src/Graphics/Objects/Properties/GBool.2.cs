/*
 * Wraps an expression that is either the literal TRUE or FALSE, matched without regard to case, or
 * any other script text. IndexComboBox maps the current Expression to 0 (TRUE), 1 (FALSE) or 2
 * (anything else). Text keeps the last typed text and validates it. Validate compiles non-literal
 * text with the logic compiler and gathers messages in m_iErrors, which the IDataErrorInfo members
 * expose per property together with the error flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Kernel.Messages;

using Kernel.Helpers;
using ConfigSuite.Internationalization;

using System.Runtime.Serialization;
using DynamicDataDisplay.Common;
using Kernel.Math.Functions.Interfaces;
using Kernel.MemoryManager;
using Kernel;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using Kernel.Math.Functions;

using System.Runtime.CompilerServices;
using Kernel.Interop;

namespace Graphics.Objects.Properties
{
    [System.Runtime.Serialization.DataContract(Name = "GBool",Namespace = "Graphics.Objects.Properties")]
    public class GBool : GExpr, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Last value assigned through Text; the Text getter returns it only while Expression is a
        /// TRUE/FALSE literal.
        /// </summary>
        string m_text;
        /// <summary>
        /// Set when the text given to Text fails validation. Cleared by choosing index 0 or 1, or
        /// by assigning text that passes and differs from Expression.
        /// </summary>
        bool m_bInvalidText;
        bool m_bDisposed;

        public string this[string columnName]
        {
            get 
            {
                // Null means no error for that property. The ?. guards against m_iErrors having
                // been cleared by Dispose.
                switch (columnName)
                {
                    case "Text":
                        if (m_bHasError || m_bInvalidText)
                            return m_iErrors?.ToString();
                        else
                            return null;

                    // The combo reports an error when the error flag is set, or when the rejected
                    // text still equals the current Expression.
                    case "IndexComboBox":
                        if (m_bHasError)
                            return m_iErrors?.ToString();
                        else if (Expression == m_text && m_bInvalidText)
                            return m_iErrors?.ToString();
                        else
                            return null;

                    default:
                        break;
                }

                return null;
            }
        }

        #region Constructor del objeto

        [System.Runtime.Serialization.OnDeserialized()]
        protected void Deserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Rebuilds m_initialValue from the deserialized expression: "tRuE" gives index 0 and
            // true, "False" gives 1 and false, any other text gives null.
            int iValue = IndexComboBox;
            
            if (iValue == 0)
                m_initialValue = true;
            else if (iValue == 1)
                m_initialValue = false;
            else
                m_initialValue = null;
        }

        public GBool() : base()
        {
            m_text = string.Empty;
            // Starts empty so Error and the indexer return an empty string rather than null before
            // any validation.
            m_iErrors = new StringBuilder();                    
        }

        #endregion

        #region Propiedades

        [Editors.HidePropertyAttribute]
        [System.ComponentModel.Browsable(false)]
        public int IndexComboBox
        {
            get
            {
                // Upper-casing makes the literal match case-insensitive, so "true" and "TRUE" both
                // map to 0.
                string expr = Expression.ToUpper();

                switch(expr)
                {
                    case "TRUE":
                        return 0;

                    case "FALSE":
                        return 1;

                    default:
                        return 2;
                }
            }
            set
            {
                // Assigning the current index does nothing, so no change notifications are raised.
                // A value of -1 is ignored.
                if (IndexComboBox != value)
                {
                    if (value == -1)
                        return;

                    // Picking a literal clears any previous text error and notifies both bound
                    // properties so their error display is refreshed.
                    if (value < 2)
                    {
                        m_bInvalidText = false;

                        if (m_bHasError)
                        {
                            m_bHasError = false;
                            SetChanged("Text");
                            SetChanged("IndexComboBox");
                        }
                    }

                    // A value of 2 or more leaves Expression unchanged and only raises the
                    // IndexComboBox notification.
                    if (value == 0)
                    {
                        Expression = "TRUE";
                    }
                    else if (value == 1)
                    {
                        Expression = "FALSE";
                    }

                    SetChanged("IndexComboBox");
                }
            }
        }

        [Editors.HidePropertyAttribute]
        public string Text
        {
            get
            {
                // For a free expression the text is the expression itself. After a literal is
                // chosen, the last typed text is returned instead.
                if (IndexComboBox == 2)
                    return Expression;
                else
                    return m_text;
            }
            set
            {
                if (m_text != value)
                {
                    m_text = value;
                    m_bHasError = false;

                    List<MessageData> errors = new List<MessageData>();

                    // On failure the text is kept but Expression is not replaced. If Expression
                    // was TRUE, setting index 2 leaves it TRUE, and the error flags make the
                    // indexer report the messages.
                    if (!Validate(value, ref errors, "", "", "", ""))
                    {
                        m_bInvalidText = true;
                        m_bHasError = true;
                        IndexComboBox = 2;
                        SetChanged("Text");
                        SetChanged("IndexComboBox");
                        return;
                    }

                    if (Expression != value)
                    {
                        bool changed = false;
                        m_bInvalidText = false;

                        // Empty text resets a free expression to TRUE through index 0. If a
                        // literal is already set, nothing changes and no notification is sent.
                        if (!string.IsNullOrEmpty(value))
                        {
                            Expression = value;
                            changed = true;
                        }
                        else
                        {
                            if (IndexComboBox == 2)
                            {
                                IndexComboBox = 0;
                                changed = true;
                            }
                        }

                        if (changed)
                        {
                            SetChanged("Text");
                            SetChanged("IndexComboBox");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigned only in Deserialized; stays null for objects built in code.
        /// </summary>
        System.Nullable<bool> m_initialValue;
        [System.ComponentModel.Browsable(false)]
        public System.Nullable<bool> InitialValue
        {
            get
            {
                return m_initialValue;
            }
        }

        /// <summary>
        /// Replaces Expression directly without touching the text or error flags, and notifies only
        /// IndexComboBox.
        /// </summary>
        public void ForceExpression(string expr)
        {
            Expression = expr;
            SetChanged("IndexComboBox");
        }

        #endregion

        /// <summary>
        /// True only for non-empty code that the base check accepts and that is not TRUE or FALSE
        /// in any case. For example, "false" gives false.
        /// </summary>
        public override bool checkParameters(string code)
        {
            if (string.IsNullOrEmpty(code))
                return false;

            if (!base.checkParameters(code))
                return false;

            if (!code.ToUpper().Equals("TRUE"))
                return !code.ToUpper().Equals("FALSE");

            return false;
        }


        public override object Clone()
        {
            // Expression is copied while CanValidate is false, and CanValidate is set back to true
            // afterwards.
            GBool refReturn = base.Clone() as GBool;

            refReturn.CanValidate = false;
            refReturn.Expression = Expression;
            refReturn.CanValidate = true;

            return refReturn;
        }

        /// <summary>
        /// Returns 0 for equal and 1 otherwise, never a negative value, so it serves as an equality
        /// test rather than an ordering.
        /// </summary>
        public override int CompareTo(object obj)
        {
            GBool gBool = obj as GBool;

            if (gBool == null)
            {
                return 1;
            }            

            // Literals with the same index are equal whatever their casing ("true" vs "TRUE" gives
            // 0). Free expressions fall through to an exact string comparison, so "a" vs "A" gives
            // 1.
            if (IndexComboBox == gBool.IndexComboBox)
            {
                if (IndexComboBox != 2)
                    return 0;
            }
            else
                return 1;

            if (Expression == gBool.Expression)
                return 0;

            return 1;
        }

        public override void SetValue(object newValue, string propertyName)
        {
            // Values that are not a GBool are ignored without any notification.
            GBool value = newValue as GBool;

            if(value == null)
                return;

            base.SetValue(value, propertyName);
            SetChanged("Text");
            SetChanged("IndexComboBox");
        }

        [System.ComponentModel.Browsable(false)]
        public override bool IsCommonPropertyEqual
        {
            get
            {
                return base.IsCommonPropertyEqual;
            }
            set
            {
                base.IsCommonPropertyEqual = value;
            }
        }

        /// <summary>
        /// Holds the messages of the last non-literal validation; set to null by Dispose.
        /// </summary>
        StringBuilder m_iErrors;
        
        [Editors.HidePropertyAttribute]
        [System.ComponentModel.Browsable(false)]
        public string Error
        {
            get
            {
                return m_iErrors == null ? string.Empty : m_iErrors.ToString();
            }
        }

        public override bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // Empty text, runtime mode and the two literals all pass without compiling anything.
            if (string.IsNullOrEmpty(text))
                return true;

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return true;

            if (text.ToUpper().CompareTo("FALSE") == 0 || text.ToUpper().CompareTo("TRUE") == 0)
            {
                m_bHasError = false;
                return !m_bHasError;
            }

            // A fresh builder is used, so only this call's messages decide the result.
            m_iErrors = new StringBuilder();
            base.Validate(text, ref errors, "", "", "", "");

            Editors.Controls.Validation.TagsValidationRules tagValidator = new Editors.Controls.Validation.TagsValidationRules();

            // The tag-script check runs first; if it fails, only the tag error is recorded and no
            // compilation happens.
            if (!tagValidator.ValidateScript(text, false, false, true))
            {
                m_iErrors.Append(ConfigSuite.Internationalization.StringTable.ErrorTag);
            }
            else
            {
                Kernel.Logic.LogicalFactory factory = new Kernel.Logic.LogicalFactory();
                Kernel.Logic.ILogicalCompiler compiler = factory.CreateCompilerScript(false);
                Kernel.Logic.ILogicalExpr expression = factory.CreateExpr();

                ((Kernel.Logic.ILogicalUnit)expression).SourceCode = text;
                expression.IsStringConstant = false;

                // Screen-tag syntax needs the container's document unit to compile. Without a
                // container, or inside GViewSelectedItems, the text is accepted as is.
                if (Kernel.Helpers.RegularExpressions.ValidScreenTagSintax.IsMatch(text))
                {
                    if (Container == null || Container is GViewSelectedItems)
                    {
                        m_bHasError = false;
                        return !m_bHasError;
                    }

                    // Graphics.dll is added to the import list only if absent, and the list is
                    // locked while adding.
                    if (!compiler.ImportList.Contains(Kernel.Helpers.Paths.AppendInstallPath("Graphics.dll")))
                    {
                        lock (compiler.ImportList)
                        {
                            compiler.ImportList.Add(Kernel.Helpers.Paths.AppendInstallPath("Graphics.dll"));
                        }
                    }

                    string[] references = new string[] { "Graphics" };
                    string[] interfaceList = new string[] { "IDocumentLogic" };

                    compiler.AdditionalHeaders = references;
                    compiler.Interfaces = interfaceList;
                    compiler.Units.Add(((AbstractGObject)Container).DocumentUnit);
                }

                // The expression unit is added after any document unit and compiled in memory,
                // with GenerateDll false.
                compiler.Units.Add((Kernel.Logic.ILogicalUnit)expression);
                compiler.GenerateDll = false;
                compiler.Compile(true);

                foreach (Kernel.Logic.ICompilationError error in compiler.Errors)
                {
                    // Messages are joined with "\n\r": two compile errors yield "e1\n\re2".
                    if (m_iErrors.Length > 0)
                    {
                        m_iErrors.Append("\n\r");
                    }

                    m_iErrors.Append(error.Error);
                }

                ((IDisposable)expression).Dispose();
                ((IDisposable)compiler).Dispose();
                // The expression, the compiler and the factory are disposed only after their
                // errors have been read.
                factory.Dispose();
            }

            // No recorded message means the text is valid and the error flag is cleared.
            if (m_iErrors.Length == 0)
            {
                m_bHasError = false;
                return !m_bHasError;
            }

            // The message is formatted from the collected errors plus the object and property
            // names, and attached to fileName.
            errors.Add(new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error, m_iErrors, objectName, propertyName), fileName));
            m_bHasError = true;

            return !m_bHasError;
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here, so base.Dispose runs once.
            if (m_bDisposed)
                return;

            if (disposing)
            {
                // References are cleared only when disposing from code; a finalizer call skips
                // this and goes straight to the base.
                m_text = null;
                m_iErrors = null;
            }

            base.Dispose(disposing);
            m_bDisposed = true;
        }
    }
}
