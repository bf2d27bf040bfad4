/*
 * Keeps one OPC UA server connection and the groups built from documents, keyed by a compiled
 * group name derived from each document's path and directory. AddGroup creates or reuses an
 * OPCUAGroup and registers an inactive group for it on the server, so Server must be assigned
 * first. Subscribe then switches every group on or off, and switching off also removes all groups,
 * stops the timer and disconnects. CheckServer connects a fresh server when the current one is not
 * running, and RestoreServer then re-adds every group and its items to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Threading;
using Editors;
using OPCUAClientEditor;
using Kernel.Logic;
using OPC;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OPCUAClientEngine
{
    /// <summary>
    /// This class takes all von the importaint OPC-Server tasks.
    /// </summary>
    public class OPCUAServer : IDisposable
    {
        /// <summary>
        /// Keyed by Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory); AddGroup,
        /// RemoveGroup, ContainsGroup and GetGroup all build the same key, so one document maps to
        /// at most one group.
        /// </summary>
        private Dictionary<string, OPCUAGroup> opcGroups;
        /// <summary>
        /// Holds the activate flag of the last Subscribe call.
        /// </summary>
        private bool serverActive;
        private Timer timer;
        private OPCDA.NET.OpcServer server;
        /// <summary>
        /// Kept exactly as passed to the constructor; ServerName adds the "ua:" prefix when
        /// connecting, while group subscriptions receive this raw value.
        /// </summary>
        private string opcServerName;        

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public OPCUAServer(string serverName)
        {
            opcGroups = new Dictionary<string, OPCUAGroup>();
            opcServerName = serverName;
        }

        /// <summary>
        /// Returns the Name of the OPC-Server
        /// </summary>
        public string ServerName
        {
            get
            {
                // Lowering makes the prefix check case-insensitive: "UA:MyServer" is returned
                // unchanged with its case, and "MyServer" becomes "ua:MyServer".
                if (opcServerName.ToLower().StartsWith("ua:"))
                    return opcServerName;
                return "ua:" + opcServerName;
            }
        }

        /// <summary>
        /// Returns the OPC-Server instance
        /// </summary>
        public OPCDA.NET.OpcServer Server
        {
            get
            {
                return server;
            }
            set
            {
                // The same instance returns early, and a new one only replaces the field, so
                // groups already holding the old instance keep it until AddGroup runs again.
                if (server == value)
                    return;
                server = value;
            }
        }

        /// <summary>
        /// Restores the server
        /// </summary>
        public void RestoreServer()
        {
            // Check if we have groups 
            if (this.opcGroups.Count == 0)
                return;

            // try to create the items
            try
            {
                //Lock to server
                lock (this.server)
                {
                    // first all groups
                    foreach (OPCUAGroup group in this.opcGroups.Values.ToList<OPCUAGroup>())
                    {
                        // Recreate the group on the server
                        this.AddGroup(group.Doc);

                        // Delete all items
                        group.ClearItemsInfo();

                        // Add all items
                        foreach (OPCUAItem item in group.Items.ToList<OPCUAItem>())
                            group.Add(item, false);

                        // Activate the group
                        group.Subscribe(this.opcServerName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null server rejected by the lock, ends the whole
                // restore, so the groups after the failing one stay unrecreated until the next
                // restore.
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Engine, ex);
            }
        }

        /// <summary>
        /// Subscribes or unsubscribes all groups
        /// </summary>
        /// <param name="eng">Engine</param>
        /// <param name="activate">Activate or deactivate</param>
        public void Subscribe(Kernel.Engine.IEngine eng, bool activate)
        {
            // Create send requests for all opc servers
            foreach (OPCUAGroup group in this.opcGroups.Values)
            {
                // Runs for both activate and deactivate, before any teardown, so the groups
                // unsubscribe while they still hold their server group.
                group.Subscribe(eng, this.opcServerName, activate);
            }

            // Close connection for offline project
            if (activate == false && this.Server != null)
            {
                // Remove all groups
                while (this.opcGroups.Values.Count > 0)
                    this.RemoveGroup(this.opcGroups.Values.ElementAt(0).Doc);

                // Stop the check server timer
                if (this.timer != null)
                {
                    // The timer is stopped before the disconnect, so no CheckServer run starts on
                    // a server that is being torn down.
                    this.timer.Dispose();
                    this.timer = null;
                }

                if (server != null)
                    server.Disconnect();

                // With the server now null, a later AddGroup fails inside its try and returns
                // false until Server is assigned again.
                server = null;
            }

            // Set last, after any teardown has finished.
            serverActive = activate;
        }

        /// <summary>
        /// Adds a group
        /// </summary>
        /// <param name="doc">Doc</param>
        /// <returns>Add sucessfull</returns>
        public bool AddGroup(OPCUAClientEditor.OPCUADocument doc)
        {
            // Get the group name
            string name = Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);

            // Stays true unless something in the try throws; no return code is checked here.
            bool iRet = true;
            try
            {
                // An existing entry is reused rather than replaced, which lets RestoreServer call
                // this for known documents and only attach a new server group.
                OPCUAGroup opcGroup = null;

                // If Group already exist we dont need to create a new one
                if (!opcGroups.ContainsKey(name))
                {
                    // Create the group
                    opcGroup = new OPCUAGroup(doc);

                    // Add group
                    opcGroups.Add(name, opcGroup);
                }
                else
                {
                    // Get the group
                    opcGroup = opcGroups[name];
                }                

                // Create the group
                // 200 ms reques interval
                int updateRate = 200;
                // Indexed for order
                int index = opcGroups.Count - 1;


                // The group holds the server
                opcGroup.Server = server;
                // Dereferences server, so a missing server throws here and the catch returns
                // false. The index passed below is Count - 1 after any insert: with two groups
                // stored, a new third one gets index 2, and a reused group also gets the last
                // index.
                server.ErrorsAsExecptions = true;

                // Add the group to the server, inactive until subscribed
                OPCDA.NET.OpcGroup group = server.AddGroup(name, true, updateRate, index);
                // Registered inactive; only Subscribe turns the group on.
                group.Active = false;
                // Attaching the new server group replaces any earlier one held by a reused group.
                opcGroup.Group = group;
            }
            catch (Exception ex)
            {
                iRet = false;

                // Interrupt and abort still return false, but only other errors are logged as a
                // failed server registration.
                if (!(ex is ThreadInterruptedException || ex is ThreadAbortException))
                {
                    // The message is built from the raw server name and the fixed client label.
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OPCUAClient, string.Format(StringTable.OPCDA_ServerNotRegister, opcServerName, "OPC UA Client"), ex);
                }
            }

            return iRet;
        }

        /// <summary>
        /// Removes a group
        /// </summary>
        /// <param name="doc">Doc of the group</param>
        public void RemoveGroup(OPCUAClientEditor.OPCUADocument doc)
        {            
            // Get the group name
            string name = Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);

            // Find group
            OPCUAGroup opcGroup = this.GetGroup(name);
            // An unknown document does nothing, because GetGroup returns null for a missing key.
            if (opcGroup != null)
            {
                // If there is a group
                if (opcGroup.Group != null)
                {
                    // deactivate the group
                    opcGroup.Group.Active = false;

                    // remove the group
                    this.server.RemoveGroup(opcGroup.Group, true);
                }

                // Remove the group from the group list
                opcGroups.Remove(opcGroup.Name);

                // Remove group
                opcGroup.Group = null;
                // Detaching the group and the server leaves the removed OPCUAGroup with no link to
                // the connection.
                opcGroup.Server = null;
            }
        }

        /// <summary>
        /// Returns if group contains
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>Contains the group</returns>
        public bool ContainsGroup(OPCUAClientEditor.OPCUADocument doc)
        {
            // Get the group name
            string name = Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
            // Only the key is checked; it says nothing about whether the group has a live server
            // group.
            return opcGroups.ContainsKey(name);
        }

        /// <summary>
        /// Returns the group for a document
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>The existing group</returns>
        public OPCUAGroup GetGroup(OPCUAClientEditor.OPCUADocument doc)
        {
            // Get the group name
            string name = Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
            // Same key as AddGroup, so the lookup hits only a group added for this exact path and
            // directory.
            return this.GetGroup(name);
        }

        /// <summary>
        /// Returns the group for name
        /// </summary>
        /// <param name="groupName">Group name</param>
        /// <returns>The existing group</returns>
        public OPCUAGroup GetGroup(string groupName)
        {
            // A missing name yields null instead of a KeyNotFoundException, and RemoveGroup relies
            // on that.
            if (this.opcGroups.ContainsKey(groupName))
                return this.opcGroups[groupName];

            return null;
        }
        #region Hilfsmethoden

        /// <summary>
        /// Checks the server and reconnects
        /// </summary>
        /// <param name="i">Document</param>
        private void CheckServer(object i)
        {
            // Filled by GetStatus; the out parameter only exists to read the server state.
            OPCDA.SERVERSTATUS status;

            // Every exception is swallowed here, including a bad state object, a failed status
            // read or a failed connect, so the next run simply tries again.
            try
            {
                // Only if the logic is active
                if (!((OPCUAClientEditor.OPCUADocument)i).EnableLogic.Execute<bool>(null))
                    return;

                // Get the status
                this.server.GetStatus(out status);

                // Nothing to do while the server is running
                if (status.eServerState == OPCDA.OpcServerState.Running)
                    return;

                // Create server
                OPCDA.NET.OpcServer.UaAppConfigFileAutoCreate = "Runtime";
                // The old instance is replaced without a disconnect; groups keep pointing at it
                // until RestoreServer calls AddGroup, which assigns the new one.
                this.server = new OPCDA.NET.OpcServer();

                // Select the connection mode
                this.server.UaAccessWithoutSecurityPreferred = true;

                // Connect
                int ret = this.server.Connect(this.ServerName);

                // A failed connect result is thrown so that control reaches the silent catch and
                // RestoreServer is skipped.
                if (HRESULTS.Failed(ret))
                    throw new OPCException(ret);

                // Restore all groups
                RestoreServer();
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Disposes the instance
        /// </summary>
        public void Dispose()
        {
            // Dispose only drops the server reference without disconnecting; Subscribe with false
            // is what calls Disconnect.
            if (this.timer != null)
                this.timer.Dispose();

            this.timer = null;
            this.server = null;

            if (this.opcGroups != null)
            {
                // Every group is disposed before the map is cleared, so none is left undisposed.
                foreach (var item in this.opcGroups.Values)
                    item.Dispose();
                this.opcGroups.Clear();                
            }

            // After Dispose the map is null, so any later group method on this instance throws.
            this.opcGroups = null;
            this.opcServerName = null;
        }
        #endregion

    }
}
