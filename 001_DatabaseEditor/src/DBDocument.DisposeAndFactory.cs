/*
 * This part of DBDocument maps header keys to property names without regard to case, lazily builds
 * the driver status, releases the resources the document owns and applies header key/value updates
 * through reflection. UpdateDocProperty resolves a key with GetHeaderPropertyInfo, converts the
 * text to that property's type, sets the property and reports whether its string form changed.
 * Dispose frees the logic objects, the connection and the queries, then sets a flag that makes any
 * later call return at once. DBDocumentFactory hands the editor framework new, empty DBDocument
 * instances.
 */
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using Kernel.Runtime;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace DatabaseEditor
{
    public partial class DBDocument : Editors.AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
    {
        static DBDocument()
        {
            // Keys compare ignoring case, so "Timeout" and "timeout" both resolve to
            // TimeOutString; a key not listed here yields no property.
            actionStringMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
                ["enable"] = "Enable",
                ["connectionitem"] = "ConnectionItem",
                ["action"] = "ActionString",
                ["retryinterval"] = "RetryIntervalString",
                ["timeout"] = "TimeOutString",
            };
            logicalFactory = new LogicalFactory();
        }

        private void InitStatus()
        {
            // A non-null driverStatus means an earlier call already built it, so the work runs at
            // most once.
            if (driverStatus != null)
                return;

            string str = "";

            // Status text comes from the channel file only when the file exists and the editor
            // opens it as a DBDocument; otherwise str stays empty.
            string tempChannelName = GetChannelName(true);
            if (File.Exists(tempChannelName))
            {
                Editors.IEditor ed = base.Editor;
                DBDocument doc = ed == null ? null : ed.CreateDocument(tempChannelName) as DBDocument;
                if (doc != null)
                {
                    str = doc.Status;
                }
            }

            if(string.IsNullOrEmpty(str))
            {
                // With no channel status and neither status value set, no DriverStatus is created,
                // so driverStatus stays null and the next call tries again.
                if(string.IsNullOrEmpty(statusRead) && string.IsNullOrEmpty(statusWriteValue))
                    return;
            }

            driverStatus = new DriverStatus();
            driverStatus.AddStatusTag(str, this);
        }

        protected override void Dispose(bool disposing)
        {
            // The flag is set at the end of the first call, so repeated disposal does nothing.
            if (isConnectionChecked)
                return;

            if (disposing)
            {
                dbFilePath = null;
                columnPrefix = null;
                columnSuffix = null;
                connectionString = null;
                EnableValue = null;
                varName = null;
                auxiliaryText = null;
                auxiliaryName = null;
                timeoutCounter = null;
                statusText = null;
                statusRead = null;
                statusWriteValue = null;

                if (enableLogic != null)
                {
                    enableLogic.Dispose();
                    enableLogic = null;
                }

                if (logicalCompiler != null)
                {
                    logicalCompiler.Dispose();
                    logicalCompiler = null;
                }

                if (connection != null)
                {
                    // Only an open connection is closed before it is disposed.
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                    connection = null;
                }

                if (queries != null)
                {
                    // Each query is disposed before the dictionary is emptied and dropped.
                    foreach (KeyValuePair<string, DBQuery> kvp in queries)
                        kvp.Value.Dispose();

                    queries.Clear();
                    queries = null;
                }
            }

            base.Dispose(disposing);
            isConnectionChecked = true;
        }

        public System.Reflection.PropertyInfo GetHeaderPropertyInfo(string name)
        {
            string pname;
            return actionStringMap.TryGetValue(name, out pname) ? this.GetType().GetProperty(pname) : null;
        }

        public override bool UpdateDocProperty(string key, string value)
        {
            PropertyInfo pi = GetHeaderPropertyInfo(key);
            if (pi == null)
                return false;

            Type type = pi.PropertyType;
            // Text that cannot convert, such as "abc" for an int property, throws here instead of
            // returning false.
            object val = System.Convert.ChangeType(value, type);
            if (val == null)
                return false;

            string current = pi.GetValue(this)?.ToString();
            pi.SetValue(this, val);
            // This compares string forms, so setting timeout to "30" when it already reads "30"
            // returns false.
            return current != pi.GetValue(this)?.ToString();
        }
        

        private void SaveDocument()
        {
            this.Save();
        }
    }

    public class DBDocumentFactory : Editors.IDocumentFactory
    {

        Editors.IDocument Editors.IDocumentFactory.Create()
        {
            return new DBDocument();
        }

        public Type DocumentType
        {
            get
            {
                return typeof(DBDocument);
            }
        }
    }


}
