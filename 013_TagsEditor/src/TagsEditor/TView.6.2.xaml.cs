/*
 * Keeps the tag grid in step with tag edits made elsewhere in the editor. Each update first climbs
 * the changed tag's parent chain to its topmost manager and ignores tags whose root name differs
 * from the document manager's name. It then parses "@" plus the tag name with TagEnumerator and
 * scans tagObjects for the entry whose atomic name matches. That same index is used to read
 * TagList.Items, so the two collections are expected to line up row for row. Changed values are
 * copied into the tag object held by the matching row's wrapper.
 */
using Editors;
using Editors.Controls;
using Kernel.Tag;
using System;
using System.Collections;
using TagsEditor.Controls.TagsList;

namespace TagsEditor
{
    public partial class TView : System.Windows.Controls.Grid, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Copies the comment of an ITag, or the Comm of a DynamicVector, into the matching grid
        /// row. Any other kind of tag, a tag with no parent, or a document without a manager ends
        /// the call without changes.
        /// </summary>
        public void TagsGridUpdateView(ITypeString tag, string oldGroup)
        {
            if (!(tag is ITag) && !(tag is DynamicVector))
                return;

            TagManager rootManager = tag.GetParent();
            if (rootManager == null) return;

            // Climbs to the topmost manager, because only root names are compared against the
            // document's manager.
            while ((rootManager as AbstractTypeString).GetParent() != null)
                rootManager = (rootManager as AbstractTypeString).GetParent();

            TDocument oDoc = Document as TDocument;
            if ((oDoc == null) || (oDoc.Manager == null))
                return;

            if (rootManager.Name != oDoc.Manager.Name)
                return;

            // The dirty flag is saved here and restored at the end, so this synchronisation never
            // changes whether the document counts as modified.
            bool wasDirty = document.IsDirty;

            string typeTag;
            // Plain tags are looked up by Name.ValueString, while vectors are looked up by
            // AtomicName.
            if (tag is ITag)
                typeTag = "@" + ((ITag)tag).Name.ValueString;
            else
                typeTag = "@" + ((DynamicVector)tag).AtomicName;

            TagEnumerator tagEn = new TagEnumerator(typeTag, null);
            if (tagEn.MoveNext())
            {
                if (tag is ITag)
                {
                    for (int i = 0; i < tagObjects.Count; i++)
                    {
                        // Plain tags are matched against MainTag. Vectors are matched against
                        // TagName further down.
                        if ((tagObjects[i] as ITypeString).AtomicName.CompareTo(tagEn.Current.MainTag) != 0)
                            continue;

                        // Stops when the matching index has no row in TagList, which leaves
                        // nothing to update.
                        if ((TagList == null) || (TagList.Items == null) || (i >= TagList.Items.Count))
                            break;

                        TagWrapper currWrapper = TagList.Items[i].Data;
                        ITag currTag = null;

                        if (currWrapper != null)
                        {
                            // The selected row is resolved through the existing property list
                            // m_oPropertyList. Any other row gets its property object from
                            // getPropertyForTagObject.
                            if ((TagList.SelectedItem != null) && ReferenceEquals(TagList.SelectedItem.Data, currWrapper))
                                currTag = m_oPropertyList.GetSelectedItem(tagEn.Current.TagName, currWrapper.TagObject) as ITag;
                            else
                                currTag = getPropertyForTagObject(tag, tag is TagManager).GetSelectedItem(tagEn.Current.TagName, currWrapper.TagObject) as ITag;
                        }

                        if (currTag != null)
                        {
                            currTag.Comm.ValueString = ((ITag)tag).Comm.ValueString;
                            // The URI is filled from the same comment string as Comm.
                            currTag.CommUri.Uri = ((ITag)tag).Comm.ValueString;
                        }
                        break;
                    }
                }
                else
                {
                    for (int i = 0; i < tagObjects.Count; i++)
                    {
                        if ((tagObjects[i] as ITypeString).AtomicName.CompareTo(tagEn.Current.TagName) != 0)
                            continue;

                        TagWrapper currWrapper = TagList.Items[i].Data;
                        if (currWrapper.GetRawTagObject() is DynamicVector)
                        {
                            ((DynamicVector)currWrapper.GetRawTagObject()).Comm = ((DynamicVector)tag).Comm;
                        }
                        break;
                    }
                }
            }

            // Disposed on both paths, including when MoveNext finds nothing.
            tagEn.Dispose();

            document.IsDirty = wasDirty;
        }

