/*
 * Holds a Boolean property whose Expression is either the literal TRUE or FALSE, in any case, or a
 * logical expression, and offers it to an editor through two linked views: IndexComboBox (0 for
 * TRUE, 1 for FALSE, 2 for an expression) and the free Text. Setting Text runs Validate, which
 * compiles a non-literal expression with the logical compiler and collects its messages in
 * m_errorText. The flags m_bHasError and m_bInvalidText then decide what the IDataErrorInfo
 * indexer reports for each column. Changes to either view raise change notices for both, so bound
 * controls stay in step. After deserialization the literal value is kept as InitialValue.
 */
namespace Graphics.Objects.Properties
{
    using System;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Kernel;
    using Kernel.Helpers;
    using Kernel.Logic;
    using Kernel.Messages;
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using Editors.Controls.Validation;
    
    /// <summary>
    /// GBool: Is a implementation of Logical interface.
    /// </summary>
    [DataContract(Name = "GBool", Namespace = "Graphics.Objects.Properties")]
    public class GBool : GExpr, IDataErrorInfo
    {
        #region Private Properties

            /// <summary>
            /// Last string assigned through Text; the Text getter returns it only while Expression
            /// is a literal.
            /// </summary>
            string m_text;
            /// <summary>
            /// Set when the last Text failed validation; cleared when a literal index is picked or
            /// a valid text is applied.
            /// </summary>
            bool m_bInvalidText;
            /// <summary>
            /// Literal value read after deserialization; null when the expression was not TRUE or
            /// FALSE.
            /// </summary>
            bool? m_initialValue;
            /// <summary>
            /// Messages from the latest Validate of a non-literal text, read by Error and the
            /// indexer.
            /// </summary>
            StringBuilder m_errorText;
            bool m_bDisposed;

            /// <summary>
            /// The index of value string in ComboBox list.
            /// </summary>
        [Editors.HideProperty, Browsable(false)]
        public int IndexComboBox
        {
            get
            {
                // Matching is case-insensitive through ToUpper, so "true" maps to 0; anything
                // else, including an empty expression, maps to 2.
                string s = this.Expression.ToUpper();
                switch(s)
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
                // -1 is ignored, as is re-selecting the current index, so a no-op raises no
                // notices.
                if (this.IndexComboBox == value || value == -1)
                {
                    return;
                }

                // Picking a literal clears the invalid-text state; the Text notice is raised only
                // when an error was showing, so the editor drops its error mark.
                if (value < 2)
                {
                    m_bInvalidText = false;
                    if (m_bHasError)
                    {
                        m_bHasError = false;
                        this.SetChanged("Text");
                        this.SetChanged("IndexComboBox");
                    }
                }

                if (value == 0)
                {
                    this.Expression = "TRUE";
                    this.SetChanged("IndexComboBox");
                }
                else if (value == 1)
                {
                    this.Expression = "FALSE";
                    this.SetChanged("IndexComboBox");
                }
                else
                {
                    // Index 2 leaves Expression as it is and only reports that the selection moved
                    // to the expression entry.
                    this.SetChanged("IndexComboBox");
                }
            }
        }

            /// <summary>
            /// Expression.
            /// </summary>
        [Editors.HideProperty]
        public string Text
        {
            get 
            { 
                // For a literal the last typed text is returned rather than Expression, so after
                // index 0 is picked with m_text empty, Text reads empty while Expression is TRUE.
                if (this.Expression.ToUpper() == "TRUE")
                    return m_text; 
                else if (this.Expression.ToUpper() == "FALSE")
                    return m_text;

                return this.Expression;
            }
            set
            {
                // Assigning the same string again does nothing, not even revalidation.
                if (m_text != value)
                {
                    Boolean bChanged = false;

                    m_text = value;
                    m_bHasError = false;

                    List<MessageData> errors = new List<MessageData>();
                    if (Validate(value, ref errors))
                    {
                        if (this.Expression != value)
                        {
                            m_bInvalidText = false;

                            // An empty valid text on an expression resets it to TRUE through
                            // IndexComboBox. For example, with Expression "A > 1", setting Text to
                            // "" passes Validate, the index is 2, and setting it to 0 makes
                            // Expression "TRUE"; on a literal the empty text changes nothing.
                            if (string.IsNullOrEmpty(value))
                            {
                                if (this.IndexComboBox == 2)
                                {
                                    this.IndexComboBox = 0;
                                    bChanged = true;
                                }
                            }
                            else
                            {
                                this.Expression = value;
                                bChanged = true;
                            }

                            if (bChanged)
                            {
                                this.SetChanged("Text");
                                this.SetChanged("IndexComboBox");
                            }
                        }
                    }
                    else
                    {
                        // A failed text leaves Expression unchanged; both flags are set so the
                        // indexer reports m_errorText, and index 2 only raises a notice.
                        m_bInvalidText = true;
                        m_bHasError = true;
                        this.IndexComboBox = 2;
                        this.SetChanged("Text");
                        this.SetChanged("IndexComboBox");
                    }
                }
            }
        }

