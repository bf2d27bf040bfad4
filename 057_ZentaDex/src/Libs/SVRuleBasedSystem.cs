using System;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DatabaseEditor;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers; 
using Kernel.Messages; 
using Kernel.Tag;
using ZentaDex;
using ZentaDex.Libs;
using System.Collections.Generic;

namespace ZentaDex.Libs
{
    /// <summary>
    /// The purpose of this library is to provide users a method of
    /// dynamically running flowcharts.
    /// The library also provides a method of halting executing flowcharts
    /// if needed.<br/>
    /// <br/>
    /// Functions that return an integer return an error code if
    /// the library is unable to perform the specified action. If the
    /// function succeeds, 0 is returned.
    /// The library also provides the user a method to perform runtime
    /// programming of the expert system database. The programming includes
    /// the ability to add and delete assertions.<br/>
    /// </summary>
    [BriteDex]
    public abstract class SVRuleBasedSystem
    {

        #region methods    
        /// <summary>
        /// <para>
        /// The RunFlowchart function runs the specified flowchart.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// The flowchart name must be a valid name of an existing flowchart.
        /// </para>
        /// </summary>
        /// <param name="flowchartName">The flowchart name must be
        /// a valid name of an existing flowchart</param>
        [DrasaLin("int RunFlowchart(string flowchartName)", "SVFunctionLibrary_SVRuleBasedSystem_Run")]
        public static int RunFlowchart(string flowchartName)
        {
            // On a viewer client every call is forwarded to the server and the local handler below
            // is never consulted. The client call sits outside the try block, so its exceptions
            // are not caught or logged here, and its return value reaches the script unchanged.
            if (ViewerTagManager.IsRunning)
            {
                return AppClient.RuleBasedSystemClient.RunFlowchart(flowchartName);
            }

            // The handler is null when no local rule engine has registered one. In that case the
            // method returns -1 without logging anything, so a script cannot tell a missing engine
            // from a failed call.
            if (RuleBasedSystemHelper.RunFlowchartEvent != null)
            {
                try
                {
                    return RuleBasedSystemHelper.RunFlowchartEvent(flowchartName);
                }
                catch (Exception ex)
                {
                    // Exceptions from the handler are logged and swallowed so a failing call never
                    // ends the calling script. The script only sees the -1 below. The function
                    // name is passed as a literal so the log entry names the library call that
                    // failed.
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "RunFlowchart", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            // -1 is the single failure code. It covers a missing handler and a caught exception
            // alike, while a handler's own return value, including any non-zero error code, is
            // passed back unchanged.
            return -1;
        }

        /// <summary>
        /// <para>
        /// The RunAll function executes ALL flowcharts in the specified rule
        /// set.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// The rule set name parameter can be specified only in
        /// multi rule set mode. Will be ignored in single rule set mode.
        /// Specify a null string for the rule set name in single rule set
        /// mode.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Will be ignored in single rule set
        /// mode.</param>
        [DrasaLin("int RunAllFlowcharts(ruleSetName)", "SVFunctionLibrary_SVRuleBasedSystem_RunAllFlowcharts")]
        public static int RunAllFlowcharts(string ruleSetName)
        {
            // The rule set name is forwarded as given, null or empty included. Whether it is
            // ignored in single rule set mode is up to the receiving side, not this method.
            if (ViewerTagManager.IsRunning)
            {
                return AppClient.RuleBasedSystemClient.RunAllFlowcharts(ruleSetName);
            }

            // The same null-handler rule applies here: with no registered handler the result is -1
            // and nothing is logged.
            if (RuleBasedSystemHelper.RunAllFlowchartsEvent != null)
            {
                try
                {
                    return RuleBasedSystemHelper.RunAllFlowchartsEvent(ruleSetName);
                }
                catch (Exception ex)
                {
                    // The exception is logged with this method's name and then dropped, so the
                    // caller only ever sees -1.
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "RunAllFlowcharts", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The StopFlowchart function stops execution of the specified
        /// flowchart.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// The StopFlowchart function will prevent all programs in a flowchart
        /// or a program step in the flowchart from running.<br/>
        /// <br/>
        /// The flowchart name must be a valid name of an existing flowchart.
        /// </para>
        /// </summary>
        /// <param name="flowchartName">The flowchart name must be
        /// a valid name of an existing flowchart.</param>
        [DrasaLin("int StopFlowchart(string flowchartName)", "SVFunctionLibrary_SVRuleBasedSystem_StopFlowchart")]
        public static int StopFlowchart(string flowchartName)
        {
            // A viewer client forwards the stop request to the server and returns the server's
            // result directly.
            if (ViewerTagManager.IsRunning)
            {
                return AppClient.RuleBasedSystemClient.StopFlowchart(flowchartName);
            }

            if (RuleBasedSystemHelper.StopFlowchartEvent != null)
            {
                try
                {
                    return RuleBasedSystemHelper.StopFlowchartEvent(flowchartName);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "StopFlowchart", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// The StopAll function stops execution of flowcharts for the
        /// specified rule set if currently executing.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </summary>
        /// <param name="ruleSetName">The rule set name is required in the
        /// multi rule set mode. It's ignored in single rule set mode.
        /// In single rule set mode, specify an empty string.</param>
        [DrasaLin("int StopAll(ruleSetName)", "SVFunctionLibrary_SVRuleBasedSystem_StopAllFlowcharts")]
        public static int StopAllFlowcharts(string ruleSetName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return AppClient.RuleBasedSystemClient.StopAllFlowcharts(ruleSetName);
            }

            // With no local handler registered, the stop request is never made and -1 is returned.
            if (RuleBasedSystemHelper.StopAllFlowchartsEvent != null)
            {
                try
                {
                    return RuleBasedSystemHelper.StopAllFlowchartsEvent(ruleSetName);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "StopAllFlowcharts", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The ResetAssertionList function resets the assertion list to be
        /// the initial assertion list defined at configuration. That is, any
        /// changes made to the assertion list at runtime will be undone. This
        /// does not reset the value of the variables defined in the
        /// configuration<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.<br/>
        /// </para>
        /// <para>
        /// The Reset assertion list function should only be used after the
        /// system has stopped running.<br/>
        /// <br/>
        /// The rule set name input parameter is required in the multi rule set
        /// mode. It'll be ignored in single rule set mode. In single rule set
        /// mode, specify an empty string for this argument.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Specify an empty string in single rule set
        /// mode.</param>
        [DrasaLin("int ResetAssertionList(string ruleSetName)", "SVFunctionLibrary_SVRuleBasedSystem_ResetAssertionList")]
        public static int ResetAssertionList(string ruleSetName)
        {
            if (ViewerTagManager.IsRunning)
            {
                // On a viewer client the reset is forwarded to the server client's reset call,
                // which is named differently from this function.
                return AppClient.RuleBasedSystemClient.ResetAssertions(ruleSetName);
            }

            if (RuleBasedSystemHelper.ResetAssertionsEvent != null)
            {
                try
                {
                    // This method does not check whether the system has stopped before resetting.
                    // That precondition is left to the caller and the handler.
                    return RuleBasedSystemHelper.ResetAssertionsEvent(ruleSetName);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "ResetAssertionList", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The InsertNewAssertion function asserts a new assertion to the
        /// database.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// This function will not assert any assertion to database unless
        /// the system is running.
        /// </para>
        /// <para>
        /// The newly inserted assertion is located at the top of the assertion
        /// list.<br/>
        /// No forward chaining is performed to determine if a rule applies
        /// after inserting the new assertion.<br/>
        /// The rule set name argument is required in the multi rule set mode.
        /// It'll be ignored in the single rule set mode. In single rule set
        /// mode, specify an empty string for this argument.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Specify an empty string in the
        /// single rule set mode.</param>
        /// <param name="assertion">The actual assertion text that will be
        /// inserted.</param>
        [DrasaLin("int InsertNewAssertion(string ruleSetName, string assertion)", "SVFunctionLibrary_SVRuleBasedSystem_InsertNewAssertion")]
        public static int InsertNewAssertion(string ruleSetName, string assertion)
        {
            if (ViewerTagManager.IsRunning)
            {
                // The one assertion is wrapped in a list so the single and multi insert functions
                // share one client call and one handler.
                return AppClient.RuleBasedSystemClient.InsertAssertions(ruleSetName, new List<string> { assertion });
            }

            if (RuleBasedSystemHelper.InsertAssertionsEvent != null)
            {
                try
                {
                    // A new list is built on every call, so the handler never receives a list the
                    // script still holds.
                    return RuleBasedSystemHelper.InsertAssertionsEvent(ruleSetName, new List<string> { assertion });
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "InsertNewAssertion", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The InsertNewAssertions function asserts new assertions to the
        /// database.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// This function will not assert any assertion to database unless
        /// the system is running.
        /// </para>
        /// <para>
        /// The newly inserted assertions are located at the top of the
        /// assertion list.<br/>
        /// No forward chaining is performed to determine if a rule applies
        /// after inserting the new assertions.<br/>
        /// The rule set name argument is required in the multi rule set mode.
        /// It'll be ignored in the single rule set mode. In single rule set
        /// mode, specify an empty string for this argument.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Specify an empty string in the
        /// single rule set mode.</param>
        /// <param name="assertions">The actual assertion objects that will be
        /// inserted.</param>
        [DrasaLin("int InsertNewAssertions(string ruleSetName, List<string> assertions)", "SVFunctionLibrary_SVRuleBasedSystem_InsertNewAssertions")]
        public static int InsertNewAssertions(string ruleSetName, List<string> assertions)
        {
            // The caller's list is passed through as is, and a null list reaches the server client
            // unchanged.
            if (ViewerTagManager.IsRunning)
            {
                return AppClient.RuleBasedSystemClient.InsertAssertions(ruleSetName, assertions);
            }

            if (RuleBasedSystemHelper.InsertAssertionsEvent != null)
            {
                try
                {
                    // Unlike DeleteAssertions, a null list is not replaced here, so the handler
                    // receives whatever the script passed.
                    return RuleBasedSystemHelper.InsertAssertionsEvent(ruleSetName, assertions);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "InsertNewAssertions", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The DeleteAssertion function deletes an assertion that exists in the
        /// database.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// This function will always delete the EXACT text string that is being
        /// sent to it.<br/>
        /// The rule set name input parameter is required in the multi rule set
        /// mode. It'll be ignored in single rule set mode. In single rule set
        /// mode, specify an empty string for this argument.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Specify an empty string in the
        /// single rule set mode.</param>
        /// <param name="assertion">The actual assertion text that will be
        /// deleted.
        /// <br/> The assertion to delete MUST MATCH exactly text including all
        /// spaces, newlines, and brackets.
        /// <br/> The assertion to delete MUST be enclosed in square brackets "[]"
        /// </param>
        [DrasaLin("int DeleteAssertion(string ruleSetName, string assertion)", "SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertion")]
        public static int DeleteAssertion(string ruleSetName, string assertion)
        {
            if (ViewerTagManager.IsRunning)
            {
                // A viewer client wraps the assertion the same way and sends it to the server's
                // delete call.
                return AppClient.RuleBasedSystemClient.DeleteAssertions(ruleSetName, new List<string> { assertion });
            }

            if (RuleBasedSystemHelper.DeleteAssertionsEvent != null)
            {
                try
                {
                    // The single assertion is wrapped in a one-element list because the delete
                    // handler only takes lists. Passing null as the filter keeps the delete in
                    // exact-text mode, so the string must match the stored assertion character for
                    // character.
                    return RuleBasedSystemHelper.DeleteAssertionsEvent(ruleSetName, new List<string> { assertion }, null);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "DeleteAssertion", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The DeleteAssertions function deletes multiple assertions that exist
        /// in the database.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// This function will always delete the EXACT text strings that are
        /// being sent to it.<br/>
        /// The rule set name input parameter is required in the multi rule set
        /// mode. It'll be ignored in single rule set mode. In single rule set
        /// mode, specify an empty string for this argument.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Specify an empty string in the
        /// single rule set mode.</param>
        /// <param name="assertions">The list of assertion text that will be
        /// deleted. If none is provided, or the returned list is empty, none will be deleted.
        /// <br/> The assertions to delete MUST MATCH exactly text including all
        /// spaces, newlines, and brackets.
        /// <br/> The assertions to delete MUST be enclosed in square brackets "[]"
        /// </param>
        [DrasaLin("int DeleteAssertions(string ruleSetName, List<string> assertions)", "SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertions")]
        public static int DeleteAssertions(string ruleSetName, List<string> assertions)
        {
            if (ViewerTagManager.IsRunning)
            {
                // This viewer path does not replace a null list before sending it to the server.
                return AppClient.RuleBasedSystemClient.DeleteAssertions(ruleSetName, assertions);
            }

            if (RuleBasedSystemHelper.DeleteAssertionsEvent != null)
            {
                try
                {
                    // A null list becomes an empty list only on this local path, so the handler
                    // always gets a list and the null third argument keeps it in exact-match mode.
                    // The viewer branch above passes the caller's list, null included, straight to
                    // the server client.
                    if (assertions == null)
                        assertions = new List<string>();

                    return RuleBasedSystemHelper.DeleteAssertionsEvent(ruleSetName, assertions, null);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "DeleteAssertions", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The DeleteAssertions function deletes all assertions (if any) that
        /// contain the filter text.<br/>
        /// Returns: 0 if successful<br/>
        ///     -1 if failure<br/>
        ///  All values returned as an integer.
        /// </para>
        /// <para>
        /// This function will delete all assertions that contain the filter
        /// text<br/>
        /// The rule set name input parameter is required in the multi rule set
        /// mode. It'll be ignored in the single rule set mode. In single rule
        /// set mode, specify an empty string for this argument.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Specify an empty string in the
        /// single rule set mode.</param>
        /// <param name="filter">The assertion filter text that is used in
        /// deleting the matching assertions(s). The specified assertion(s)
        /// will be deleted IF the filter text is PART of the assertion to be deleted
        /// but NOT deleted if the full text has to match exactly. That is, the given filter
        /// can match multiple assertions and delete many assertions,
        /// but if a specific assertion needs to be deleted, the provided filter
        /// should be specific enough to only be contained in that assertion to delete.
        /// </param>
        [DrasaLin("int DeleteAssertionsContaining(string ruleSetName, string filter)", "SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertionsContaining")]
        public static int DeleteAssertionsContaining(string ruleSetName, string filter)
        {
            if (ViewerTagManager.IsRunning)
            {
                // A viewer client uses a separate contains-delete call on the server rather than
                // the shared list-and-filter form used locally.
                return AppClient.RuleBasedSystemClient.DeleteAssertionsContaining(ruleSetName, filter);
            }

            if (RuleBasedSystemHelper.DeleteAssertionsEvent != null)
            {
                try
                {
                    // A null list with a non-null filter is the form that asks the shared delete
                    // handler to match by contained text instead of by exact text. It is the same
                    // handler that DeleteAssertion and DeleteAssertions call with a list and a
                    // null filter, so the two argument positions decide the delete mode.
                    return RuleBasedSystemHelper.DeleteAssertionsEvent(ruleSetName, null, filter);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "DeleteAssertionsContaining", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            return -1;
        }

        /// <summary>
        /// <para>
        /// The GetAssertions function retrieves the assertions at the runtime
        /// from the database.
        /// </para>
        /// <para>
        /// The rule set name input parameter is required in the multi rule set
        /// mode. It'll be ignored in the single rule set mode. In single rule 
        /// set mode, specify an empty string for this argument.
        /// </para>
        /// </summary>
        /// <param name="ruleSetName">Specify an empty string in the single rule
        /// set mode.</param>
        [DrasaLin("List<string> GetAssertions(string ruleSetName)", "SVFunctionLibrary_SVRuleBasedSystem_GetAssertions")]
        public static List<string> GetAssertions(string ruleSetName)
        {
            if (ViewerTagManager.IsRunning)
            {
                // On a viewer client the list comes from the server client as returned, and this
                // method does not catch or log its errors.
                return AppClient.RuleBasedSystemClient.GetAssertions(ruleSetName);
            }

            if (RuleBasedSystemHelper.GetAssertionsEvent != null)
            {
                try
                {
                    // The handler's list is returned directly to the script, with no copy made
                    // here.
                    return RuleBasedSystemHelper.GetAssertionsEvent(ruleSetName);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(StringTable.SVRuleBasedSystem_Run_UnexpectedException, "GetAssertions", ex.Message);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, errorMessage);
                }
            }

            // Failure returns null, not an empty list. That covers a missing handler and a caught
            // exception. Callers must check for null before reading the list, and an empty list
            // means the read succeeded but found no assertions.
            return null;
        }

        
        #endregion
    }
}
