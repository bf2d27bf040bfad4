/*
 * Pushes edits made to a tag or dynamic vector into the matching row of this view's tag list, but
 * only when the tag belongs to the same manager tree as the document. The update methods climb
 * GetParent to the root manager and compare its name with the document manager's name. They then
 * build a TagEnumerator from "@" plus the tag's name and walk selectedItems with a running index
 * that is also used to read TagList.Items. Comm values, or changed viewer properties, are copied
 * onto the row's property object. The remaining methods rebuild the list, reset tag types with
 * allowUndoRedo cleared, or insert a tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using Kernel.Tag;

namespace TagsEditor
{
    public partial class TView : Grid, Editors.IView
    {
        /// <summary>
        /// Returns without changes when the tag is neither an ITag nor a DynamicVector, has no
        /// parent, the document has no manager, or the root manager's name differs from the
        /// document manager's.
        /// </summary>
        public void TagsGridUpdateView(ITypeString tag, string oldGroup)
        {
            Controls.TagsList.TagWrapper oWrapped;
            TagManager tParent;
            TDocument tDoc;
            TagEnumerator tagsEnum;
            ITag tProp;
            string selector;
            int index;
            bool wasDirty;

            if (!(tag is ITag) && !(tag is DynamicVector))
                return;

            tParent = tag.GetParent();
            if (tParent == null)
                return;
            // The loop climbs to the root manager, because only the root's name is compared with
            // the document's manager.
            while (tParent.GetParent() != null)
            {
                tParent = tParent.GetParent();
            }

            tDoc = Document as TDocument;
            if (tDoc == null || tDoc.Manager == null)
                return;
            if (tParent.Name != tDoc.Manager.Name)
                return;

            wasDirty = document.IsDirty;
            index = 0;
            // For example, an ITag named Pump1 gives the selector "@Pump1".
            if (tag is ITag)
                selector = "@" + ((ITag)tag).Name.ValueString;
            else
                selector = "@" + ((DynamicVector)tag).AtomicName;
            tagsEnum = new TagEnumerator(selector, null);

            // Only the first enumerated result is used. An ITag is matched on its MainTag, and a
            // DynamicVector on its TagName.
            if (tagsEnum.MoveNext())
            {
                if (tag is ITag)
                {
                    // index counts the skipped entries, so TagList.Items[index] is read at the
                    // same position as the match. If the match is selectedItems[2], index is 2.
                    // This relies on both lists sharing one order.
                    for (int j = 0; j < selectedItems.Count; j++)
                    {
                        if (((ITypeString)selectedItems[j]).AtomicName.CompareTo(tagsEnum.Current.MainTag) != 0)
                        {
                            index++;
                            continue;
                        }

                        if (TagList != null && TagList.Items != null && index < TagList.Items.Count)
                        {
                            oWrapped = ((WPFHelpers.DataVirtualization.DataWrapper<Controls.TagsList.TagWrapper>)TagList.Items[index]).Data;
                            tProp = null;
                            if (oWrapped != null)
                            {
                                // For the row that is currently selected, the property comes from
                                // currentProperty. Any other row gets a property object built for
                                // the tag.
                                if (TagList.SelectedItem != null
                                    && ((WPFHelpers.DataVirtualization.DataWrapper<Controls.TagsList.TagWrapper>)TagList.SelectedItem).Data == oWrapped)
                                {
                                    tProp = currentProperty.GetSelectedItem(tagsEnum.Current.TagName, oWrapped.TagObject)
                                        as ITag;
                                }
                                else
                                {
                                    tProp = getPropertyForTagObject(tag, tag is TagManager).GetSelectedItem(tagsEnum.Current.TagName, oWrapped.TagObject)
                                        as ITag;
                                }
                            }
                            if (tProp != null)
                            {
                                // Comm and CommUri both receive the same string taken from the
                                // source tag.
                                tProp.Comm.ValueString = ((ITag)tag).Comm.ValueString;
                                tProp.CommUri.Uri = ((ITag)tag).Comm.ValueString;
                            }
                        }
                        break;
                    }
                }
                else
                {
                    for (int j = 0; j < selectedItems.Count; j++)
                    {
                        if (((ITypeString)selectedItems[j]).AtomicName.CompareTo(tagsEnum.Current.TagName) != 0)
                        {
                            index++;
                            continue;
                        }

                        oWrapped = ((WPFHelpers.DataVirtualization.DataWrapper<Controls.TagsList.TagWrapper>)TagList.Items[index]).Data;
                        // Only a row whose raw object is a DynamicVector takes the source's Comm,
                        // and it is assigned by reference.
                        if (oWrapped.GetTagObjectRaw() is DynamicVector)
                        {
                            ((DynamicVector)oWrapped.GetTagObjectRaw()).Comm = ((DynamicVector)tag).Comm;
                        }
                        break;
                    }
                }
            }

            // Every path that passes the early returns reaches this Dispose.
            tagsEnum.Dispose();
            // The copy is not an edit of this document, so its dirty flag stays as it was.
            document.IsDirty = wasDirty;
        }

        /// <summary>
        /// Rebuilds the whole view after a delete instead of patching a single row.
        /// </summary>
        public void DeleteDTUpdateView()
        {
            FillView();
            Items.RefreshDataSource();
        }

        /// <summary>
        /// Replays each changed viewer item onto the matching row, but only when that row holds a
        /// clone.
        /// </summary>
        public void TagViewerUpdateView(ITag oTag, IEnumerable oChangedItems)
        {

            Controls.TagsList.TagWrapper cMainTag = null;

            TagManager tParent = oTag.GetParent();
            while (tParent.GetParent() != null)
            {
                tParent = tParent.GetParent();
            }

            // Document is cast directly, so a document that is not a TDocument throws
            // InvalidCastException here.
            if (tParent.Name != (((TDocument)Document).Manager.Name))
                return;

            TagEnumerator tagsEnum = new TagEnumerator("@" +
                oTag.AtomicName, null);
            int i = 0;
            if (tagsEnum.MoveNext())
            {
                for (int j = 0; j < selectedItems.Count; j++)
                {
                    if (((ITypeString)selectedItems[j]).AtomicName.CompareTo(tagsEnum.Current.MainTag) == 0)
                    {
                        cMainTag = ((WPFHelpers.DataVirtualization.DataWrapper<Controls.TagsList.TagWrapper>)TagList.Items[i]).Data;
                        // A row that is not cloned is left untouched. The enumerator is disposed
                        // before this return and the one below, because neither reaches the final
                        // Dispose.
                        if (!cMainTag.IsCloned)
                        {
                            tagsEnum.Dispose();
                            return;
                        }
                        break;
                    }
                    i++;
                }

                if (cMainTag == null)
                {
                    tagsEnum.Dispose();
                    return;
                }

                IEnumerator endWhile = oChangedItems.GetEnumerator();
                try
                {
                    while (endWhile.MoveNext())
                    {
                        Editors.Controls.TagViewerItem changedItem = (Editors.Controls.TagViewerItem)endWhile.Current;
                        // The target property is fetched again for each changed item rather than
                        // once.
                        ITag tAssistant = getPropertyForTagObject(oTag, oTag is TagManager).GetSelectedItem(
                            tagsEnum.Current.TagName, cMainTag.TagObject) as ITag;
                        if (tAssistant != null)
                        {
                            // A "Comm" change is copied by value from oTag. Any other property
                            // goes through TagViewer.ChangePropertyValue.
                            if (changedItem.Property.CompareTo("Comm") == 0)
                            {
                                tAssistant.Comm.ValueString = oTag.Comm.ValueString;
                            }
                            else
                            {
                                Editors.Controls.TagViewer.ChangePropertyValue(changedItem, tAssistant);
                            }

                        }
                    }
                }
                finally
                {
                    // IEnumerator does not extend IDisposable, so the enumerator is disposed only
                    // when its concrete type implements that interface, as foreach would do.
                    var endTry = endWhile as IDisposable;
                    if (endTry != null)
                        endTry.Dispose();
                }

                // The property pane is refreshed only when this document is the active view and
                // the updated row is the selected tag.
                if (Document.Editor.Container.ActiveView.Document == Document
                    && cMainTag == SelectedTag())
                {
                    getPropertyForTagObject(oTag.Clone(), ((TDocument)Document).IsDTE);
                    SetSelectedProperty(cMainTag, false);
                }
            }

            tagsEnum.Dispose();
        }

        #region "Public Methods"
        /// <summary>
        /// Every in-use item has its type reset. allowUndoRedo is cleared during the pass and then
        /// set to true, not restored to its earlier value.
        /// </summary>
        public void UpdateTagTypes()
        {
            allowUndoRedo = false;
            Items.ApplyToInUseMembers(k => { k.ResetTagType(true); return true; });
            allowUndoRedo = true;
        }

        public void UpdateTagCommGroups()
        {
            allowUndoRedo = false;
            allowUndoRedo = true;
        }
        #endregion
        /// <summary>
        /// Inserts the tag only when its parent's name equals the document name, using
        /// culture-sensitive string comparison. An argument that is not an ITypeString throws
        /// InvalidCastException.
        /// </summary>
        public void TagsGrid_InsertNewTag(object oTag)
        {
            if (Document.Name.CompareTo(((ITypeString)oTag).GetParent().Name) == 0)
            {
                this.Insert(oTag);
            }

            return;
        }
    }
}
