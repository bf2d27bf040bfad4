/*
 * Holds a serializable set of tunneling items, each with a left tag, a right tag and a direction,
 * plus an Enable condition, and compiles their expressions on every Save. The full list m_Items is
 * what gets serialized, while Items is an observable view of it that Filter can narrow by editor
 * server and group, and InsertNonAddedItems fills that view from the pending buffer m_ItemsToAdd
 * in batches of up to 200. OnContentChanged copies adds and removes made on the view back into
 * m_Items and passes change notices on to the base document. The edit methods update both lists
 * themselves and call SetChanging first unless InUndoRedo is set. After deserialization the view
 * is empty with no handlers, so SetNotificationChange or Filter and repeated InsertNonAddedItems
 * calls must run before it shows anything. Tag search and replace, validation and compilation all
 * walk the full list, not the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Collections;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using TunnelingEditor.FakeEditors;
using WPFHelpers;
using WPFHelpers.Collections;

namespace TunnelingEditor
{
    /// <summary>
    /// LogicalExpr is listed as a known type because m_EnableLogic is declared as the ILogicalExpr
    /// interface, and DataContractSerializer must know which concrete type it may find there.
    /// </summary>
    [KnownType(typeof(LogicalExpr))]
    [DataContract(Name = "Tunneling", Namespace = "TunnelingEditor")]
    public class TunDocument : AbstractDocument, IReferencedObject
    {
        //#### CONTENT ####

        #region internal

        [DataMember(Name = "Items")]
        List<TunItem> m_Items = new List<TunItem>();
        /// <summary>
        /// The view bound to the UI. It can hold a filtered subset of m_Items and is never
        /// serialized.
        /// </summary>
        PHIObservableCollectionWpf<TunItem> m_Collection = new PHIObservableCollectionWpf<TunItem>();
        /// <summary>
        /// Items still waiting to enter the view. InsertNonAddedItems takes them from the front,
        /// and Deserialized and Filter replace the whole list.
        /// </summary>
        List<TunItem> m_ItemsToAdd = new List<TunItem>();

        /// <summary>
        /// While true, OnContentChanged still copies items into m_Items but skips SetChanged, so a
        /// batch insert raises no notice per item.
        /// </summary>
        bool m_IsSuspended = false;
        /// <summary>
        /// Stays as text and is turned into m_EnableLogic source by RecreateEnableExpression. The
        /// literal TRUE is the default.
        /// </summary>
        [DataMember(Name = "Enable")]
        string m_Enable = "TRUE";
        /// <summary>
        /// Serialized together with its text. It is created once and reused afterwards, and only
        /// its SourceCode is replaced.
        /// </summary>
        [DataMember(Name="EnableLogic")]
        ILogicalExpr m_EnableLogic = null;
        /// <summary>
        /// While true, removals from the view are not copied into m_Items, so clearing or
        /// rebuilding the view cannot drop stored items.
        /// </summary>
        bool m_IsOpening = false;
        /// <summary>
        /// One factory shared by every document, used for both the Enable expression and the
        /// compiler.
        /// </summary>
        static LogicalFactory Cf = new LogicalFactory();
        /// <summary>
        /// Compiler from the latest BuildDll call. It is replaced on each build and disposed with
        /// the document.
        /// </summary>
        ILogicalCompiler Cp;
        bool m_IsDisposed = false;
        /// <summary>
        /// When true, the edit methods, the Enable setter and OnContentChanging skip SetChanging.
        /// The Enable setter still calls SetChanged.
        /// </summary>
        public bool InUndoRedo { get; set; } = false;
        /// <summary>
        /// This collection of items is memory only.
        /// </summary>
        public List<TunItem> ItemsToAdd { get { return m_ItemsToAdd; } }

        #endregion

        /// <summary>
        /// DataContractSerializer does not call constructors, so this path runs only for documents
        /// created in code. Deserialized takes its place on load.
        /// </summary>
        public TunDocument()
            : base()
        {
            // These assignments repeat the values the field initializers already set.
            m_Items = new List<TunItem>();
            m_Collection = new PHIObservableCollectionWpf<TunItem>();
            m_ItemsToAdd = new List<TunItem>();
            m_Enable = "TRUE";

            // Connects the new empty view to the handlers, so later adds get copied into m_Items.
            SetNotificationChange();
        }

        #region internal event members

        /// <summary>
        /// Mirrors view changes into m_Items. An added item that m_Items already holds is not
        /// inserted again, only its handlers are registered. This covers AddItem, deserialized
        /// items and filter rebuilds.
        /// </summary>
        private void OnContentChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any action other than Add or Remove, such as Replace or Reset, falls through to the
            // final SetChanged and changes nothing in m_Items.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // All items of one event share the index from the event arguments.
                    int last_Index = 0;
                    TunItem newItem;
                    foreach (TunItem item in e.NewItems)
                    {
                        newItem = item;
                        // AddItem, InsertNonAddedItems after load and Filter all add items that
                        // m_Items already holds. For these, only the handlers are attached.
                        if (m_Items.Contains(newItem))
                        {
                            newItem.RegisterOnPropertyChanged(OnItemPropertyChanged);
                            newItem.RegisterOnPropertyChanging(OnItemPropertyChanging);
                            continue;
                        }
                        // The custom event args give the position in the view. Positions past the
                        // end of m_Items become an append, for example ItemIndex 7 with 5 stored
                        // items.
                        if (e is PHINotifyCollectionChangedEventArgs)
                        {
                            last_Index = ((PHINotifyCollectionChangedEventArgs)e).ItemIndex;
                            if (last_Index <= m_Items.Count)
                            {
                                m_Items.Insert(last_Index, newItem);
                            }
                            else
                            {
                                m_Items.Add(newItem);
                            }
                        }
                        else
                        {
                            m_Items.Add(newItem);
                        }
                        newItem.RegisterOnPropertyChanged(OnItemPropertyChanged);
                        newItem.RegisterOnPropertyChanging(OnItemPropertyChanging);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Skipped while the document is opening. An item that is already gone from
                    // m_Items, as after RemoveItem, is ignored.
                    if (m_IsOpening == false)
                    {
                        foreach (TunItem item in e.OldItems)
                        {
                            if (m_Items.Contains(item))
                            {
                                m_Items.Remove(item);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // A batch insert in InsertNonAddedItems sets this flag, so it skips the notice that
            // would otherwise be raised here for every item.
            if (m_IsSuspended)
            {
                return;
            }
            base.SetChanged("Items");
        }

        /// <summary>
        /// Forwards the view's changing notice to the base document. PHI args carry more than a
        /// property name, so they go to their own SetChanging overload.
        /// </summary>
        private void OnContentChanging(object sender, PropertyChangingEventArgs e)
        {
            if(InUndoRedo)
            {
                return;
            }

            if (e is PHINotifyCollectionChangingEventArgs)
            {
                base.SetChanging((PHINotifyCollectionChangingEventArgs)e);
            }
            else
            {
                base.SetChanging(e.PropertyName);
            }
            
        }

        #endregion

        /// <summary>
        /// Attaches the changing handler to the view, the item handlers to items already in it, and
        /// finally the change handler. Because the change handler comes last, items present at this
        /// point are not copied into m_Items.
        /// </summary>
        public void SetNotificationChange()
        {

            m_Collection.RegisterOnPropertyChanging(OnContentChanging);

            foreach (TunItem x in m_Collection)
            {
                x.RegisterOnPropertyChanged(OnItemPropertyChanged);
                x.RegisterOnPropertyChanging(OnItemPropertyChanging);
            }
            m_Collection.RegisterOnCollectionChanged(OnContentChanged);
        }

        /// <summary>
        /// Runs after DataContractSerializer has filled m_Items. Every stored item is queued for
        /// the view, and the view is created fresh with no handlers.
        /// </summary>
        [OnDeserialized()]
        protected void Deserialized(StreamingContext context)
        {
            // A copy, so that RemoveRange on the buffer leaves m_Items untouched.
            m_ItemsToAdd = new List<TunItem>(m_Items);
            m_Collection = new PHIObservableCollectionWpf<TunItem>();
        }

        /// <summary>
        /// Moves at most 200 pending items into the view per call and returns true once none
        /// remain. A null buffer also returns true. With 450 pending, three calls move 200, 200 and
        /// 50 and return false, false and true.
        /// </summary>
        public bool InsertNonAddedItems()
        {
            bool result = true;

            int iStep = 200;

            if (m_ItemsToAdd == null)
            {
                return result;
            }

            lock (m_ItemsToAdd)
            {
                if (m_ItemsToAdd.Count != 0)
                {
                    iStep = Math.Min(m_ItemsToAdd.Count, iStep);
                    // Adding items raises OnContentChanged for each one. The flag stops each of
                    // those calls from reaching SetChanged.
                    m_IsSuspended = true;

                    int j = 0;
                    //inserting iStep items synchronized
                    while (j < iStep)
                    {
                        TunItem newItem = m_ItemsToAdd[j];
                        m_Collection.Add(newItem);
                        // Each item is validated as it enters the view.
                        newItem.ValidateTunnellingItem();
                        j++;
                    }
                    m_IsSuspended = false;
                    // The moved items are always the first iStep entries, so the front of the
                    // buffer is dropped.
                    m_ItemsToAdd.RemoveRange(0, iStep);
                    result = m_ItemsToAdd.Count == 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Changes to ErrorLeft, ErrorRight, Warning and WarningVisibility are not forwarded. Every
        /// other item property name goes to SetChanged.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName!="ErrorLeft" && e.PropertyName != "ErrorRight" && e.PropertyName != "Warning" && e.PropertyName != "WarningVisibility" )
                base.SetChanged(e.PropertyName);
        }

        /// <summary>
        /// Only items currently in the view record a change, always under the name ChangeItem and
        /// never under the property's own name. Items.Contains is a linear scan of the view.
        /// </summary>
        private void OnItemPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (!(sender is TunItem))
            {
                return;
            }
            if (Items.Contains((TunItem)sender))
            {
                base.SetChanging("ChangeItem");
            }
        }

        #region Properties

        /// <summary>
        /// The possibly filtered view. Code that needs every item uses InternalItems.
        /// </summary>
        public PHIObservableCollectionWpf<TunItem> Items
        {
            get { return m_Collection; }
        }

        /// <summary>
        /// The full list that gets serialized, including items hidden by Filter.
        /// </summary>
        public List<TunItem> InternalItems
        {
            get
            {
                return m_Items;
            }
        }

        /// <summary>
        /// A null m_Enable, which happens after Dispose, reads as an empty string.
        /// </summary>
        public string Enable
        {
            get
            {
                if(m_Enable!=null)
                {
                    return m_Enable;
                }
                return string.Empty;
            }
            set
            {
                // Assigning the same text does nothing, so no change is recorded and the
                // expression is not rebuilt.
                if (m_Enable == value)
                    return;
                if (InUndoRedo == false)
                {
                    base.SetChanging("Enable");
                }
                m_Enable = value;
                RecreateEnableExpression();
                base.SetChanged("Enable");

            }
        }

        /// <summary>
        /// The first call creates the expression, named after the compiled group name of FullName
        /// plus _Enable, so base.Editor must be set by then. Later calls only replace its source
        /// code.
        /// </summary>
        private void RecreateEnableExpression()
        {
            //create the enable expression
            if (m_EnableLogic == null)
            {
                m_EnableLogic = Cf.CreateExpr(Paths.ReturnCompiledGroupName(FullName, base.Editor.DocDirectory) + "_Enable", false);
            }
            bool result;
            // bool.TryParse ignores case, so TRUE, True and true all become the source true.
            // Anything else is passed through as written.
            if (bool.TryParse(Enable, out result))
            {
                m_EnableLogic.SourceCode = Enable.ToLower();
            }
            else
            {
                m_EnableLogic.SourceCode = Enable;
            }
        }

        public ILogicalExpr EnableLogic
        {
            get 
            {
                return m_EnableLogic;
            }
        }

        public bool IsOpening
        {
            get
            {
                return m_IsOpening;
            }
            set
            {
                m_IsOpening = value;
            }
        }

        #endregion

        #region functions

        /// <summary>
        /// Compiles for design time first, then lets the base class save.
        /// </summary>
        public override void Save()
        {
            BuildDll(false);
            base.Save();
        }
        /// <summary>
        /// The item goes into InternalItems first. Adding it to the view then raises
        /// OnContentChanged, which finds it already stored and only attaches handlers, so no second
        /// copy is made.
        /// </summary>
        public void AddItem(TunItem item)
        {
            if (!InUndoRedo)
            {
                base.SetChanging("Add");
            }
            InternalItems.Add(item);
            Items.Add(item);
        }

        /// <summary>
        /// Returns false without changing anything when the two items are equal or when oldItem is
        /// missing from either list. Otherwise it replaces oldItem at its own index in each list.
        /// </summary>
        public bool ChangeItem(TunItem oldItem, TunItem newItem)
        {
            if (oldItem.Equals(newItem))
                return false;

            if (!InUndoRedo)
            {
                base.SetChanging("ChangeItem");
            }

            int indMemCol = InternalItems.IndexOf(oldItem);
            int collIndex = Items.IndexOf(oldItem);

            if (indMemCol < 0)
            {
                return false;
            }

            if (collIndex < 0)
            {
                return false;
            }

            InternalItems[indMemCol] = newItem;
            Items[collIndex] = newItem;
            return true;

        }

        /// <summary>
        /// InternalItems is updated first, so the Remove branch of OnContentChanged finds nothing
        /// left to remove.
        /// </summary>
        public void RemoveItem(TunItem item)
        {
            if(!InUndoRedo)
            {
                base.SetChanging("Remove");
            }
            InternalItems.Remove(item);
            Items.Remove(item);
        }
        /// <summary>
        /// The same index is used for both lists, so it must point to the same item in each, as it
        /// does when the view is not filtered.
        /// </summary>
        public void RemoveItemAt(int index)
        {
            InternalItems.RemoveAt(index);
            Items.RemoveAt(index);
        }

        /// <summary>
        /// Clears the stored list as well as the view. Items hidden by a filter are removed too.
        /// </summary>
        public void RemoveAll()
        {
            if (!InUndoRedo)
            {
                base.SetChanging("RemoveAll");
            }
            InternalItems.Clear();
            Items.Clear();
        }

        #endregion

        /// <summary>
        /// Rebuilds the view from the full list. The from side is filtered on TagLeft and the to
        /// side on TagRight, and a null editor or an AllEditor leaves that side unfiltered. At most
        /// the first 200 matching items are shown at once, and the rest wait in m_ItemsToAdd.
        /// </summary>
        public void Filter(IEditor editorFrom, string sGroupFrom, IEditor editorTo, string sGroupTo)
        {
            // Rebuilding the view calls SetChanged. The flag is saved here and restored at the
            // end, so filtering leaves the dirty state as it was.
            bool isDirty = IsDirty;
            IList<TunItem> workItemList;

            if (editorFrom != null && !(editorFrom is AllEditor))
            {
                workItemList = Filtering(m_Items, true, editorFrom, sGroupFrom);
            }
            else
            {
                workItemList = m_Items;
            }

            if (editorTo != null && !(editorTo is AllEditor))
            {
                workItemList = Filtering(workItemList, false, editorTo, sGroupTo);
            }

            // The view is cleared before the buffer is replaced. m_Items is the full list, so it
            // stays intact while the view is rebuilt.
            m_Collection.Clear();

            m_ItemsToAdd.Clear();
            // Copying also matters when no filter applies and workItemList is m_Items itself,
            // because InsertNonAddedItems removes entries from the buffer.
            m_ItemsToAdd = new List<TunItem>(workItemList);

            InsertNonAddedItems();

            //Register the events
            m_Collection.RegisterOnCollectionChanged(OnContentChanged);

            m_Collection.RegisterOnPropertyChanging(OnContentChanging);

            base.SetChanged("Items");

            IsDirty = isDirty;
        }

        /// <summary>
        /// Keeps the items whose tag text on the chosen side resolves to at least one tag on
        /// editor.Server in the requested group, in their original order. For example, if an item's
        /// left text resolves to one tag on server S1 in group G1, a filter for S1 with group G1 or
        /// an empty group keeps it, while S1 with G2 drops it.
        /// </summary>
        private IList<TunItem> Filtering(IList<TunItem> items, bool isLeftSide, IEditor editor, string sGroup)
        {
            // Maps each tag text to the tags it resolves to. Items that share the same text add
            // their resolved tags to the same entry again.
            Dictionary<string, List<ITag>> lstMatchingTags = new Dictionary<string, List<ITag>>();
            foreach (TunItem x in items)
            {
                string tagName = (isLeftSide) ? x.TagLeft : x.TagRight;
                if (!string.IsNullOrEmpty(tagName))
                {
                    //enumerate all tags
                    GeneralTagEnumerator _enum = new GeneralTagEnumerator(tagName, null);
                    // Enumeration stops at the first part of the text that reports an error, so
                    // only tags found before it count.
                    while (_enum.MoveNext() && _enum.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                    {
                        ITag tag = _enum.FindTag(_enum.Current) as ITag;
                        if (tag != null)
                        {
                            if (!lstMatchingTags.ContainsKey(tagName))
                            {
                                lstMatchingTags.Add(tagName, new List<ITag>());
                            }
                            lstMatchingTags[tagName].Add(tag);
                        }
                        tag = null;
                    }

                    _enum.Dispose();
                    _enum = null;
                    tagName = null;
                }
            }

            IList<ITag> lstValidTags = new List<ITag>();

            // The localized all-groups name or an empty group means only the server is compared.
            // Any other value must also match the tag's group.
            if (sGroup == StringTable.AllEditor_Name)
            {
                foreach (KeyValuePair<string, List<ITag>> entry in lstMatchingTags)
                {
                    foreach (ITag tag in entry.Value)
                    {
                        if (tag.CommUri != null)
                        {
                            if (tag.CommUri.Server == editor.Server)
                            {
                                lstValidTags.Add(tag);
                            }
                        }
                    }
                }
            }
            else
            { 
                foreach (KeyValuePair<string, List<ITag>> entry in lstMatchingTags)
                {
                    foreach (ITag tag in entry.Value)
                    {
                        if (tag.CommUri != null)
                        {
                            if (tag.CommUri.Server == editor.Server)
                            {
                                if ((!string.IsNullOrEmpty(sGroup) && tag.CommUri.Group == sGroup) || string.IsNullOrEmpty(sGroup))
                                {
                                    lstValidTags.Add(tag);
                                }
                            }
                        }
                    }
                }
            }

            List<string> matchingTags = new List<string>();
            List<TunItem> cleanList;

            // Collects the texts that resolved to at least one valid tag, then keeps the items
            // whose text on the chosen side is one of them. Without any valid tag the result is
            // empty.
            if (lstValidTags.Count > 0)
            {
                foreach (KeyValuePair<string, List<ITag>> entry in lstMatchingTags)
                {
                    foreach (ITag tag in entry.Value)
                    {
                        if (lstValidTags.Contains(tag))
                        {
                            matchingTags.Add(entry.Key);
                        }
                    }
                }

                cleanList = new List<TunItem>();

                cleanList = new List<TunItem>(
                    from TunItem item in items
                    where matchingTags.Contains((isLeftSide) ? item.TagLeft : item.TagRight)
                    select item
                    );
                
            }
            else
            {
                cleanList = new List<TunItem>();
            }
            matchingTags.Clear(); matchingTags = null;
            lstMatchingTags.Clear(); lstMatchingTags = null;

            return cleanList;
        }
        /// <summary>
        /// Searches Enable, but only when it contains '@', and then both tags of every item in the
        /// full list. With replace set, every match in Enable is rewritten, last first, and the last
        /// match found in each item tag. The edit starts at Column+1 and spans Length-1 characters,
        /// so the leading '@' is kept. For
        /// example, Column 4 and Length 6 remove 5 characters from index 5 and insert newName
        /// there.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            // Matches from Enable and from both sides of every item are gathered into one list.
            // _toRemove marks where the current property's matches begin in it.
            List<MessageData> _list = new List<MessageData>();
            bool replacedEntries = false;
            int _toRemove = 0;
            if (Enable.Contains('@'))
            {
                _toRemove = _list.Count;
                SearchTags(searchEntry, Enable, _list, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);
                
                if (replace && _list.Count > _toRemove)
                {
                    replacedEntries = true;
                    // Every match is rewritten, last first, so the columns of the earlier ones stay
                    // valid. Column counts within its line, so the start of that line is added.
                    List<int> lineOffsets = GetMatchLineOffsets(searchEntry, Enable, "Enable", isCaseSensitive, isMatchWholeWord);
                    // i - _toRemove is the position of a match among the Enable matches. It
                    // indexes lineOffsets because GetMatchLineOffsets reports the same matches in
                    // the same order. Given Enable as x, a line break and @AB, a match with Column
                    // 0 and Length 3 on the second line has offset 2, so the two characters from
                    // index 3 are replaced.
                    for (int i = _list.Count - 1; i >= _toRemove; i--)
                    {
                        TunnelingEditorReference _ref = ((TunnelingEditorReference)_list[i].m_Reference);
                        int lineOffset = lineOffsets[i - _toRemove];
                        // Enable is assigned through its setter, so each rewrite records a change
                        // and rebuilds the expression.
                        Enable = Enable.Remove(lineOffset + _ref.Column + 1, _ref.Length - 1);
                        Enable = Enable.Insert(lineOffset + _ref.Column + 1, newName);
                    }
                }
            }

            foreach (TunItem item in InternalItems)
            {
                
                _toRemove = _list.Count;
                SearchTags(searchEntry, item.TagLeft, _list, GetEditorReference("Left Item"), isCaseSensitive, isMatchWholeWord);
                
                if (_list.Count > _toRemove)
                {
                    if (replace)
                    {
                        item.InReplaceAction = true;

                        replacedEntries = true;
                        // Only the latest match on this side is rewritten. Its Column is used
                        // without a line offset.
                        TunnelingEditorReference _ref = ((TunnelingEditorReference)_list[_list.Count - 1].m_Reference);
                        item.TagLeft = item.TagLeft.Remove(_ref.Column + 1, _ref.Length - 1);
                        item.TagLeft = item.TagLeft.Insert(_ref.Column + 1, newName);

                        item.InReplaceAction = false;
                    }
                    ((TunnelingEditorReference)_list[_list.Count - 1].m_Reference).Line = Items.IndexOf(item);
                }
                _toRemove = _list.Count;
                SearchTags(searchEntry, item.TagRight, _list, GetEditorReference("Right Item"), isCaseSensitive, isMatchWholeWord);
                if (_list.Count > _toRemove)
                {
                    if (replace)
                    {
                        item.InReplaceAction = true;

                        replacedEntries = true;
                        TunnelingEditorReference _ref = ((TunnelingEditorReference)_list[_list.Count - 1].m_Reference);
                        item.TagRight = item.TagRight.Remove(_ref.Column + 1, _ref.Length - 1);
                        item.TagRight = item.TagRight.Insert(_ref.Column + 1, newName);

                        item.InReplaceAction = false;
                    }
                    ((TunnelingEditorReference)_list[_list.Count - 1].m_Reference).Line = Items.IndexOf(item);
                }
            }

            if (replacedEntries)
            {
                // CurrentDispatcher belongs to the calling thread, so Save runs on that thread and
                // compiles the renamed tags.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() => { this.Save(); }));
            }
            return _list;
        }

        public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            if(string.IsNullOrEmpty(property))
            {
                return;
            }
            // Positions are counted within each line, which is why GetTagReferences adds line
            // offsets before editing multi-line text.
            string[] logicArry = property.Split('\n').ToList().ToArray();

            foreach (string ln in logicArry)
            {
                TagEnumerator tagEnum = new TagEnumerator(ln, null);
                while (tagEnum.MoveNext())
                {

                    string strWhole = tagEnum.Current?.TagFull?.Replace(" ", "");
                    string strSearchEntry = searchEntry?.Replace(" ", "");
                    string strWholeUpper = strWhole ?? "";
                    string strCompareUpper = strSearchEntry ?? "";
                    if (!isCaseSensitive)
                    {
                        strWholeUpper = strWholeUpper.ToUpper();
                        strCompareUpper = strCompareUpper.ToUpper();
                    }

                    //ignore "@" to search for all tags
                    if (strWholeUpper.StartsWith('@'.ToString()))
                    {
                        strWholeUpper = strWholeUpper.Substring(1, strWholeUpper.Length - 1);

                    }
                    //ignore "@" if it is typed in the searchEntry
                    if (strCompareUpper.StartsWith('@'.ToString()))
                    {
                        strCompareUpper = strCompareUpper.Substring(1, strCompareUpper.Length - 1);
                    }

                    if (isMatchWholeWord)
                    {
                        // A whole-word match needs equal text. A search entry of * matches every
                        // tag.
                        if (strWholeUpper.Equals(strCompareUpper) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(
                                strWhole,
                                new TunnelingEditorReference(((TunnelingEditorReference)ed).GetReferenceInfo(), tagEnum.Current.Position, tagEnum.Current.TagFull.Length, ed.GetReferenceInfo() != "Enable")
                                ));
                        }
                    }
                    else
                    {
                        // Wildcard rules without whole word: "*x*" means contains, "*x" means ends
                        // with, "x*" means starts with, and plain text means contains. The
                        // reference length is the full tag text, as for a whole-word match.
                        if (strCompareUpper.StartsWith('@'.ToString()))
                        {
                            strCompareUpper = strCompareUpper.Substring(1, strCompareUpper.Length - 1);
                            if (strWholeUpper.StartsWith(strCompareUpper) || searchEntry == "@*")
                            {
                                list.Add(CreateTagReference(
                                  strWhole,
                                  new TunnelingEditorReference(((TunnelingEditorReference)ed).GetReferenceInfo(), tagEnum.Current.Position, tagEnum.Current.TagFull.Length, ed.GetReferenceInfo() != "Enable")
                                  ));
                            }
                        }
                        else if (strCompareUpper.StartsWith("*") && strCompareUpper.EndsWith("*"))
                        {
                            // Every * is removed, including inner ones. A search entry of * alone
                            // becomes empty and so matches every tag.
                            strCompareUpper = strCompareUpper.Replace("*", "");
                            if (strWholeUpper.Contains(strCompareUpper))
                            {
                                list.Add(CreateTagReference(
                               strWhole,
                               new TunnelingEditorReference(((TunnelingEditorReference)ed).GetReferenceInfo(), tagEnum.Current.Position, tagEnum.Current.TagFull.Length, ed.GetReferenceInfo() != "Enable")
                               ));
                            }
                        }
                        else if (strCompareUpper.StartsWith("*"))
                        {
                            strCompareUpper = strCompareUpper.Substring(1, strCompareUpper.Length - 1);
                            if (strWholeUpper.EndsWith(strCompareUpper))
                            {
                                list.Add(CreateTagReference(
                               strWhole,
                               new TunnelingEditorReference(((TunnelingEditorReference)ed).GetReferenceInfo(), tagEnum.Current.Position, tagEnum.Current.TagFull.Length, ed.GetReferenceInfo() != "Enable")
                               ));
                            }
                        }
                        else if (strCompareUpper.EndsWith("*"))
                        {
                            strCompareUpper = strCompareUpper.Replace("*", "");
                            if (strWholeUpper.StartsWith(strCompareUpper))
                            {
                                list.Add(CreateTagReference(
                               strWhole,
                               new TunnelingEditorReference(((TunnelingEditorReference)ed).GetReferenceInfo(), tagEnum.Current.Position, tagEnum.Current.TagFull.Length, ed.GetReferenceInfo() != "Enable")
                               ));
                            }
                        }
                        else if (strWholeUpper.Contains(strCompareUpper) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(
                              strWhole,
                              new TunnelingEditorReference(((TunnelingEditorReference)ed).GetReferenceInfo(), tagEnum.Current.Position, tagEnum.Current.TagFull.Length, ed.GetReferenceInfo() != "Enable")
                              ));
                        }
                    }
                }

                tagEnum.Dispose();
                tagEnum = null;
            }
        }

        public override EditorReference GetEditorReference()
        {
            return new TunnelingEditorReference();
        }
        /// <summary>
        /// info names the searched property, such as Enable, Left Item or Right Item, and
        /// SearchTags copies it into each reference.
        /// </summary>
        public EditorReference GetEditorReference(string info)
        {
            return new TunnelingEditorReference(info);
        }

        /// <summary>
        /// The start of the line of each match, in the order SearchTags reports the matches.
        /// </summary>
        private List<int> GetMatchLineOffsets(string searchEntry, string property, string info, bool isCaseSensitive, bool isMatchWholeWord)
        {
            // Each line is searched alone, and each of its matches is given that line's start. The
            // offset grows by the line length plus one for the removed line break, so the text ab,
            // a line break, cd gives offsets 0 and 3.
            int offset = 0;
            List<int> offsets = new List<int>();
            foreach (string line in property.Split('\n'))
            {
                List<MessageData> found = new List<MessageData>();
                SearchTags(searchEntry, line, found, GetEditorReference(info), isCaseSensitive, isMatchWholeWord);
                foreach (MessageData match in found)
                    offsets.Add(offset);
                offset += line.Length + 1;
            }

            return offsets;
        }

        /// <summary>
        /// Only non-blank items from the full list are returned, including items hidden by a
        /// filter.
        /// </summary>
        public override IList<object> getLogicalObjects()
        {
            List<object> list = new List<object>();
            if (m_Items != null)
            {
                foreach (TunItem item in m_Items)
                {
                    if (!item.IsBlankItem)
                    {
                        list.Add(item);
                    }
                }
            }
            return list;
        }
        public override string getLogicalObjectDescription(object logicalObject)
        {
            return logicalObject.ToString();
        }

        /// <summary>
        /// TagSide Left Item gives the left tag text, and any other side gives the right one.
        /// Objects that are not TunItem fall back to ToString.
        /// </summary>
        public string getLogicalObjectDescription(object logicalObject, string TagSide)
        {
            if (logicalObject is TunItem)
            {
                if(TagSide == "Left Item")
                {
                    return ((TunItem)logicalObject).TagLeft;
                }
                return ((TunItem)logicalObject).TagRight;
            }
            return logicalObject.ToString();
        }
        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            return Res.GetBmpPackedImageUri("/Icons/TunDoc.ico", "TunnelingEditor");
        }


        /// <summary>
        /// Runs the base checks first, then checks Enable and every stored item, and adds one
        /// message per problem. It returns false if any check fails.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool result = base.Validate(ref errors, detailedValition);
            if (!string.IsNullOrEmpty(m_Enable))
            {
                // The literals true and false, in any case, are accepted without looking at their
                // tags.
                if (m_Enable.ToUpper().Equals("TRUE") || m_Enable.ToUpper().Equals("FALSE"))
                {
                }
                else
                {
                    TagEnumerator tagEnum = new TagEnumerator(m_Enable, null);                
                    while (tagEnum.MoveNext())
                    {
                        if (tagEnum.Current != null)
                        {
                            KeyValuePair<EnumTagStringErrors, string> error = tagEnum.Current.ErrorCode;
                            if (error.Key != EnumTagStringErrors.NoError)
                            {
                                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", error.Key, error.Value), Name, "Enable"), FullNameDocument, GetEditorReference("Enable")));
                                result = false;
                            }
                        }
                    }
                    tagEnum.Dispose();
                    tagEnum = null;
                }
            }

            // Each item is validated again here. Only items that end up with a non-empty Warning
            // produce a message.
            foreach(TunItem item in m_Items)
            {
                item.ValidateTunnellingItem();
                if (string.IsNullOrEmpty(item.Warning))
                {
                    continue;
                }

                string logic;
                int length;

                // The reference covers the whole left tag when ErrorLeft is set, and the whole
                // right tag otherwise.
                if (!string.IsNullOrEmpty(item.ErrorLeft))
                {
                    logic = "Left Item";
                    length = item.TagLeft.Length;
                }
                else
                {
                    logic = "Right Item";
                    length = item.TagRight.Length;
                }

                TunnelingEditorReference _reference = new TunnelingEditorReference(logic, 0, length, m_Items.IndexOf(item), true);
                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, item.Warning, string.Format("Item {0}", m_Items.IndexOf(item) + 1), "Items"), FullNameDocument, _reference));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Creates a new compiler and first compiles only the Enable expression with GenerateDll
        /// off. It then adds the expressions of every usable item and compiles again with
        /// GenerateDll on, returning that result.
        /// </summary>
        public override bool BuildDll(bool isRuntime = false)
        {
            string _name = Paths.ReturnCompiledGroupName(Name, base.Editor.DocDirectory);

            Cp = Cf.CreateCompiler(true);
            Cp.GenerateDll = false;

            //create the enable expression
            RecreateEnableExpression();
            Cp.Units.Add(m_EnableLogic);

            Cp.Name = _name;
            Cp.Path = Folder;
            Cp.Compile(false);

            //add logic units and expressions
            int i = 0;

            // i counts only items whose expressions are added, and ItemRow is set before the
            // checks. With items A valid, B in error and C valid, A gets row 0, B gets row 1 and
            // is skipped, and C also gets row 1.
            foreach (TunItem item in InternalItems)
            {
                if (item.IsBlankItem)
                {
                    continue;
                }
                item.ItemRow = i;
                item.ValidateTunnellingItem();

                if (item.Direction == TunDirection.None)
                {
                    continue;
                }
                if (item.HasError)
                {
                    continue;
                }

                item.GenerateExpression(Cf, _name);

                try
                {
                    bool addLeft = false;
                    bool addRight = false;

                    // FromTo adds the left expression, ToFrom the right one, and Both adds both.
                    if (item.Direction == TunDirection.FromTo || item.Direction == TunDirection.Both)
                    {
                        addLeft = true;
                    }
                    if (item.Direction == TunDirection.ToFrom || item.Direction == TunDirection.Both)
                    {
                        addRight = true;
                    }

                    if (!addLeft && !addRight)
                    {
                        item.HasError = true;
                        continue;
                    }

                    if (addLeft)
                    {
                        Cp.Units.Add(item.TagExpressionLeft);
                    }
                    if (addRight)
                    {
                        Cp.Units.Add(item.TagExpressionRight);
                    }
                }
                catch (Exception)
                {
                    item.HasError = true;
                    continue;
                }
                i++;
            }

            Cp.GenerateDll = true;
            return Cp.Compile(false);
        }

        /// <summary>
        /// A linear search of the full list using TunItem.Equals, so items hidden by a filter also
        /// count.
        /// </summary>
        public bool ContainsItem(TunItem tunItem)
        {
            foreach (TunItem item in InternalItems)
            {
                if (item.Equals(tunItem))
                {
                    return true;
                }
            }
            return false;
        }

        #region Dispose Pattern

        /// <summary>
        /// Runs once. Handlers are removed from the view before it is cleared, so clearing it does
        /// not reach m_Items. An item is disposed once for each list that holds it, and most items
        /// are in both the view and m_Items.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_IsDisposed)
            {
                return;
            }
            if (disposing)
            {
                if (m_Collection != null)
                {
                    m_Collection.UnregisterOnCollectionChanged(OnContentChanged);
                    m_Collection.UnregisterOnPropertyChanging(OnContentChanging);

                    foreach (TunItem item in m_Collection)
                    {
                        item.UnregisterOnPropertyChanged(OnItemPropertyChanged);
                        item.UnregisterOnPropertyChanging(OnItemPropertyChanging);
                        item.Dispose();
                    }

                    m_Collection.Clear();
                    m_Collection = null;
                }

                if (m_Items != null)
                {
                    foreach (TunItem item in m_Items)
                    {
                        item.Dispose();
                    }
                    m_Items.Clear(); 
                    m_Items = null;
                }

                if (m_ItemsToAdd != null)
                {
                    foreach (TunItem item in m_ItemsToAdd)
                    {
                        item.Dispose();
                    }
                    m_ItemsToAdd.Clear();
                    m_ItemsToAdd = null;
                }

                if (m_EnableLogic != null)
                {
                    m_EnableLogic.Dispose();
                    m_EnableLogic = null;
                }
                if (Cp != null)
                {
                    Cp.Dispose();
                    Cp = null;
                }

                // With m_Enable null, Enable reads as an empty string.
                m_Enable = null;
            }

            base.Dispose(disposing);
            m_IsDisposed = true;
        }

        #endregion
    }
}
