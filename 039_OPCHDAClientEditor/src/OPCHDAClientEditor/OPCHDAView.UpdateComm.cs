/*
 * Pushes the OPC HDA settings of one edited item into the communication data of the tag it names,
 * and builds the URI that encodes those settings. UpdateComm resolves the tag through its manager.
 * It writes the URI from CreateCommUri onto either a plain tag or, when the manager returns a
 * dummy, onto the dynamic vector itself. It then queues the manager in managersToSave and the tag
 * in tagsToUpdateView, which the view shares with its other code. When the item carries an old
 * tag, RemoveComm runs last, after the new binding is written.
 */
#pragma warning disable 1591

namespace OPCHDAClientEditor {
    
    
    /// <summary>
    /// OPCHDAView
    /// </summary>
    public partial class OPCHDAView : System.Windows.Controls.Grid, Editors.IView, Editors.ISelectable, System.IDisposable, Editors.ICommunicationView, System.ComponentModel.INotifyPropertyChanged {

        public void UpdateComm(OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties oItem)
        {
            // An item with no tag is ignored: nothing is queued and managersToSave is not created.
            if (string.IsNullOrEmpty(oItem.Tag))
            {
                return;
            }
            // Created lazily on first use and keyed by manager name, so each manager is queued
            // once however many items point at it.
            if (managersToSave == null)
            {
                managersToSave = new System.Collections.Generic.Dictionary<string, Kernel.Tag.TagManager>();
            }
            // Only the first match of the enumerator is used; if it finds nothing, the method just
            // disposes it and returns.
            Kernel.Tag.GeneralTagEnumerator tagEnum = new Kernel.Tag.GeneralTagEnumerator(string.Concat("@", oItem.Tag), null);
            if (tagEnum.MoveNext())
            {
                Kernel.Tag.TagManager man = Kernel.Tag.TagManager.GetManagerFromTagName(tagEnum.Current.MainTag);
                if (man != null)
                {
                    // Any exception inside this block is caught and ignored, so the caller gets no
                    // signal and steps already done stay in place.
                    try
                    {
                        // Locking the manager keeps other lockers out while a tag's communication
                        // fields are rewritten in several separate assignments.
                        lock (man)
                        {
                            // An empty URI whose Uri value is used below to clear bindings on
                            // vector elements and parent vectors.
                            Kernel.Helpers.ICommURI item = new Kernel.Helpers.CommURI("");
                            object tagAttr = tagEnum.FindTag(tagEnum.Current);
                            // A fixed vector named without an index is bound through its first
                            // element, so 'Levels' becomes 'Levels[0]', and oItem.Tag is changed
                            // for the caller too. Dynamic vectors and indexed names keep the name
                            // as given.
                            if (tagAttr is Kernel.Tag.Vector1Dim && !(tagAttr is Kernel.Tag.DynamicVector) && !oItem.Tag.EndsWith("]"))
                            {
                                oItem.Tag = string.Concat(oItem.Tag, "[0]");
                            }
                            Kernel.Tag.ITag v = man.GetTag(oItem.Tag, false);
                            // A dummy result means no real tag exists under that name. Only the
                            // dynamic vector case is bound then; other dummies get no binding but
                            // still reach the OldTag step.
                            if (Kernel.Tag.TagManager.IsDummyTag(v))
                            {
                                Kernel.Tag.DynamicVector tRef = tagAttr as Kernel.Tag.DynamicVector;
                                if (tRef != null)
                                {
                                    // When the elements are tags themselves, each element's own
                                    // binding is cleared so that only the vector as a whole
                                    // carries the HDA URI.
                                    if (tRef.getSample() is Kernel.Tag.ITag)
                                    {
                                        for (int idx = 0; idx < tRef.Count; idx++)
                                        {
                                            ((Kernel.Tag.ITag)(object)(((Kernel.Tag.Vector1Dim)(tRef))[idx])).Comm.Value = "";
                                            ((Kernel.Tag.ITag)(object)(((Kernel.Tag.Vector1Dim)(tRef))[idx])).CommUri.Uri = item.Uri;
                                        }
                                    }
                                    Kernel.Helpers.ICommURI val = CreateCommUri(oItem);
                                    tRef.CommUri.Server = val.Server;
                                    tRef.CommUri.Group = val.Group;
                                    tRef.CommUri.Item = val.Item;
                                    tRef.Comm = val.Uri;
                                    if (!managersToSave.ContainsKey(man.Name))
                                    {
                                        managersToSave.Add(man.Name, man);
                                    }
                                    // A vector that is already queued keeps a single entry.
                                    tagsToUpdateView[tRef] = null;
                                }
                            }
                            else
                            {
                                // Binding one element, e.g. 'Buf[3]', clears any binding on the
                                // parent 'Buf' when it is a dynamic vector, the reverse of the
                                // element clearing above.
                                if (oItem.Tag.EndsWith("]"))
                                {
                                    string tagName = oItem.Tag.Substring(0, oItem.Tag.LastIndexOf("["));
                                    Kernel.Tag.GeneralTagEnumerator tagEnumChild = new Kernel.Tag.GeneralTagEnumerator(string.Concat("@", tagName), null);
                                    if (tagEnumChild.MoveNext())
                                    {
                                        Kernel.Tag.ITypeString tagChild = tagEnumChild.FindTag(tagEnumChild.Current);
                                        Kernel.Tag.DynamicVector childVector = (object)tagChild as Kernel.Tag.DynamicVector;
                                        if (childVector != null)
                                        {
                                            childVector.Comm = "";
                                            childVector.CommUri.Uri = item.Uri;
                                        }
                                    }
                                    tagEnumChild.Dispose();
                                }
                                Kernel.Helpers.ICommURI commURI = CreateCommUri(oItem);
                                v.CommUri.Server = commURI.Server;
                                v.CommUri.Group = commURI.Group;
                                v.CommUri.Item = commURI.Item;
                                v.Comm.Value = commURI.Uri;
                                tagsToUpdateView[v] = null;
                                if (!managersToSave.ContainsKey(man.Name))
                                {
                                    managersToSave.Add(man.Name, man);
                                }
                            }
                            item.Dispose();
                            // The previous tag is handed to RemoveComm only after the new binding
                            // has been written and queued.
                            if (!string.IsNullOrEmpty(oItem.OldTag))
                            {
                                RemoveComm(oItem);
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            tagEnum.Dispose();
        }

        /// <summary>
        /// Builds the HDA URI for an item from three parts: the server type, a group taken from the
        /// document path, and an item line packing all read settings.
        /// </summary>
        private Kernel.Helpers.ICommURI CreateCommUri(OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties itemProperties)
        {
            Kernel.Helpers.ICommURI HdaURI = new Kernel.Helpers.HdaURI("");
            // The server is the enum member's name as text.
            HdaURI.Server = Kernel.Helpers.ServerType.OPC_HDA.ToString();
            string text = m_OPCHDADocument.FullName;
            string str = "";
            // Drops everything up to the first '/', so 'Proj/Area/Doc' gives 'Area/Doc', stored as
            // 'Area\Doc'. A name with no '/', or one starting with '/', is kept whole.
            int num = m_OPCHDADocument.FullName.IndexOf("/");
            if (num > 0)
            {
                text = m_OPCHDADocument.FullName.Substring(num + 1);
            }
            HdaURI.Group = text.Replace("/", "\\");
            // Each call writes one value at a numbered position of a '-'-separated line. Position
            // 0 is the item, 1 and 2 the start index and date, 3 and 4 the end index and date, and
            // 12 and 13 the start and end time text.
            str = Kernel.Helpers.StringLine.SetElement(str, 0, itemProperties.Item, '-');
            str = Kernel.Helpers.StringLine.SetElementInt(str, 1, itemProperties.StartTimeIndex, '-');
            str = Kernel.Helpers.StringLine.SetElementDateTime(str, 2, itemProperties.StartTimeDate, '-');
            str = Kernel.Helpers.StringLine.SetElement(str, 12, itemProperties.StartTime, '-');
            str = Kernel.Helpers.StringLine.SetElementInt(str, 3, itemProperties.EndTimeIndex, '-');
            str = Kernel.Helpers.StringLine.SetElementDateTime(str, 4, itemProperties.EndTimeDate, '-');
            str = Kernel.Helpers.StringLine.SetElement(str, 13, itemProperties.EndTime, '-');
            // Position 5 is shared: it holds the value count for 'Raw' items and the resample
            // interval for every other type.
            if (itemProperties.ItemType == "Raw")
            {
                str = Kernel.Helpers.StringLine.SetElementInt(str, 5, itemProperties.NumValues, '-');
            }
            else
            {
                str = Kernel.Helpers.StringLine.SetElementInt(str, 5, itemProperties.ResampleInterval, '-');
            }
            str = Kernel.Helpers.StringLine.SetElement(str, 6, itemProperties.Bounds, '-');
            str = Kernel.Helpers.StringLine.SetElement(str, 7, itemProperties.Sync, '-');
            str = Kernel.Helpers.StringLine.SetElement(str, 8, itemProperties.ItemType, '-');
            str = Kernel.Helpers.StringLine.SetElement(str, 9, itemProperties.Tag, '-');
            // Position 10 is 'Visible' only when the document's action is 'Read'; any other action
            // writes 'Collapsed'.
            if (((OPCHDADocument)this.Document).contract.OPCHDASerialization.Action != "Read")
            {
                str = Kernel.Helpers.StringLine.SetElement(str, 10, "Collapsed", '-');
            }
            else
            {
                str = Kernel.Helpers.StringLine.SetElement(str, 10, "Visible", '-');
            }
            // Position 11 is 'False' only for an 'InsertReplace' action whose tag names a dynamic
            // vector; every other case writes 'True'.
            if (((OPCHDADocument)this.Document).contract.OPCHDASerialization.Action != "InsertReplace")
            {
                str = Kernel.Helpers.StringLine.SetElement(str, 11, "True", '-');
            }
            else
            {
                if (Kernel.Tag.TagManager.GetDynamicVector(itemProperties.Tag) != null)
                {
                    str = Kernel.Helpers.StringLine.SetElement(str, 11, "False", '-');
                }
                else
                {
                    str = Kernel.Helpers.StringLine.SetElement(str, 11, "True", '-');
                }
            }
            HdaURI.Item = str;
            return HdaURI;
        }
    }
}
