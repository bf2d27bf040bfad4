/*
 * Handles one edited grid row: it resolves the row's tag name to a tag, a vector or a group
 * manager under the owning TagManager, and passes every tag it reaches to CheckTagOnServer. When
 * the name refers only to a dynamic vector, it instead rewrites that vector's communication URI
 * from the row and records the vector and its manager for saving. State is shared with the rest of
 * the grid through changedManagers, changedTags, saveErrors and UpdatedItems. Exceptions raised
 * during the lookup and update are logged rather than rethrown.
 */
namespace Editors.Controls {
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Kernel.Helpers;
    using Kernel.Tag;
    using Kernel.Messages;
    using ConfigSuite.Internationalization;
    using WPFHelpers.Controls;
    using System.Linq;
    using ConfigSuite.ProjectSettings;
    using System.Windows;
    
    /// <summary>
    /// Interaction logic for TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid : DataGridFix, IDisposable {
        
        #region TagUpdate
        /// <summary>
        /// Rows without a tag name are ignored. The row's Tag may be rewritten in place to address
        /// the first element of a fixed vector.
        /// </summary>
        private void RunTagUpdate(TagsListItem editItem) {
            
            TagsListItem item = editItem;
            if (item == null || string.IsNullOrEmpty(item.Tag)) {
                return;
            }
            // Created lazily on first use, because the dynamic-vector branch below adds to it.
            if (null == changedManagers) {
                this.changedManagers = new Dictionary<string, TagManager>();
            }
            // The name is looked up with an "@" prefix. The enumerator must be disposed on every
            // path, so the early exit below disposes it before returning.
            GeneralTagEnumerator tagNames = new GeneralTagEnumerator(("@" + item.Tag), null);
            if (!tagNames.MoveNext()) {
                tagNames.Dispose();
                return;
            }
            TagManager tagManager = TagManager.GetManagerFromTagName(tagNames.Current.MainTag);
            char symbol = '@';
            string prefix = symbol.ToString();
            // If no manager matches the prefixed main tag, the lookup is retried with the leading
            // "@" removed.
            if (null == tagManager && tagNames.Current.MainTag.StartsWith(prefix)) {
                tagManager = TagManager.GetManagerFromTagName(tagNames.Current.MainTag.Substring(1));
            }
            try {
                if (null == tagManager) {
                    return;
                }
                // Locking the manager keeps lookups and edits here in step with any other code
                // that locks the same manager instance.
                lock (tagManager) {
                    object found = tagNames.FindTag(tagNames.Current);

                    // Dynamic vectors keep their bare name here and are handled by the dummy-tag
                    // branch further down.
                    if (!(found is DynamicVector)) {
                        AbstractVector vector = found as AbstractVector;
                        // A fixed vector addressed without an index is redirected to its first
                        // element. For example, "Speed" resolving to a Vector2Dim becomes
                        // "Speed[0, 0]", and the matching entry in UpdatedItems is renamed to the
                        // same value.
                        if (vector != null && !item.Tag.EndsWith("]")) {
                            TagsListItem updated = UpdatedItems.Find(x => x.Tag == item.Tag);
                            if (vector is Vector1Dim) {
                                item.Tag = item.Tag + "[0]";
                            } else if (vector is Vector2Dim) {
                                item.Tag = item.Tag + "[0, 0]";
                            } else if (vector is Vector3Dim) {
                                item.Tag = item.Tag + "[0, 0, 0]";
                            }
                            updated.Tag = item.Tag;
                        }
                    }

                    // The lookup is repeated without the "@" prefix if the prefixed name only
                    // yields a dummy tag.
                    ITag tag = tagManager.GetTag(item.Tag, false);
                    if (TagManager.IsDummyTag(tag) && item.Tag.StartsWith(prefix)) {
                        tag = tagManager.GetTag(item.Tag.Substring(1), false);
                    }

                    if (!TagManager.IsDummyTag(tag)) {
                        // For an element name such as "Speed[3]", the parent name is "Speed". If
                        // that parent is a dynamic vector, its Comm is cleared before the element
                        // itself is checked.
                        if (item.Tag.EndsWith("]")) {
                            string vectorName = item.Tag.Substring(0, item.Tag.LastIndexOf("["));
                            GeneralTagEnumerator vectorNames = new GeneralTagEnumerator(("@" + vectorName), null);
                            if (vectorNames.MoveNext()) {
                                ITypeString parentTag = vectorNames.FindTag(vectorNames.Current);
                                if (parentTag is DynamicVector) {
                                    ((DynamicVector)parentTag).Comm = "";
                                }
                            }
                            vectorNames.Dispose();
                        }
                        CheckTagOnServer(item, tag, tagManager);
                    } else {
                        // A dummy tag means the name did not resolve to a concrete tag, so the
                        // found object is treated as a dynamic vector or a group manager.
                        DynamicVector dynamicVector = found as DynamicVector;
                        if (dynamicVector != null) {
                            InitializeDummyTag(item, dynamicVector as ITag);
                            // When HasDriverConnection reports an existing connection, an error
                            // entry for a new row is queued in saveErrors, and the update still
                            // continues.
                            if (HasDriverConnection(item, tag)) {
                                TagsListErrorItem errorItem = new TagsListErrorItem();
                                errorItem.Tag = new TagsListItem() { Tag = item.Tag, Action = TGAction.New };
                                errorItem.Message = string.Format(StringTable.TagsGrid_CommConfiguredAnotherServer, item.Tag);
                                saveErrors.Add(errorItem);
                            }
                            // If the vector's sample is a tag, each element's Comm value and
                            // CommUri are cleared, leaving the communication setting on the vector
                            // as a whole.
                            if (dynamicVector.getSample() is ITag) {
                                ICommURI emptyUri = new CommURI("");
                                for (int i = 0; i < dynamicVector.Count; i++) {
                                    ITag element = ((Vector1Dim)dynamicVector)[i] as ITag;
                                    element.Comm.Value = "";
                                    element.CommUri.Uri = emptyUri.Uri;
                                }
                                emptyUri.Dispose();
                            }
                            // Server, group and item are copied from the URI built for the row,
                            // and the full URI string becomes the vector's Comm.
                            ICommURI commUri = GetCommURI(item);
                            dynamicVector.CommUri.Server = commUri.Server;
                            dynamicVector.CommUri.Group = commUri.Group;
                            dynamicVector.CommUri.Item = commUri.Item;
                            dynamicVector.Comm = commUri.Uri;
                            // The manager and the vector are each recorded at most once, however
                            // many times the row is updated.
                            if (!changedManagers.ContainsKey(tagManager.Name)) {
                                changedManagers.Add(tagManager.Name, tagManager);
                            }
                            if (!changedTags.Contains(dynamicVector)) {
                                changedTags.Add(dynamicVector);
                            }
                        } else {
                            // A group manager is walked one level deep. Direct tags, the elements
                            // of fixed vectors, and the tags of nested managers are checked, while
                            // dynamic-vector children are not visited.
                            TagManager childManager = found as TagManager;
                            if (childManager != null) {
                                var children = childManager.Tags;
                                for (int index = 0; index < children.Count; index++) {
                                    object child = children[index];
                                    if (child is ITag) {
                                        CheckTagOnServer(item, child as ITag, tagManager);
                                        continue;
                                    }
                                    AbstractVector childVector = null;
                                    if (!(child is DynamicVector)) {
                                        childVector = child as AbstractVector;
                                    }
                                    if (childVector != null) {
                                        // The vector is enumerated through itself, so it is reset
                                        // first to start from its first element.
                                        childVector.Reset();
                                        while (childVector.MoveNext()) {
                                            ITag element = childVector.Current as ITag;
                                            CheckTagOnServer(item, element, tagManager);
                                        }
                                    } else {
                                        TagManager nestedManager = child as TagManager;
                                        if (nestedManager != null) {
                                            foreach (ITypeString nestedTag in nestedManager.Tags) {
                                                ITag nested = nestedTag as ITag;
                                                if (nested != null) {
                                                    CheckTagOnServer(item, nested, tagManager);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Any failure inside the locked section is logged under the driver-update source
                // and is not propagated to the caller.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.DriverUpdate, "Driver Update communication -- ", ex);
            }
            // Disposes the name enumerator on the paths that reach the end of the method.
            tagNames.Dispose();
        }
        #endregion
    }
}
