/*
 * Keeps a database document's connection string in step with its selected database file, and
 * manages the document's named queries and status texts. UpdateConnectionString rewrites the Data
 * Source part of ConnectionString from DBFilePath according to SelectedSource, while
 * ConnectionStringIsCorrect only checks for a match without changing anything. Queries live in the
 * shared _queries dictionary keyed by name. AddQuery and RenameQuery hook each query to
 * OnQueryPropertyChanged, so edits to a query mark the document dirty except during undo/redo.
 * Setters wrap each change in SetChanging/SetChanged, and after deserialization every stored query
 * is handed this document again through SetDoc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using Editors;
using Kernel;
using System.Windows;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using WPFHelpers.Utils;

namespace DatabaseEditor
{
    public partial class DBDocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
    {
        /// <summary>
        /// Returns true when ConnectionString already names DBFilePath or has just been rewritten
        /// to it. Returns false when no entry could be updated, when an AttachDbFileName entry is
        /// present, or when SelectedSource is neither Access nor SqlServerFile.
        /// </summary>
        public bool UpdateConnectionString()
        {
            string selectedItem = DBFilePath;
            bool hasFilepath = false;

            int i;
            // Entries are split on every ';' and matched by the exact, case-sensitive prefix "Data
            // Source=", so a quoted value containing ';' is cut apart and a key written with a
            // leading space is not recognised.
            string[] items = ConnectionString.Split(';');
            string toRet = "";

            if (SelectedSource == DBSource.Access)
            {
                bool changed = false;

                for (i = 0; i < items.Length; i++)
                {
                    if (items[i].StartsWith("Data Source="))
                    {
                        // The comparison uses DBFilePath as stored, with quotes stripped. With a
                        // relative path such as db\a.mdb, an entry like "C:\proj\db\a.mdb" never
                        // matches, so it is rewritten on every call.
                        if (items[i].Replace("Data Source=", "").Replace("\"", "").Trim().Equals(selectedItem))
                        {
                            // No Change.
                            return true;
                        }
                        else
                        {
                            // For a relative path, the written value is resolved against Folder.
                            // An empty path is written as-is, giving Data Source="".
                            toRet = ((!IsRelativePath) || (string.IsNullOrEmpty(selectedItem))) ? selectedItem : Paths.GetPathAbsolutFromProjectPath(selectedItem, Folder);
                            items[i] = "Data Source=\"" + toRet + "\"";
                            changed = true;
                        }
                    }
                }

                // An Access string with no Data Source entry is left untouched and reported as not
                // updated.
                if (!changed)
                {
                    return false;
                }

                toRet = "";
                for (i = 0; i < items.Length; i++)
                {
                    // The entries are re-joined without a separator after the last one. A trailing
                    // ';' in the original splits into an empty last item, so "A=1;" comes back as
                    // "A=1;".
                    toRet += items[i] + ((i == items.Length - 1) ? "" : ";");
                }

                if (ConnectionString != toRet)
                {
                    ConnectionString = toRet;
                    return true;
                }
            }
            else if (SelectedSource == DBSource.SqlServerFile)
            {
                if (!string.IsNullOrEmpty(selectedItem))
                {
                    hasFilepath = true;
                    // For SQL Server files, the selected path is always resolved against Folder,
                    // whatever IsRelativePath says.
                    selectedItem = Paths.GetPathAbsolutFromProjectPath(selectedItem, Folder);
                }

                bool changed = false;
                for (i = 0; i < items.Length; i++)
                {
                    if (items[i].StartsWith("Data Source="))
                    {
                        string address = items[i].Replace("Data Source=", "").Replace("\"", "").Trim();

                        // A Data Source ending in .mdf counts as a file reference. When it differs
                        // from the selected file it is replaced, and the loop stops, so later
                        // entries are not examined.
                        if (hasFilepath && address.EndsWith(".mdf"))
                        {
                            if (address.Equals(selectedItem))
                            {
                                // NO CHANGE
                                return true;
                            }
                            else
                            {
                                items[i] = "Data Source=\"" + selectedItem + "\"";
                                changed = true;
                                break;
                            }
                        }
                        else if (!hasFilepath && !address.EndsWith(".mdf"))
                        {
                            // NO CHANGE
                            return true;
                        }
                        else if (address.EndsWith(".mdf"))
                        {
                            // remove this mdf
                            continue;
                        }
                        else
                        {
                            if (!hasFilepath)
                            {
                                toRet += items[i] + ";";
                            }

                            // This branch is reached only when a file is selected and the Data
                            // Source is a server address, so that address is replaced by the file
                            // path.
                            items[i] = "Data Source=\"" + selectedItem + "\"";
                            changed = true;
                        }
                    }
                    else if(items[i].StartsWith("AttachDbFileName="))
                    {
                        // An existing AttachDbFileName entry stops the update at once, whatever
                        // DBFilePath holds.
                        return false;
                    }
                }

                if (hasFilepath && !changed)
                {
                    // Reached when a file is selected but the loop found no Data Source entry to
                    // change. The new string is whatever toRet gathered in the loop, followed by
                    // this single entry.
                    toRet += "AttachDbFileName=\"" + selectedItem + "\"";

                    if (toRet != ConnectionString)
                    {
                        ConnectionString = toRet;
                        return true;
                    }
                }
                else
                {
                    for (i = 0; i < items.Length; i++)
                    {
                        toRet += items[i] + ((i == items.Length - 1) ? "" : ";");
                    }

                    if (ConnectionString != toRet)
                    {
                        ConnectionString = toRet;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only the first Data Source entry decides the result, compared with DBFilePath exactly as
        /// stored.
        /// </summary>
        public bool ConnectionStringIsCorrect
        {
            get
            {
                string selectedItem = DBFilePath;
                string[] items = ConnectionString.Split(';');

                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].StartsWith("Data Source="))
                    {
                        if (items[i].Replace("Data Source=", "").Replace("\"", "").Trim().Equals(selectedItem))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                if (IsRelativePath)
                {
                    selectedItem = Paths.GetPathAbsolutFromProjectPath(selectedItem, Folder);

                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].StartsWith("Data Source="))
                        {
                            if (items[i].Replace("Data Source=", "").Replace("\"", "").Trim().Equals(selectedItem))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }

                return false;
            }
        }

        public System.Windows.Visibility RelativePathVisibility
        {
            get
            {
                // The relative-path option appears only for Access or SQL Server file sources, and
                // only when the connection string contains the substring "Data Source"
                // (case-sensitive).
                if (SelectedSource == DBSource.Access)
                {
                    if ((string.IsNullOrEmpty(ConnectionString)) || (!ConnectionString.Contains("Data Source")))
                        return System.Windows.Visibility.Hidden;

                    return System.Windows.Visibility.Visible;
                }
                else if (SelectedSource == DBSource.SqlServerFile)
                {
                    if ((string.IsNullOrEmpty(ConnectionString)) || (!ConnectionString.Contains("Data Source")))
                        return System.Windows.Visibility.Hidden;

                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Hidden;
            }
        }

        public bool IsRelativePath
        {
            get { return relativePath; }
            set
            {
                if (relativePath == value)
                    return;

                // During undo/redo the begin/end property events are skipped, so the replayed
                // change does not open a new undo step.
                if (!_isUndoRedo)
                    Events.RaiseBeginPropertiesChanged(true);

                this.SetChanging("RelativePath");
                relativePath = value;
                // DBFilePath is converted between relative and absolute form against Folder, so it
                // keeps pointing at the same file after the mode flips.
                DBFilePath = Paths.ChangePathMode(DBFilePath, this.Folder, relativePath);

                if (_isUndoRedo)
                    return;

                Events.RaiseEndPropertiesChanged(true);

                this.SetChanged("IsRelativePath");
            }
        }

        public Dictionary<string, DBQuery> Queries
        {
            get
            {
                // The live dictionary is returned. Changes made through it bypass change
                // notifications and the query property handler.
                return _queries;
            }
        }

        public DBQuery[] QueriesForCombo
        {
            get
            {
                // A new array is built on each call, in the dictionary's enumeration order.
                return _queries.Values.ToArray();
            }
        }

        /// <summary>
        /// Replaces the current queries with clones of the given ones; a null argument leaves them
        /// unchanged. The clones are not hooked to OnQueryPropertyChanged and no change
        /// notification is raised. A null value in the source would throw at Clone.
        /// </summary>
        public void CopyQueries(Dictionary<string, DBQuery> queries)
        {
            if (queries == null)
                return;

            if (_queries == null)
                _queries = new Dictionary<string, DBQuery>();
            else
            {
                _queries.Clear();
            }

            foreach (var kv in queries)
            {
                string name = kv.Key;
                DBQuery q = kv.Value.Clone();
                _queries.Add(name, q);
            }
        }


        public void AddQuery(DBQuery q)
        {
            // A query whose name is already taken is ignored and the existing entry stays. The
            // combo notification is still raised either way.
            if (!_queries.ContainsKey(q.Name))
            {
                _queries.Add(q.Name, q);

                q.RegisterOnPropertyChanged(OnQueryPropertyChanged);

                this.SetChanged("Queries");
            }

            this.SetChanged("QueriesForCombo");
        }

        public void RenameQuery(DBQuery q, string nome)
        {
            // The entry under the old name, if the caller has not removed it already, is replaced
            // by one under the new name; a name already in use leaves the query as it is.
            // Registration repeats on every rename.
            if (!_queries.ContainsKey(nome))
            {
                _queries.Remove(q.Name);
                // The name is set before re-adding, so the key always equals q.Name, which
                // RemoveQuery relies on for lookup.
                q.Name = nome;

                _queries.Add(nome, q);

                q.RegisterOnPropertyChanged(OnQueryPropertyChanged);

                this.SetChanged("Queries");
            }

            this.SetChanged("QueriesForCombo");
        }

        private void OnQueryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes applied while replaying undo/redo do not flag the document as dirty.
            if (_isUndoRedo)
                return;

            IsDirty = true;
        }

        /// <summary>
        /// Looks the query up by its current name. A null query is ignored, and an unknown name
        /// only shows the DBSelectQuery message to the user.
        /// </summary>
        public void RemoveQuery(DBQuery q)
        {
            if (q == null)
                return;

            if (_queries.ContainsKey(q.Name))
            {
                _queries.Remove(q.Name);
                this.SetChanged("Queries");
                this.SetChanged("QueriesForCombo");
            }
            else
            {
                WPFHelpers.MockHelper.Mock.notification.Show(WPFHelpers.MockHelper.Mock.MainWindow, StringTable.DBSelectQuery);
            }
        }

        public override string BrowseItem(Window parent, string item)
        {
            DBItemBrowser dbb = new DBItemBrowser(this, item);

            // The shared notification helper needs its owner and window set before
            // GenericShowDialog is called.
            WPFHelpers.MockHelper.Mock.notification.genericWOwner = parent;
            WPFHelpers.MockHelper.Mock.notification.genericWindow = dbb;
            dbb.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var res = WPFHelpers.MockHelper.Mock.notification.GenericShowDialog();

            // Only a confirmed dialog returns the chosen item. Cancelling or closing returns the
            // item passed in.
            if (res == true)
                return WPFHelpers.MockHelper.Mock.notification.Item;
                
            return item;
        }

        /// <summary>
        /// Runs after deserialization, so each restored query gets its document reference back.
        /// </summary>
        [OnDeserialized]
        private void RestoreQueriesOnDeserialized(StreamingContext context)
        {
            if (_queries != null)
            {
                foreach (DBQuery q in _queries.Values)
                {
                    q.SetDoc(this);
                }
            }
        }

        public string Status
        {
            get
            {
                // A null backing field is reported as an empty string. The setter below skips
                // notifications when the value is unchanged.
                if (statusText != null)
                    return statusText;
                return "";
            }
            set
            {
                if (statusText == value)
                    return;

                this.SetChanging("Status");
                statusText = value;
                this.SetChanged("Status");
            }
        }

        public string StatusRead
        {
            get
            {
                // Same null-to-empty and unchanged-value rules as Status.
                if (statusRead != null)
                    return statusRead;
                return "";
            }
            set
            {
                if (statusRead == value)
                    return;

                this.SetChanging("StatusRead");
                statusRead = value;
                this.SetChanged("StatusRead");
            }
        }
    }
}
