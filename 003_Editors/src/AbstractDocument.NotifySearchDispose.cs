/*
 * Raises property-changing and property-changed notifications for a document, searches tag strings
 * for matches and disposes the document's items. SetChanged raises PropertyChanged through ba and
 * then sets IsDirty for most property names. The Register and Unregister methods remove matching
 * handlers before adding, so a method and target pair is subscribed at most once, and registration
 * is skipped while LogicalCompiler.ValidatingApplication is set. SearchTags walks the tags of one
 * property string, applies exact, prefix, suffix or contains matching with "*" wildcards, and
 * appends a MessageData for each hit through CreateTagReference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Kernel;
using Kernel.Collections;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Win32;
using System.Windows.Ink;
using System.ComponentModel;
using System.Threading;

namespace Editors
{
    public abstract partial class AbstractDocument : IDocument, INotifyPropertyChanging, INotifyPropertyChanged, ISelectable, IDisposable
    {
        #region New Project

        /// <summary>
        /// Announces a change and marks the document dirty. Nothing happens when ba is null, and in
        /// that case IsDirty is not set either.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (ba == null)
                return;
            ba(this, new PropertyChangedEventArgs(prop));

            // Changes to IsDirty, ValidationResult or HasError, and any change made while
            // _isRenaming is set, are still announced but leave IsDirty as it is.
            if (prop.Equals("IsDirty"))
                return;
            else if (prop.Equals("ValidationResult"))
                return;
            else if (prop.Equals("HasError"))
                return;
            else if (_isRenaming)
                return;
            IsDirty = true;
        }

        /// <summary>
        /// Required if one wishes to be notified of application scope events
        /// </summary>
        /// <param name="handler">a delegate to the methods address</param>
        /// <remarks>To avoid collection modified errors while validating, after setting the handler, take care of deletion of the handler</remarks>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, registration is ignored completely, so no
            // handler is added.
            if (LogicalCompiler.ValidatingApplication)
                return;
            else if (ba != null)
                UnregisterOnPropertyChanged(handler);//if someone calls register without unregistering
            // Any earlier subscription with the same method and target was removed just above, so
            // calling this twice with the same handler leaves one subscription, not two.
            PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.ba == null)
                return;
            // The loop walks an array taken before any removal, so unsubscribing inside it does
            // not disturb the iteration.
            Delegate[] invocationList = ba.GetInvocationList();
            for (int index = 0; index < invocationList.Length; ++index)
            {
                Delegate @delegate = invocationList[index];
                // Handlers are matched by method and target, so subscribers that use the same
                // method on another instance are kept.
                if (@delegate.Method == handler.Method && Equals(@delegate.Target, handler.Target))
                {//reference compare might not work
                    // Every matching entry is removed, so duplicates added earlier by other means
                    // are all dropped.
                    this.PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                }
            }
        }
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                // Lock-free update: read the current delegate, combine it with the new handler,
                // and store the result only if the field still holds the value that was read. If
                // another thread changed it in the meantime, the loop retries with that newer
                // value.
                PropertyChangingEventHandler changingEventHandler1 = _propertyChanging;
                PropertyChangingEventHandler changingEventHandler2;
                do
                {
                    changingEventHandler2 = changingEventHandler1;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(changingEventHandler2, value);
                    changingEventHandler1 = Interlocked.CompareExchange(ref this._propertyChanging, value2, changingEventHandler2);
                }
                while (changingEventHandler1 != changingEventHandler2);
            }
            remove
            {
                // Same compare-and-retry loop as the add accessor, using Delegate.Remove instead
                // of Delegate.Combine.
                PropertyChangingEventHandler changingEventHandler1 = _propertyChanging;
                PropertyChangingEventHandler changingEventHandler2;
                do
                {
                    changingEventHandler2 = changingEventHandler1;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(changingEventHandler2, value);
                    changingEventHandler1 = Interlocked.CompareExchange(ref this._propertyChanging, value2, changingEventHandler2);
                }
                while (changingEventHandler1 != changingEventHandler2);
            }
        }

        /// <summary>
        /// Raises PropertyChanging only when at least one handler is attached.
        /// </summary>
        protected void SetChanging(string name)
        {
            if (this._propertyChanging == null)
                return;
            PropertyChangingEventArgs args = new PropertyChangingEventArgs(name);
            this._propertyChanging(this, args);
        }
        /// <summary>
        /// Passes the collection-changing arguments straight to the PropertyChanging handlers, so
        /// subscribers get the richer argument type through the same event.
        /// </summary>
        protected void SetChanging(PHINotifyCollectionChangingEventArgs args)
        {
            if (this._propertyChanging == null)
                return;
            this._propertyChanging(this, args);
        }
        /// <summary>
        /// Required if one wishes to be notified of application scope events
        /// </summary>
        /// <param name="handler">a delegate to the methods address</param>
        /// <remarks>To avoid collection modified errors while validating, after setting the handler, take care of deletion of the handler</remarks>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same rules as RegisterOnPropertyChanged: ignored during validation, and any prior
            // matching handler is removed first.
            if (LogicalCompiler.ValidatingApplication)
                return;
            else if (_propertyChanging != null)
                UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this._propertyChanging == null)
                return;
            Delegate[] invocationList = _propertyChanging.GetInvocationList();
            for (int index = 0; index < invocationList.Length; ++index)
            {
                Delegate @delegate = invocationList[index];
                if (@delegate.Method == handler.Method && Equals(@delegate.Target, handler.Target))
                {//reference compare might not work
                    PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                }
            }
        }

        /// <summary>
        /// Both accessors are empty, so subscribing or unsubscribing has no effect and no handler
        /// is ever stored or called.
        /// </summary>
        public event MouseButtonEventHandler Selected
        {
            add { }
            remove { }
        }
        #endregion

        #region serialization
        #region Modified

        /// <summary>
        /// These four logical-object members throw unless a derived document overrides them.
        /// </summary>
        public virtual IList<Object> getLogicalObjects()
        {
            throw new NotImplementedException();
        }

        public virtual string getLogicalObjectDescription(object logicalObject)
        {
            throw new NotImplementedException();
        }

        public virtual BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the Uri of the icon or any image, associated with the logical object
        /// </summary>
        public virtual Uri getLogicalObjectIconUri(object logicalObject)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// The base version finds nothing and returns an empty list; derived documents override it
        /// to report references.
        /// </summary>
        public virtual List<MessageData> GetTagReferences(string searchEntry, bool IsCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            return new List<MessageData>();
        }

        public virtual void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            // A leading "@" is added when it is missing, so the string is treated as a tag
            // expression by TagEnumerator.
            if (!property.StartsWith("@"))
            {
                property = "@" + property;
            }
            TagEnumerator tagEnumerator = new TagEnumerator(property);
            while (tagEnumerator.MoveNext())
            {
                // Spaces are removed from both the tag and the search text before comparing. Both
                // are upper-cased when the search is not case sensitive. One leading "@" is then
                // stripped from each.
                string tagName = tagEnumerator.Current?.TagFull?.Replace(" ", "");
                string oldTagName = tagName ?? "";
                string searchString = searchEntry?.Replace(" ", "") ?? "";
                if (!isCaseSensitive)
                {
                    oldTagName = oldTagName.ToUpper();
                    searchString = searchString.ToUpper();
                }
                if (oldTagName.StartsWith("@"))
                    oldTagName = oldTagName.Substring(1, oldTagName.Length - 1);

                if (searchString.StartsWith("@"))
                    searchString = searchString.Substring(1, searchString.Length - 1);

                // Whole-word mode needs an exact match after normalising. The literal entry "*"
                // matches every tag.
                if (isMatchWholeWord)
                {
                    if (oldTagName.Equals(searchString) || searchEntry == "*")
                    {
                        list.Add(CreateTagReference(tagName, ed));
                    }
                }
                else
                {
                    // Reached only when the search text began with two "@" characters. The
                    // remainder is matched as a prefix, so "@@mo" matches a tag "@Motor1".
                    if (searchString.StartsWith("@"))
                    {
                        searchString = searchString.Substring(1, searchString.Length - 1);

                        if (oldTagName.StartsWith(searchString) || searchEntry == "@*")
                        {
                            list.Add(CreateTagReference(tagName, ed));
                        }
                    }
                    else
                    {
                        // Wildcard rules: "*x*" means the tag contains x, "*x" means it ends with
                        // x, and "x*" means it starts with x. Plain text without "*" means the tag
                        // contains it. For example, the case-insensitive search "*pump" against
                        // "@Main Pump" compares "MAINPUMP" with "PUMP" and matches by suffix. A
                        // lone "*" becomes an empty string here and so matches any tag.
                        if (searchString.StartsWith("*") && searchString.EndsWith("*"))
                        {
                            searchString = searchString.Replace("*", "");
                            if (oldTagName.Contains(searchString))
                            {
                                list.Add(CreateTagReference(tagName, ed));
                            }
                        }
                        else if (searchString.StartsWith("*"))
                        {
                            searchString = searchString.Substring(1, searchString.Length - 1);
                            if (oldTagName.EndsWith(searchString))
                            {
                                list.Add(CreateTagReference(tagName, ed));
                            }
                        }
                        else if (searchString.EndsWith("*"))
                        {
                            // Replace removes every "*", not only the trailing one, so "a*b*" is
                            // treated as the prefix "ab".
                            searchString = searchString.Replace("*", "");
                            if (oldTagName.StartsWith(searchString))
                            {
                                list.Add(CreateTagReference(tagName, ed));
                            }
                        }
                        else if (oldTagName.Contains(searchString) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(tagName, ed));
                        }
                    }
                }
            }
            // The enumerator is disposed once all tags have been visited.
            tagEnumerator.Dispose();
            tagEnumerator = null;
        }

        /// <summary>
        /// Builds the reference from the tag name with one leading "@" removed, this document's
        /// Path and the editor reference. The tag name keeps its original case here, not the
        /// upper-cased form used for matching.
        /// </summary>
        protected MessageData CreateTagReference(string TagName, EditorReference ed)
        {
            string old = TagName;
            if ((TagName.StartsWith("@")))
            {
                old = old.Substring(1);
            }
            return new MessageData(old, this.Path, ed);
        }

        #region IDisposable Members
        public void Dispose()
        {
            // Finalization is suppressed because the managed cleanup has already been done here.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: managed resources, meaning the items, file path and editor,
        /// are released only when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    if (this._items != null)
                    {
                        // Each item is disposed and its slot set to null before the list is
                        // cleared. Any exception in this block is caught and ignored, and the
                        // method goes on to drop the references below.
                        try
                        {
                            for (int i = 0; i < this._items.Count; i++)
                            {
                                this._items[i].Dispose();
                                this._items[i] = null;
                            }
                            this._items.Clear();
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        this._items = null;
                    }
                    catch
                    {
                    }
                    this._filePath = null;
                    this._editor = null;
                }
            }
            // The flag is set on every call, whether disposing is true or false, so any later call
            // skips all cleanup.
            _disposed = true;
        }
        #endregion

        /// <summary>
        /// Defaults for a new document: the COPY action, a grid size of 10, and the start and end
        /// of the text of a "file in use" error message.
        /// </summary>
        protected AbstractDocument()
        {
            this.action = Kernel.Helpers.Actions.COPY;
            this._gridSize = 10;
            this._fileInUseMessageStart = "The process cannot access the file";
            this._fileInUseMessageEnd = "because it is being used by another process.";
        }
        static AbstractDocument()
        {
            // Runs once for the type, before the first instance is created or any static member is
            // used.
            _openLock = "SV_AbstractDocument_Open_lock";
        }

        #region DataContract Part
        private partial class GroupItem : IGroupItem, IDisposable
        {
            private static object _syncRoot;
        }
        #endregion
        #endregion
    }
}
