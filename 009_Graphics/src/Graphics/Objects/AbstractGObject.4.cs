/*
 * Checks a proposed expression for a property of a scene object and reports whether it can be
 * accepted, with the reason written into the ref error string. The text checked is either the
 * typed value or, during a whole-application validation, the expression already stored. It passes
 * through three stages: the general script syntax check, extra rules for the selection expressions
 * of combo boxes, alarms and multi-tag viewers, and finally the object's screen-tag check.
 * Failures outside application validation are also logged against the parent document, and any
 * exception is turned into a failed result.
 */
using System;
using System.Linq;
using System.Windows.Threading;


using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Security;

using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;

using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;

using Editors;
using Editors.Controls.Validation;

namespace Graphics.Objects
{
    /// <summary>
    /// Abstract class containning properties and methods
    /// to all the scene objects
    /// </summary>
    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject
    {
        /// <summary>
        /// Returns true only if every stage passes, in which case m_sError is cleared;
        /// showMessageBox is only passed on to the script validator.
        /// </summary>
        public bool AcceptExpression(GExpr expression, string propertyName, string newValue, ref string m_sError, bool showMessageBox = true)
        {
            bool retVal = true;
            string strValue = "";

            // During application validation there is no typed value, so the expression's current
            // text is checked instead; the conflict checks further down still compare against
            // newValue.
            if (LogicalCompiler.ValidatingApplication)
                strValue = expression.Expression;
            else
                strValue = newValue;

            string sName = "";
            // The container's name only labels the editor reference attached to logged messages;
            // an unnamed or unknown container gives an empty label.
            if (expression.Container != null)
            {
                if (expression.Container is AbstractGObject)
                    sName = ((AbstractGObject)expression.Container).Name.Text;
                else
                    if (expression.Container is IGraphicObject)
                        sName = ((IGraphicObject)expression.Container).Name.Text;
                else
                        sName = "";
            }
            else
                sName = "";

            GraphicEditorReference reference = new GraphicEditorReference(sName, 1, null);

            try
            {
                // A syntax failure returns here, before the selection and screen-tag checks run.
                if (!TagsValidationRules.ValScript(strValue, true, showMessageBox, expression.AddressesITag))
                {
                    retVal = false;
                    m_sError = StringTable.TagScriptError;

                    if (!LogicalCompiler.ValidatingApplication)
                        Logger.Log(LogLevel.MessageSeverity.ERROR,
                                   new MessageData(string.Format(StringTable.TagException_Exception, newValue), ParentDocument != null ? ParentDocument.Name : "", null, ParentDocument != null ? ParentDocument.Path : null, reference));

                    return retVal;
                }

                // True when the expression is the selection binding of its container, for example
                // a GComboBox's SelectedIndex or SelectedText. Any other property goes straight to
                // the screen-tag check.
                bool isSelectionExpression =
                    (expression.Container is GComboBox && (((GComboBox)expression.Container).SelectedIndex == expression || ((GComboBox)expression.Container).SelectedText == expression)) ||
                    (expression.Container is GAlarm && ((GAlarm)expression.Container).SelectedGridIndex == expression) ||
                    (expression.Container is GItemComboBox && (((GItemComboBox)expression.Container).SelectedIndex == expression || ((GItemComboBox)expression.Container).SelectedItem == expression)) ||
                    (expression.Container is MultiTagViewer && ((MultiTagViewer)expression.Container).SelectedIndex == expression);

                if (isSelectionExpression)
                {
                    // An '@' or '#' anywhere in the text counts as a tag reference; literal text
                    // takes the constant branch below.
                    bool hasTags = strValue.Contains('@') || strValue.Contains('#');

                    // An item combo box value that passes checkParameters is not a constant, so it
                    // takes the conflict branch like a tag.
                    if (!hasTags && !string.IsNullOrEmpty(newValue) &&
                        !(expression.Container is GItemComboBox && expression.checkParameters(newValue)))
                    {
                        // When string constants are allowed, any literal passes this block with no
                        // further check.
                        if (!expression.AcceptStringConstants)
                        {
                            // When neither kind of constant is allowed, this returns false without
                            // setting a new message in m_sError.
                            if (!expression.AcceptNumericConstants)
                                return false;

                            int value;
                            if (!int.TryParse(newValue, out value))
                            {
                                // Tells the two parse failures apart: "12a" has a non-digit and
                                // gets the integer error, while "99999999999" is all digits but
                                // too large for an int and gets the size error. A leading minus
                                // also counts as a non-digit, but "-5" parses and never reaches
                                // here.
                                if (newValue.Where(ch => char.IsDigit(ch)).Count() != newValue.Count())
                                    m_sError = StringTable.TagScriptIntegerError;
                                else
                                    m_sError = StringTable.ExpressionIntegerSizeInvalid;

                                if (!LogicalCompiler.ValidatingApplication)
                                    Logger.Log(LogLevel.MessageSeverity.ERROR,
                                               new MessageData(m_sError, ParentDocument != null ? ParentDocument.Name : "", reference));

                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Only the two combo box types are checked for conflicts, so alarm and
                        // multi-tag viewer selections always pass this block.
                        bool conflict = false;

                        if (expression.Container is GComboBox)
                        {
                            GComboBox comboBox = (GComboBox)expression.Container;

                            if (hasTags && !string.IsNullOrEmpty(newValue))
                            {
                                // Index and text may not be bound to the same expression: setting
                                // SelectedIndex to "@Level" while SelectedText already holds
                                // "@Level" is a conflict. An empty partner expression never
                                // conflicts.
                                if (expression == comboBox.SelectedIndex)
                                    conflict = !string.IsNullOrEmpty(comboBox.SelectedText.Expression) && newValue == comboBox.SelectedText.Expression;
                                else if (expression == comboBox.SelectedText)
                                    conflict = !string.IsNullOrEmpty(comboBox.SelectedIndex.Expression) && newValue == comboBox.SelectedIndex.Expression;
                            }
                        }
                        else if (expression.Container is GItemComboBox)
                        {
                            GItemComboBox itemComboBox = (GItemComboBox)expression.Container;

                            // For item combo boxes, an expression using parameters is checked the
                            // same way as one using tags.
                            if ((expression == itemComboBox.SelectedIndex || expression == itemComboBox.SelectedItem) &&
                                (hasTags || expression.checkParameters(strValue)) &&
                                !string.IsNullOrEmpty(newValue))
                            {
                                if (expression == itemComboBox.SelectedIndex)
                                    conflict = !string.IsNullOrEmpty(itemComboBox.SelectedItem.Expression) && newValue == itemComboBox.SelectedItem.Expression;
                                else
                                    conflict = !string.IsNullOrEmpty(itemComboBox.SelectedIndex.Expression) && newValue == itemComboBox.SelectedIndex.Expression;
                            }
                        }

                        if (conflict)
                        {
                            m_sError = StringTable.AbstractGObject_ConcurrencyFields;

                            if (!LogicalCompiler.ValidatingApplication)
                                Logger.Log(LogLevel.MessageSeverity.ERROR,
                                           new MessageData(m_sError, ParentDocument != null ? ParentDocument.Name : "", reference));

                            return false;
                        }
                    }
                }

                // The screen-tag check runs on every expression that got this far; a non-empty
                // result is the error.
                m_sError = this.ValidateScreenTags(strValue);

                if (!string.IsNullOrEmpty(m_sError))
                {
                    if (!LogicalCompiler.ValidatingApplication)
                        Logger.Log(LogLevel.MessageSeverity.ERROR,
                                   new MessageData(m_sError, ParentDocument != null ? ParentDocument.Name : "", reference));

                    return false;
                }

                // Clears any message left from an earlier call.
                m_sError = "";
            }
            catch (Exception exc)
            {
                // An exception anywhere above gives a false result, with its message as the error
                // and the exception attached to the log entry.
                m_sError = exc.Message;

                if (!(LogicalCompiler.ValidatingApplication))
                    Logger.Log(LogLevel.MessageSeverity.ERROR,
                               new MessageData(m_sError, ParentDocument != null ? ParentDocument.Name : "", exc, reference));

                retVal = false;
            }

            return retVal;
        }
    }
}
