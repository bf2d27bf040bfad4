/*
 * Rebuilds the OPC HDA document's serialized item list from three TagManager snapshots: plain
 * tags, dynamic vectors and dynamic vector members. An entry is kept only when the last '\' or '/'
 * segment of its CommUri.Group, upper-cased, equals the upper-cased document name and its
 * CommUri.Server equals the ServerType.OPC_HDA name. Every rebuild clears the list first, so the
 * list holds only what the current pass adds. The class also gives a remote PC name that falls
 * back to "localhost", and a hook that runs RefreshView2 on the UI thread.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Forms;

using Editors;
using Kernel.Tag;
using Kernel.Helpers;
using ConfigSuite;
using System.Xaml;


namespace OPCHDAClientEditor
{
    /// <summary>
    /// This class is used for Comunications tab Grid manipulation
    /// </summary>
    public partial class OPCHDAView : Grid, Editors.IView, System.ComponentModel.INotifyPropertyChanged, ICommunicationView
    {
        #region		Public properties

        private void ReloadTagsAndSerialization()
        {
            // All three snapshots are taken before the item list is cleared. Only the vector and
            // member results are null-checked below; allTags is enumerated directly.
            IList<DynamicVector> VectorsCollection = TagManager.RetrieveAllDynamicsTagsBeforeSerializing();
            var allDynamicsMembers = TagManager.RetrieveAllDynamicsMembersBeforeSerializing();
            var allTags = TagManager.RetrieveAllTagsBeforeSerializing();

            ((OPCHDADocument)Document).contract.OPCHDASerialization.ItemsList.Clear();

            //Proveniente do tag
            //Empresa/Servidor
            string company = "", server = "";
            ServerType commType;

            // A tag becomes an item only if it passes three checks in turn: the group matches the
            // document, the server matches OPC_HDA, and the comm element matches the tag's alias
            // or short name.
            foreach (ITag dataNode in allTags)
            {
                string commElement = StringLine.GetElement(dataNode.Comm.ValueString, 9, '-');
                // Keeps the text after the last '/'. "A/B/C" gives "C". With no '/', LastIndexOf
                // returns -1, so Remove(0, 0) keeps the whole name.
                string shortName = dataNode.Name.ValueString.Remove(0, dataNode.Name.ValueString.LastIndexOf('/') + 1);
                string nameAlias;

                // The alias is the partial path when there is one, otherwise the tag's AtomicName.
                if (string.IsNullOrEmpty(Paths.GetParcialPath(dataNode.Name.ValueString)))
                {
                    nameAlias = dataNode.AtomicName;
                }
                else
                {
                    nameAlias = Paths.GetParcialPath(dataNode.Name.ValueString);
                }

                // A group of "plant\srv1" becomes "PLANT\SRV1", then "SRV1" after the split below.
                company = dataNode.CommUri.Group.ToUpper();
                if (company.Contains("\\") || company.Contains("/"))
                {
                    string[] halvedNamed = company.Split('\\', '/');
                    company = halvedNamed[halvedNamed.Length - 1];
                }

                // Both sides are upper-cased with the current culture, so this match ignores case.
                if ((Document.FullNameDocument.ToUpper() == company))
                {
                    //Coleta tipo de comunicação
                    commType = ServerType.OPC_HDA;
                    // The comparison is exact and case-sensitive against the enum member's name.
                    if (commType.ToString() == dataNode.CommUri.Server)
                    {
                        // A comm element with a '.' may also match on the short name. One without
                        // a '.' must match the alias.
                        if (nameAlias.Equals(commElement, StringComparison.CurrentCultureIgnoreCase)
                            || (commElement.Contains(".") && shortName.Equals(commElement, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            string comPath = dataNode.Comm.ValueString;
                            OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties itemNew;

                            // The item's name follows the same rule as the match: AtomicName when
                            // there is no '.', the short name otherwise.
                            if (!commElement.Contains("."))
                            {
                                itemNew = new OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties(comPath, dataNode.AtomicName);
                            }
                            else
                            {
                                itemNew = new OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties(comPath, shortName);
                            }

                            ((OPCHDADocument)Document).contract.OPCHDASerialization.ItemsList.Add(itemNew);
                        }
                    }
                }
            }
                    
            if (VectorsCollection != null)
            {
                foreach (DynamicVector dataNode in VectorsCollection)
                {
                    //Coleta servidor
                    server = dataNode.CommUri.Group.ToUpper();
                    // Both branches split on either separator and keep the last segment, which is
                    // the same reduction used for tags.
                    if (server.Contains("/"))
                    {
                        string[] halvedNamed = server.Split('\\', '/');
                        server = halvedNamed[halvedNamed.Length - 1];
                    }
                    else if (server.Contains("\\"))
                    {
                        string[] halvedNamed = server.Split('\\', '/');
                        server = halvedNamed[halvedNamed.Length - 1];
                    }

                    if (Document.FullNameDocument.ToUpper() == server)
                    {
                        //Coleta tipo de comunicação
                        commType = ServerType.OPC_HDA;
                        if (commType.ToString() == dataNode.CommUri.Server)
                        {
                            // Vectors are added after the server and group checks alone; no
                            // comm-element check applies here.
                            OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties itemNew = new OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties(dataNode.Comm, dataNode.AtomicName);

                            ((OPCHDADocument)Document).contract.OPCHDASerialization.ItemsList.Add(itemNew);
                        }
                    }
                }
            }

            if (allDynamicsMembers != null)
            {
                foreach (var item in allDynamicsMembers)
                {
                    //Empresa/Servidor
                    server = item.CommUri.Group.ToUpper();
                    if (server.Contains("/"))
                    {
                        string[] halvedNamed = server.Split('\\', '/');
                        server = halvedNamed[halvedNamed.Length - 1];
                    }
                    else if (server.Contains("\\"))
                    {
                        string[] halvedNamed = server.Split('\\', '/');
                        server = halvedNamed[halvedNamed.Length - 1];
                    }

                    if (Document.FullNameDocument.ToUpper() == server)
                    {
                        //Coleta tipo de comunicação
                        commType = ServerType.OPC_HDA;
                        if (commType.ToString() == item.CommUri.Server)
                        {
                            // A member's item is named after its vector's full name from
                            // TagManager, not after the member's own name.
                            var vectorName = TagManager.GetVectorFullName(item);
                            OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties itemNew = new OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties(item.Comm, vectorName);
                            ((OPCHDADocument)Document).contract.OPCHDASerialization.ItemsList.Add(itemNew);
                        }
                    }
                }
            }
        }
        
        public string SavedRemotePC
        {
            // Only an empty string falls back to "localhost". A null enableControlTag is not equal
            // to "", so null is returned.
            get { return (enableControlTag != "") ? enableControlTag : "localhost"; }
        }

        /// <summary>
        /// The string argument is ignored. Invoke is synchronous, so the caller waits until
        /// RefreshView2 has run on the dispatcher thread.
        /// </summary>
        void InvokeOnDispatcher(string NotUsed)
        {
            base.Dispatcher.Invoke(new Action(RefreshView2));
        }
        #endregion
    }
}
