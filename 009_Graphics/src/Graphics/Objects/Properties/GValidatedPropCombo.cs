/*
 * A combo-box property that checks each proposed selection with registered handlers before taking
 * it, and reports the outcome through IDataErrorInfo and a Validate pass. Setting SelectedIndex
 * asks the handlers through OnAcceptOptionValueEvent. A rejection stores and logs a message, while
 * an accepted index is passed to the base and clears the message. bVal keeps the last verdict, and
 * the indexer reads it to report the stored message for "SelectedIndex". CloneValidationEvents
 * copies the handlers to another combo, and Validate repeats the check on the current selection
 * and adds an error entry when it fails.
 */
using System;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Messages;



namespace Graphics.Objects.Properties
{
    public class GValidatedPropCombo : GPropCombo, IDataErrorInfo
    {
        private event AcceptOptionValueHandler AcceptValueDel;
        private bool bVal;
        private string m_bValidationResult;

        public bool OnAcceptOptionValue(String option)
        {
            // With several handlers every handler is asked and all must accept.
            bool accepted = true;
            if (AcceptValueDel != null)
                foreach (AcceptOptionValueHandler h in AcceptValueDel.GetInvocationList())
                    accepted &= h(option);
            return accepted;
        }

        public void RegisterOnAcceptOptionValue(AcceptOptionValueHandler handler)
        {
            // Removing a handler with the same method first keeps it from being listed twice when
            // it is registered again, as CloneValidationEvents does for each handler.
            if (AcceptValueDel != null)
                UnregisterOnAcceptValue(handler);
            AcceptValueDel += handler;
        }

        public void UnregisterOnAcceptValue(AcceptOptionValueHandler handler)
        {   
            if (AcceptValueDel == null)
                return;
            foreach (var oDelegate in AcceptValueDel.GetInvocationList())
            { 
                // Entries are matched by method, but each -= removes at most one occurrence equal
                // to handler itself.
                if (oDelegate.Method == handler.Method)
                    AcceptValueDel -= handler;
            }
        }

        public override int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {
                // Validate (if there is no validation, the accept is always true
                if (!OnAcceptOptionValueEvent(value))
                {
                    // Log the error
                    m_bValidationResult =
                        string.Format(StringTable.GGroupScreen_InitialScreenCrossReference, m_lsOptions[value]);
                    // The base index is not set on this path, so the previous selection stays in
                    // place.
                    Logger.Log(LogLevel.MessageSeverity.Warning, m_bValidationResult);
                }
                else
                {
                    m_bValidationResult = "";
                    // The message is cleared before the base stores the index, so Error is empty
                    // for an accepted value.
                    base.SelectedIndex = value;
                }
            }
        }

        public void UpdateIndex(int newIndex)
        {
            // Writes the field directly, so no handler is asked and the base setter is skipped.
            m_nSelectedIndex = newIndex;
        }

        public bool OnAcceptOptionValueEvent(int option)
        {
            // With null or empty Options any index is accepted without asking handlers, and bVal
            // keeps its earlier value.
            if (Options is null)
                return true;
            if (Options.Count == 0)
                return true;

            // Reset first so that with no handlers the stored verdict is accept.
            bVal = true;
            // With several handlers, every handler must accept.
            if (AcceptValueDel != null)
                bVal = OnAcceptOptionValue(Options[ option ]);

            return bVal;
        }
        public bool AcceptValue
        {
            get { return bVal; }
        }

        public void Refresh()
        {
            // Only the verdict is reset; m_bValidationResult, which Error returns, keeps its last
            // text.
            bVal = true;
        }
        #region IDataErrorInfo Members
        public string Error
        {
            get { return m_bValidationResult; }
        }

        /// <summary>
        /// A better Experience for Validation
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns> reason for incorrect input or an empty string if input is included in the rule</returns>
        public string this[string columnName]
        {
            get
            {
                //validation occurro bound to the boolean OnAcceptOptionValueHandler
                //only accessible event is the setter of the property SelectedIndex
                string result = null;
                // Only "SelectedIndex" is checked, and only while handlers are registered; any
                // other name gives an empty string.
                if (columnName == "SelectedIndex" && AcceptValueDel != null)
                {
                    try
                    {
                        if (bVal==false)
                        {
                            result = m_bValidationResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        result = ex.Message;
                    }
                }
                // An empty string tells the binding that the column has no error.
                return result ?? "";
            }
        }
        #endregion

        public override void CloneValidationEvents(object oTargetObject)
        {
            base.CloneValidationEvents(oTargetObject);
            GValidatedPropCombo oValidatedCombo = oTargetObject as GValidatedPropCombo;
            if (oValidatedCombo != null && AcceptValueDel != null)
            {

                foreach (Delegate oDelegate in AcceptValueDel.GetInvocationList())
                {
                    if (oDelegate is AcceptOptionValueHandler)
                    {
                        // Each copied handler goes through RegisterOnAcceptOptionValue, which
                        // first removes an entry with the same method from the target.
                        oValidatedCombo.RegisterOnAcceptOptionValue((AcceptOptionValueHandler)oDelegate);
                    }
                }
            }
        }
    
         

        public override bool Validate(string text, ref List<MessageData> errors, String propertyName = "", String objectName = "", string fileName = "", String filePath = "")
        {
            // Handlers are called directly here, so bVal, which the indexer reads, is not updated
            // by this check.
            if (!OnAcceptOptionValue(Options[ SelectedIndex ]))
            {
                m_bValidationResult = String.Format(StringTable.GGroupScreen_InitialScreenCrossReference, m_lsOptions[ SelectedIndex ]);
            }
            else
                m_bValidationResult = "";

            // An accepted current selection clears a message left by an earlier rejected
            // selection.
            if (!string.IsNullOrEmpty(m_bValidationResult))
            {
                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, m_bValidationResult, objectName, propertyName), fileName));
                // m_bHasError follows the message: a non-empty message adds one entry and makes
                // the method return false.
                m_bHasError = true;
            }
            else
                m_bHasError = false;

            return !m_bHasError;
        }
   }
}
