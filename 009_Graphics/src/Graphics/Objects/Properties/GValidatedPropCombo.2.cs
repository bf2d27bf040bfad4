using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Represents a property of form combobox which has validation rules.
    /// </summary>
    public class GValidatedPropCombo : GPropCombo, IDataErrorInfo
    {
        /// <summary>
        /// Whether the last validation attempt was successful.
        /// </summary>
        private bool m_bAcceptValue;

        /// <summary>
        /// The text of the last validation error.
        /// </summary>
        private string m_sErrorText;

        #region event handlers

        /// <summary>
        /// Fires when the user validates a property.
        /// </summary>
        private event AcceptOptionValueHandler AcceptOptionValue;

        /// <summary>
        /// Registers a new event handler.
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnAcceptOptionValue(AcceptOptionValueHandler handler)
        {
            // Registering again first removes any handler with the same method, so repeated
            // registration (as when CloneValidationEvents copies handlers) leaves one entry per
            // method and the vote is not run twice.
            if (AcceptOptionValue != null)
            {
                UnregisterOnAcceptValue(handler);
            }
            AcceptOptionValue += handler;
        }

        /// <summary>
        /// Unregisters a event handler.
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnAcceptValue(AcceptOptionValueHandler handler)
        {
            if (AcceptOptionValue != null)
            {
                Delegate[] list = AcceptOptionValue.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    // Matches by method only, not by target, so a handler with the same method
                    // bound to another instance also counts as a match.
                    if (list[i].Method == handler.Method)
                    {
                        AcceptOptionValue -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes validation event.
        /// </summary>
        /// <param name="option">Value to validate.</param>
        /// <returns>Whether the value is accepted.</returns>
        public bool OnAcceptOptionValue(string option)
        {
            // With several handlers every handler is asked and all must accept;
            // with none the option is accepted.
            bool accepted = true;
            if (AcceptOptionValue != null)
                foreach (AcceptOptionValueHandler h in AcceptOptionValue.GetInvocationList())
                    accepted &= h(option);
            return accepted;
        }

        public override int SelectedIndex
        {
            get => base.SelectedIndex;
            set
            {
                // A rejected index is never applied: base.SelectedIndex keeps its old value and
                // only the error text changes.
                if (OnAcceptOptionValueEvent(value))
                {
                    m_sErrorText = "";
                    base.SelectedIndex = value;
                }
                else
                {
                    // The index is assumed to lie within m_lsOptions; an out-of-range value throws
                    // here rather than being reported.
                    m_sErrorText = string.Format(ConfigSuite.Internationalization.StringTable.GGroupScreen_InitialScreenCrossReference, m_lsOptions[value]);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, m_sErrorText);
                }
            }
        }

        /// <summary>
        /// Updates the selected index field directly.
        /// </summary>
        /// <param name="newIndex">The new index.</param>
        public void UpdateIndex(int newIndex)
        {
            // Sets the field directly, so no handler is asked and the error text and accept state
            // stay as they were.
            m_nSelectedIndex = newIndex;
        }

        #endregion

        /// <summary>
        /// Fires when the user validates a option (the PropCombo).
        /// </summary>
        /// <param name="option">Option index</param>
        /// <returns>Whether the value is accepted</returns>
        public bool OnAcceptOptionValueEvent(int option)
        {
            if (Options != null)
            {
                // An empty or null option list skips the handlers and counts as accepted, leaving
                // m_bAcceptValue untouched.
                if (Options.Count != 0)
                {
                    m_bAcceptValue = true;
                    if (AcceptOptionValue != null)
                    {
                        // The option text, not the index, is handed to the handlers.
                        m_bAcceptValue = OnAcceptOptionValue(Options[option]);
                    }

                    return m_bAcceptValue;
                }
            }

            return true;
        }

        /// <summary>
        /// Whether the last validation attempt was successful.
        /// </summary>
        public bool AcceptValue
        {
            get
            {
                return m_bAcceptValue;
            }
        }

        /// <summary>
        /// Resets the validation state.
        /// </summary>
        public void Refresh()
        {
            // Only the accept flag is reset; m_sErrorText keeps the last message until a later
            // accepted selection clears it.
            m_bAcceptValue = true;
        }

        #region IDataErrorInfo

        /// <summary>
        /// A string which describes the validation error that is occurred.
        /// </summary>
        public string Error
        {
            get
            {
                return m_sErrorText;
            }
        }

        /// <summary>
        /// Returns the validation error for the given column.
        /// </summary>
        /// <param name="columnName">Name of the validated column.</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only SelectedIndex carries an error; without handlers, or after an accepted
                // value, the binding gets an empty string, never null.
                if (columnName == "SelectedIndex")
                {
                    if (AcceptOptionValue != null)
                    {
                        try
                        {
                            // The message is shown only while the last check failed, even if
                            // m_sErrorText still holds older text.
                            if (!m_bAcceptValue)
                                result = m_sErrorText;
                        }
                        catch (Exception exp)
                        {
                            result = exp.Message;
                        }
                    }
                    else
                        result = null;
                }
                else
                    result = "";
                return result ?? "";
            }
        }

        /// <summary>
        /// Copies all the event handlers from the original object to the given target.
        /// </summary>
        /// <param name="oTargetObject"></param>
        public override void CloneValidationEvents(object oTargetObject)
        {
            base.CloneValidationEvents(oTargetObject);
            GValidatedPropCombo target = oTargetObject as GValidatedPropCombo;
            // Handlers are copied through RegisterOnAcceptOptionValue, so a target that already
            // holds a handler with the same method does not get it twice.
            if (target != null && AcceptOptionValue != null)
                foreach (Delegate del in AcceptOptionValue.GetInvocationList())
                    if (del is AcceptOptionValueHandler)
                        target.RegisterOnAcceptOptionValue(del as AcceptOptionValueHandler);
        }


        /// <summary>
        /// Validates the value with the validation event.
        /// </summary>
        /// <param name="text">Unused.</param>
        /// <param name="errors">List of errors to be filled</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="fileName">File name for error messages</param>
        /// <param name="filePath">Unused.</param>
        /// <returns>Whether the text passes the validation or not.</returns>
        public override bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            if (AcceptOptionValue != null)
            {
                // Re-asks the handlers for the current selection; an accepted result clears
                // an earlier error.
                if (!OnAcceptOptionValue(Options[SelectedIndex]))
                {
                    m_sErrorText = string.Format(ConfigSuite.Internationalization.StringTable.GGroupScreen_InitialScreenCrossReference, m_lsOptions[SelectedIndex]);
                }
                else
                {
                    m_sErrorText = "";
                }
            }
            // The outcome rests on the error text, not on m_bAcceptValue; an empty text means
            // valid.
            if (string.IsNullOrEmpty(m_sErrorText))
            {
                m_bHasError = false;
                return !m_bHasError;
            }

            // Formats the error with the message, object name and property name, and tags it with
            // fileName for the project-wide list.
            errors.Add(new MessageData(string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error, m_sErrorText, objectName, propertyName), fileName));
            m_bHasError = true;

            return !m_bHasError;
        }
        #endregion
    }
}