        public void DeleteDTUpdateView()
        {
            FillView();
            Items.RefreshDataSource();
        }
        
        /// <summary>
        /// Touches all tags and updates their types acording to current dictionnary.
        /// </summary>
        public void UpdateTagTypes()
        {
            // allowUndoRedo is reached through the type name, so turning it off affects every
            // TView until it is turned back on below.
            TView.allowUndoRedo = false;

            this.Items.ApplyToInUseMembers(t =>
                {
                    // Cloned members are skipped and only the others have TouchType called.
                    if (t.IsCloned) return false;
                    
                    ((TagWrapper)t).TagObject.TouchType();
                    return true;
                });
            
            TView.allowUndoRedo = true;
            return;
        }
        
        public void UpdateTagCommGroups()
        {
            TView.allowUndoRedo = false;

            TView.allowUndoRedo = true;
            return;
        }
        
        /// <summary>
        /// Applies property changes reported by the tag viewer to the matching grid row. The change
        /// is applied only when that row's wrapper is cloned. Unlike TagsGridUpdateView, this
        /// method does not check for a missing parent or document manager.
        /// </summary>
        public void TagViewerUpdateView(ITag oTag, IEnumerable oChangedItems)
        {
            TagWrapper oModifiedTag = null; 

            TagManager rootManager = oTag.GetParent();
            while ((rootManager as AbstractTypeString).GetParent() != null)
                rootManager = (rootManager as AbstractTypeString).GetParent();

            if (rootManager.Name != (Document as TDocument).Manager.Name)
                return;

            string typeTag = "@" + oTag.AtomicName;
                
            TagEnumerator tagEn = new TagEnumerator(typeTag, null);
            if (tagEn.MoveNext())
            {
                for (int i = 0; i < tagObjects.Count; i++)
                {
                    if ((tagObjects[i] as ITypeString).AtomicName.CompareTo(tagEn.Current.MainTag) != 0)
                        continue;

                    oModifiedTag = TagList.Items[i].Data;
                    // A row that is not cloned is left as it is. The enumerator must be disposed
                    // before this early return.
                    if (!oModifiedTag.IsCloned)
                    {
                        tagEn.Dispose();
                        return;
                    }
                    break;
                }

                if (oModifiedTag == null)
                {
                    tagEn.Dispose();
                    return;
                }

                foreach (TagViewerItem changedItem in oChangedItems)
                {
                    // The target tag is looked up again for each changed item, using the row's
                    // TagObject.
                    ITag currTag = getPropertyForTagObject(oTag, oTag is TagManager).GetSelectedItem(tagEn.Current.TagName, oModifiedTag.TagObject) as ITag;

                    // A "Comm" change copies the comment string directly. Every other property
                    // goes through TagViewer.ChangePropertyValue.
                    if (changedItem.Property.CompareTo("Comm") == 0)
                    {
                        if (currTag != null)
                            currTag.Comm.ValueString = oTag.Comm.ValueString;
                    }
                    else if (currTag != null)
                    {
                        Editors.Controls.TagViewer.ChangePropertyValue(changedItem, currTag);
                    }
                }

                // The property panel is rebuilt only when this document's view is active and the
                // modified row is the one currently selected.
                if ((Document.Editor.Container.ActiveView.Document == Document) &&
                    ReferenceEquals(oModifiedTag, SelectedTag()))
                {
                    getPropertyForTagObject(((ICloneable)oTag).Clone(), (Document as TDocument).IsDTE);
                    SetSelectedProperty(oModifiedTag, false);
                }
            }

            tagEn.Dispose();
        }

        public void TagsGrid_InsertNewTag(object oTag)
        {            
            // Inserts the tag only when its parent's name equals the document name, so tags
            // belonging to other documents are ignored.
            if (Document.Name.CompareTo(((ITypeString)oTag).GetParent().Name) == 0)
            {                
                Insert(oTag);
            }
        }
    }
}