        /// <summary>
        /// Return initial value.
        /// </summary>
        [Browsable(false)]
        public bool? InitialValue
        {
            get
            {
                // Set only by Deserialized, so a newly constructed instance returns null.
                return m_initialValue;
            }
        }
        #endregion

        /// <summary>
        /// Force the expression.
        /// </summary>
        /// <param name="expr">New expression</param>
        public void ForceExpression(string expr)
        {
            // Bypasses the Text setter, so m_text, both flags and its validation step are left
            // untouched; only the index notice is raised.
            this.Expression = expr;
            this.SetChanged("IndexComboBox");
        }

        #region Public Virtual Methods
        /// <summary>
        /// Validate de parameter.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>Returns result validate.</returns>
        public override bool checkParameters(string code)
        {
            // True only for a non-empty code that the base accepts and that is not TRUE or FALSE
            // in any case; the literals therefore report false.
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            if (!base.checkParameters(code))
            {
                return false;
            }

            if (code.ToUpper().Equals("TRUE"))
            {
                return false;
            }

            if (code.ToUpper().Equals("FALSE"))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Public Overriden Methods

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Returns a clone of current object.</returns>
        public override object Clone()
        {
            GBool obj = base.Clone() as GBool;
            // Validation is off on the copy while its Expression is assigned, then switched back
            // on.
            obj.CanValidate = false;
            obj.Expression = this.Expression;
            obj.CanValidate = true;
            return obj;
        }

        /// <summary>
        /// Compares the internal value.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>Returns the compare result.</returns>
        public override int CompareTo(object obj)
        {
            // Reports only equal (0) or unequal (1), never a negative value. A literal is compared
            // by index, so "true" and "TRUE" are equal; an expression is compared by exact,
            // case-sensitive text, so it never equals a literal.
            GBool obj1 = obj as GBool;
            if (obj1 == null)
            {
                return 1;
            }
            else if (this.IndexComboBox != 2)
            {
                if (this.IndexComboBox != obj1.IndexComboBox)
                {
                    return 1;
                }
            }
            else if (this.Expression != obj1.Expression)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="propertyName">Name of the property.</param>
        public override void SetValue(object newValue, string propertyName)
        {
            // Values that are not a GBool are ignored; after the base call both notices refresh
            // the two editor views.
            GBool m_old = newValue as GBool;
            if (m_old != null)
            {
                base.SetValue(m_old, propertyName);
                this.SetChanged("Text");
                this.SetChanged("IndexComboBox");
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets a value indicating whether this
        /// is common property equal.so don't serialize it.
        /// </summary>
        /// <value><c>true</c>if is common property equal; otherwise, <c>false</c>.</value>
        [Browsable(false)]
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
        #endregion

        /// <summary>
        /// Validates the logical expression by compiling it, with the document context when the expression refers to screen tags.
        /// </summary>
        /// <param name="text">The expression.</param>
        /// <param name="errors">The error list.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="filePath">The file path.</param>
        /// <returns>Returns true if the expression is valid; otherwise, false.
        /// </returns>
        public override Boolean Validate(String text, ref List<MessageData> errors, String propertyName = "",
            String objectName = "", String fileName = "", String filePath = "")
        {
            // Nothing is checked at runtime or for empty text, and TRUE or FALSE in any case
            // passes without compiling; these paths end by clearing m_bHasError and returning
            // true.
            if (!RuntimeConfiguration.Program.IsRuntime && !String.IsNullOrEmpty(text))
            {
                if ((text.ToUpper().CompareTo("TRUE") != 0) && (text.ToUpper().CompareTo("FALSE") != 0))
                {
                    // m_errorText is replaced only on this path, so after a literal or empty text
                    // Error still returns the earlier messages, although the cleared flags keep
                    // the indexer from reporting them.
                    m_errorText = new StringBuilder();
                    base.Validate(text, ref errors);

                    // When the tag check fails no compile runs, and the tag error text is the only
                    // message.
                    if (!new TagsValidationRules().ValidateScript(text, false, false, true))
                    {
                        m_errorText.Append(StringTable.ErrorTag);
                    }
                    else
                    {
                        LogicalFactory l = new LogicalFactory();
                        using (ILogicalCompiler compiler = l.CreateCompilerScript(false))
                        using (ILogicalExpr expr = l.CreateExpr())
                        {
                            expr.SourceCode = text;
                            expr.IsStringConstant = false;

                            // Text that refers to screen tags needs the document's code unit to
                            // compile; with no container, or inside GViewSelectedItems, compiling
                            // is skipped and the text counts as valid.
                            if (Kernel.Helpers.RegularExpressions.ValidScreenTagSintax.IsMatch(text))
                            {
                                if (this.Container == null || this.Container is GViewSelectedItems)
                                {
                                    m_bHasError = false;
                                    return !m_bHasError;
                                }

                                // Locking the import list makes the check and the add one step for
                                // any code that locks the same list, so Graphics.dll is added at
                                // most once.
                                lock (compiler.ImportList)
                                {
                                    if (!compiler.ImportList.Contains(Paths.AppendInstallPath("Graphics.dll"))) {
                                        compiler.ImportList.Add(Paths.AppendInstallPath("Graphics.dll"));
                                    }
                                }

                                string[] strImport = new string[1];
                                strImport[0] = "Graphics";
                                string[] strInterface = new string[1];
                                strInterface[0] = "IDocumentLogic";
                                compiler.AdditionalHeaders = strImport;
                                compiler.Interfaces = strInterface;

                                // The container's document unit goes in ahead of the expression
                                // unit, with the Graphics header and IDocumentLogic interface
                                // supplied so the screen tags resolve.
                                compiler.Units.Add(((AbstractGObject)this.Container).DocumentUnit);
                            }

                            compiler.Units.Add(expr);
                            compiler.GenerateDll = false;
                            // Compiles in memory, with GenerateDll false; each compiler error is
                            // appended, separated by "\n\r".
                            compiler.Compile(true);
                            foreach (ICompilationError error in compiler.Errors)
                            {
                                if (m_errorText.Length > 0)
                                {
                                    m_errorText.Append("\n\r");
                                }
                                m_errorText.Append(error.Error);
                            }
                        }
                        l.Dispose();
                    }

                    // Any collected text, from the tag check or the compiler, produces one
                    // MessageData formatted from StringTable.GeneralValidation_Error and fails
                    // validation.
                    if (m_errorText.Length > 0)
                    {
                        errors.Add(new MessageData(string.Format(CultureInfo.InvariantCulture, StringTable.GeneralValidation_Error, m_errorText, objectName, propertyName), fileName));
                        m_bHasError = true;
                        return !m_bHasError;
                    }
                }
            }

            m_bHasError = false;
            return true;
        }

        /// <summary>
        /// Returns the error message.
        /// </summary>
        [Browsable(false)]
        [Editors.HideProperty]
        public string Error
        {
            get
            {
                // Returns an empty string rather than null when m_errorText is unset, for example
                // after Dispose.
                return m_errorText == null ? string.Empty : m_errorText.ToString();
            }
        }

        /// <summary>
        /// Property Item.
        /// </summary>
        /// <param name="columnName">Column Name Key.</param>
        /// <returns>Returns value.</returns>
        public string this[string columnName]
        {
            get
            {
                String value = null;

                // IDataErrorInfo lookup by column name, where null means no error; the Text column
                // shows the messages while either flag is set.
                if (columnName == "Text")
                {
                    if (m_bHasError || m_bInvalidText)
                    {
                        StringBuilder sb = this.m_errorText;
                        if (sb != null)
                        {
                            value = sb.ToString();
                        }
                    }
                }
                else if (columnName == "IndexComboBox")
                {
                    // The IndexComboBox column shows them on a validation error, or on invalid
                    // text only while Expression still equals the typed text.
                    if (m_bHasError || (this.Expression == m_text && m_bInvalidText))
                    {
                        StringBuilder e = this.m_errorText;
                        if (e != null)
                        {
                            value = e.ToString();
                        }
                    }
                }
                return value;
            }
        }
        
        #region Serialization, Clone and Deserialization

        #region Serialization

        /// <summary>
        /// Deserializes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        [OnDeserialized]
        protected void Deserialized(StreamingContext context)
        {
            // Runs after the serializer has filled the object. For example, Expression "false"
            // gives index 1 and InitialValue false, while an expression gives null.
            int dIndex = IndexComboBox;
            if (dIndex == 0)
                m_initialValue = true;
            else if (dIndex == 1)
                m_initialValue = false;
            else {
                m_initialValue = null;
                return;
            }
        }
        #endregion
        #endregion

        #region Memory Restore
        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">If true, disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once, so base.Dispose runs only once.
            if (this.m_bDisposed)
            {
                return;
            }

            // References are released only when called with disposing true.
            if (disposing)
            {
                m_text = null;
                m_errorText = null;
            }

            base.Dispose(disposing);


            this.m_bDisposed = true;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GBool"/> class.
        /// </summary>
        public GBool()
        {
            // DataContractSerializer does not run constructors, so on a deserialized instance
            // these fields start null; Error and the indexer handle a null m_errorText.
            m_text = "";
            m_errorText = new StringBuilder();
        }
        #endregion
    }
}
