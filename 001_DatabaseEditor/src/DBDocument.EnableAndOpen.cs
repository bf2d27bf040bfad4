/*
 * Handles the document's enable expression and the opening of its database connection.
 * LoadSaveExpression caches an Enable value of TRUE or FALSE as a constant; any other value is
 * compiled through BuildDll and subscribed to the engine. EvaluateEnable then reads the cached
 * constant first and otherwise the expression's last result. OpenConnection reuses a connection
 * that is open and not dirty, and otherwise rebuilds it from Provider and connectionString. It
 * sets the status tag to 1 while opening, 0 on success and -1 on failure, and a TimeoutCounter
 * gates further attempts after a failure.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Engine;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Data;
using System.Data.Common;

namespace DatabaseEditor
{
    public partial class DBDocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
    {
        #region Public Properties

        #region Source Code Builder

        #region StatusWrite
        /// <summary>
        /// Reads null as an empty string and raises the change notifications only when the value
        /// really differs.
        /// </summary>
        public string StatusWrite { get => statusWriteValue == null ? "" : statusWriteValue; set { if (statusWriteValue != value) { base.SetChanging("StatusWrite"); statusWriteValue = value; base.SetChanged("StatusWrite"); } } }
        #endregion

        private void RefreshEnableLogic()
        {
            // Once isConnectionChecked is set, the expression is neither created nor updated here.
            if (isConnectionChecked)
                return;

            if (enableLogic == null)
                enableLogic = logicalFactory.CreateExpr(Paths.ReturnCompiledGroupName(FullName, this.Editor?.DocDirectory) + "_Enable", false);

            // Boolean literals are lowercased, so "True" becomes "true"; any other text is passed
            // through unchanged.
            if (bool.TryParse(Enable, out bool res))
                enableLogic.SourceCode = this.Enable.ToLower();
            else
                enableLogic.SourceCode = this.Enable;
        }
        #endregion
        public ILogicalExpr EnableLogic => enableLogic;
        #endregion

        public void LoadSaveExpression(IEngine eng, bool activate)
        {
            // Uppercasing lets "true", "True" and "TRUE" all take the constant branch.
            string to = this.EnableValue.ToUpper();


            switch (to)
            {
                case "TRUE":
                case "FALSE":
                    this.cachedEnableResult = new bool?(to == "TRUE");
                    // With no expression left, EnableChanged returns at once and EvaluateEnable
                    // uses only the cached value.
                    this.enableLogic = null;
                    return;
                default:
                    this.cachedEnableResult = null;
                    this.BuildDll(true);
                    // The expression can still be null after BuildDll, so it is subscribed only
                    // when it exists.
                    if (enableLogic != null)
                        enableLogic.Subscribe(eng, this, 0, activate);
                    return;
            }
        }
        #region Public Method

        public bool EvaluateEnable()
        {
            try
            {
                // A cached constant takes precedence over any expression result, and with neither
                // present the document counts as disabled.
                if (cachedEnableResult != null)
                    return cachedEnableResult.Value;
                else if (enableLogic != null)
                    return enableLogic.LastResultBool;
                else
                    return false;
            }
            catch (ExprNotExecutedExpection)
            {
                // Reached when the expression has not run yet; it is executed once here, and any
                // failure is logged and treated as disabled.
                try
                {
                    enableLogic.Execute(null);
                    return enableLogic.LastResultBool;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(StringTable.History_EnableExpr_Error, this.FullNameDocument, ex, this.GetEditorReference()));
                    return false;
                }
            }
        }

        public void EnableChanged()
        {
            if (enableLogic == null)
                return;
            // Re-executes only when the expression is subscribed to an engine.
            if (enableLogic.IsSubscribed)
                enableLogic.Execute<bool>(null);
        }

        /// <summary>
        /// Check if the connection is open.
        /// </summary>
        private bool IsConnectionOpen()
        {
            if (connection != null)
                return connection.State == ConnectionState.Open;
            return false;
        }

        /// <summary>
        /// Open a connection to the database.
        /// </summary>
        public bool OpenConnection()
        {
            if (string.IsNullOrEmpty(connectionString))
                return false;

            // A dirty flag forces a reconnect even while the connection is open.
            if (IsConnectionOpen() && !isConnectionDirty)
                return true;

            // Outside runtime, once isInitialized is set (a failed open sets it), no further
            // attempts are made.
            if (!Program.IsRuntime && isInitialized)
                return false;

            // The counter is created on the first attempt. Once it reports timed out, calls return
            // false without trying until a success clears it.
            if (timeoutCounter == null)
                timeoutCounter = new TimeoutCounter(RetryInterval2, false);
            else if (timeoutCounter.IsTimedOut)
                return false;

            try
            {
                // Any existing connection is closed before it is replaced.
                if (connection != null)
                    CloseConnection(false);

                UpdateStatusTag(1, 0);

                connection = DataProvider.GetDbConnection(Provider, connectionString);

                if (connection != null)
                    connection.Open();

                isBusy = true;

                isConnectionDirty = false;

                UpdateStatusTag(0, 0);

                timeoutCounter = null;

                return true;
            }
            catch (Exception ex)
            {
                // The connection string is masked before it is logged.
                string text = string.Format(StringTable.DatabaseError_Open, MaskConnectionString(this.connectionString), ex.Message);
                if (Program.IsRuntime)
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Database, text);
                else
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, text);
                    isInitialized = true;
                }
                UpdateStatusTag(-1, 0);
                return false;
            }
        }

        private static string MaskConnectionString(string value)
        {
            try
            {
                // Keys in DbConnectionStringBuilder match case-insensitively, so "pwd=x" also
                // becomes "*****".
                var builder = new DbConnectionStringBuilder { ConnectionString = value };
                foreach (string key in new[] { "Password", "Pwd" })
                    if (builder.ContainsKey(key))
                        builder[key] = "*****";
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // A string the builder cannot parse is logged as empty instead of being shown
                // unmasked.
                return string.Empty;
            }
        }

        #endregion
    }
}
