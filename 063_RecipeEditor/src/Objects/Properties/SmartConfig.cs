/*
 * Holds a serializable recipe setting made of an observable list of SmartItem entries, a content
 * string and a modified date, and passes changes in the list and its entries up through the
 * inherited SetChanging/SetChanged and SetChildChanging/SetChildChanged calls. The constructor
 * wires no handlers, so SetNotficationChanges or SetItems must run before any list or entry change
 * is reported. Entry events are re-raised under the outer name "SmartItems", and list adds and
 * removes become child events typed "Add" or "Remove". InUndoRedo is pushed down to every entry
 * and silences the list's pre-change notices. Dispose unhooks the handlers, disposes the entries
 * and drops the list.
 */
using ConfigSuite;
using Editors;
using Kernel.Collections;
using Memento;
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using Kernel.Messages;
using System.Linq;
using Kernel.Tag;
using WPFHelpers.Collections;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using Microsoft.Windows.Controls.PropertyGrid;
using Kernel;
using WPFHelpers.Controls;
using WPFHelpers;

namespace RecipeEditor.Objects.Properties
{
    /// <summary>
    /// The fixed contract and member names decide the persisted shape, so the C# fields can be
    /// renamed while the DataMember names stay.
    /// </summary>
    [DataContract(Name = "SmartConfig", Namespace = "RecipeEditor.Objects.Properties")]
    public class SmartConfig : AbstractPropertyContainer, ICloneable, IReferencedObject
    {
        [DataMember(Name = "SmartItems")]
        PHIObservableCollectionWpf<SmartItem> m_items;

        [DataMember(Name = "SmartContent")]
        string m_strSmartContent;

        [DataMember(Name = "ModifiedDate")]
        DateTime m_dtiModifiedDate;

        /// <summary>
        /// Not a data member; it only stops Dispose from running its cleanup twice.
        /// </summary>
        bool m_bDisposed;

        /// <summary>
        /// Clone passes false so the copy holds only the cloned entries and not an extra default
        /// SmartItem(true).
        /// </summary>
        public SmartConfig(bool addNewItem = true)
        {
            // DataContractSerializer does not run constructors, so these defaults apply only to
            // objects built in code.
            m_items = new PHIObservableCollectionWpf<SmartItem>();
            m_strSmartContent = "";
            m_dtiModifiedDate = DateTime.MinValue;

            if (addNewItem)
            {
                SmartItems.Add(new SmartItem(true));
            }
        }

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Config)]
        [AttributeHelper.AttributeDisplayName("DisplayName_SmartConfig")]
        [AttributeHelper.AttributeDescription("Description_SmartConfig")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        public PHIObservableCollectionWpf<SmartItem> SmartItems
        {
            get { return m_items; }
            // Assigning here swaps the list without change notices or handler wiring; SetItems
            // keeps the same instance and reports the change.
            set { m_items = value; }
        }

        [Browsable(false)]
        public DateTime ModifiedDate
        {
            get { return m_dtiModifiedDate; }
            set { m_dtiModifiedDate = value; }
        }

        [Browsable(false)]
        public string SmartContent
        {
            get { return m_strSmartContent; }
            set { m_strSmartContent = value; }
        }

        public override bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set
            {
                // Only an actual change walks the list, so setting the same value again costs
                // nothing.
                if (m_bInUndoRedo != value)
                {
                    m_bInUndoRedo = value;

                    foreach (SmartItem item in SmartItems)
                    {
                        item.InUndoRedo = value;
                    }
                }
            }
        }

        /// <summary>
        /// Relays an entry's change as a child change of "SmartItems"; IsExp and IsUnique are
        /// dropped first and raise nothing.
        /// </summary>
        void SmartItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string name;

            if (e.PropertyName == "IsExp" || e.PropertyName == "IsUnique")
            {
                return;
            }

            // A PHI argument keeps its child object and change type, and its sub-property name
            // wins when set. For example, PropertyName "Value" with an empty sub-name is forwarded
            // as ("SmartItems", "Value", child, type).
            if (e is PHIPropertyChangedEventArgs)
            {
                PHIPropertyChangedEventArgs args = e as PHIPropertyChangedEventArgs;

                if (!string.IsNullOrEmpty(args.SubPropertyName))
                {
                    name = args.SubPropertyName;
                }
                else
                {
                    name = e.PropertyName;
                }

                SetChildChanged(new PHIPropertyChangedEventArgs("SmartItems", name, args.ChildObject, args.ChangedType));
                return;
            }

            // A sender that is not a SmartItem gives no child to report, so only a plain change of
            // the list is raised.
            if ((sender is SmartItem) == false)
            {
                SetChanged("SmartItems");
                return;
            }

            SetChildChanged(new PHIPropertyChangedEventArgs("SmartItems", e.PropertyName, sender, "Changed"));
        }

        /// <summary>
        /// Mirrors SmartItem_PropertyChanged for pre-change notices, but with no IsExp/IsUnique
        /// filter, so those names do reach SetChildChanging.
        /// </summary>
        void SmartItem_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            string name;

            if (e is PHIPropertyChangingEventArgs)
            {
                PHIPropertyChangingEventArgs args = e as PHIPropertyChangingEventArgs;

                if (!string.IsNullOrEmpty(args.SubPropertyName))
                {
                    name = args.SubPropertyName;
                }
                else
                {
                    name = e.PropertyName;
                }

                SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", name, args.ChildObject, args.ChangingType));
                return;
            }

            if ((sender is SmartItem) == false)
            {
                SetChanging("SmartItems");
                return;
            }

            // The fallback tags a pre-change notice with "Changed", as the post-change handler
            // does.
            SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", e.PropertyName,
                sender, "Changed"));
        }

        /// <summary>
        /// Hooks the list and every current entry to this container. Each registration first drops
        /// an earlier one of the same handler, so calling it again still reports each change once.
        /// </summary>
        public void SetNotficationChanges()
        {
            SmartItems.RegisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(SmartItems_CollectionChanged));
            SmartItems.RegisterOnPropertyChanging(new PropertyChangingEventHandler(SmartItems_PropertyChanging));

            foreach (SmartItem item in SmartItems)
            {
                // Each entry's own wiring runs before this container hooks the entry.
                item.SetNotificationChanges();
                item.RegisterOnPropertyChanged(new PropertyChangedEventHandler(SmartItem_PropertyChanged));
                item.RegisterOnPropertyChanging(new PropertyChangingEventHandler(SmartItem_PropertyChanging));
                // Gives every entry this container's GetItemIndex lookup.
                item.RegisterGetItemIndex(GetItemIndex);
            }
        }

        public void SetItems(WPFHelpers.Collections.PHIObservableCollectionWpf<SmartItem> collection)
        {
            // The pre-change notice is skipped during undo or redo, while the closing SetChanged
            // always fires.
            if (InUndoRedo == false)
            {
                SetChanging("SmartItems");
            }

            // The existing list instance keeps its contents replaced, so handlers already on the
            // list stay attached.
            SmartItems.SetCollection(collection);

            // Rewiring hooks the entries that arrived with the new collection, and re-registration
            // keeps the older ones from reporting twice.
            SetNotficationChanges();
            SetChanged("SmartItems");
        }

        void SmartItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With no arguments there is nothing to break down, so a generic list change is
            // raised.
            if (e == null)
            {
                SetChanged("SmartItems");
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count > 0)
                    {
                        // Each added entry gets a child "Add" event and runs its own wiring; this
                        // container's handlers on it are only added by SetNotficationChanges.
                        foreach (SmartItem smartItem in e.NewItems)
                        {
                            SetChildChanged(new PHIPropertyChangedEventArgs("SmartItems", "SmartItems", smartItem, "Add"));
                            smartItem.SetNotificationChanges();
                        }
                        // One summary change follows the per-entry events, so listeners see the
                        // items first and then the list.
                        SetChanged("SmartItems");
                    }
                    else
                    {
                        SetChanged("SmartItems");
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems.Count > 0)
                    {
                        foreach (SmartItem smartItem in e.OldItems)
                        {
                            SetChildChanged(new PHIPropertyChangedEventArgs("SmartItems", "SmartItems", smartItem, "Remove"));
                        }
                        SetChanged("SmartItems");
                    }
                    else
                    {
                        SetChanged("SmartItems");
                    }
                    break;
                // Replace, Move and Reset carry no per-entry report and become a generic list
                // change.
                default:
                    SetChanged("SmartItems");
                    break;
            }
        }

        /// <summary>
        /// Turns the list's pre-change notices, keyed by operation name, into child "changing"
        /// events; during undo or redo nothing is raised.
        /// </summary>
        void SmartItems_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            PHINotifyCollectionChangingEventArgs args;

            if (InUndoRedo == true)
            {
                return;
            }

            // Add, AddRange and AddRemoveRange all map to an "Add" notice with a null child, since
            // the new items are not known yet.
            if (e.PropertyName == "Add")
            {
                SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", e.PropertyName, null, "Add"));
            }
            else if (e.PropertyName == "AddRange")
            {
                SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", e.PropertyName, null, "Add"));
            }
            else if (e.PropertyName == "AddRemoveRange")
            {
                SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", e.PropertyName, null, "Add"));
            }
            else if (e.PropertyName == "Remove" || e.PropertyName == "RemoveAt")
            {
                // A removal with PHI arguments passes the item's index as the child object, so a
                // remove at index 2 is reported with 2. Without those arguments it falls back to a
                // generic notice.
                if (e is PHINotifyCollectionChangingEventArgs)
                {
                    args = e as PHINotifyCollectionChangingEventArgs;
                    SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", e.PropertyName, args.ItemIndex, "Remove"));
                }
                else
                {
                    SetChanging("SmartItems");
                }
            }
            else if (e.PropertyName == "RemoveRange")
            {
                // A range removal names no single item, so the child is null.
                SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", e.PropertyName, null, "Remove"));
            }
            else
            {
                SetChanging("SmartItems");
            }
        }

        public override String getIndex()
        {
            // Returns the same page name whatever the state.
            return "SmartRecipeExamples.htm";
        }

        #region ICloneable Members

        public object Clone()
        {
            // Only the entries are deep-copied; SmartContent and ModifiedDate keep the constructor
            // defaults and no handlers are wired on the copy.
            SmartConfig smartConfig = new SmartConfig(false);

            foreach (SmartItem item in SmartItems)
            {
                smartConfig.SmartItems.Add(item.Clone() as SmartItem);
            }

            return smartConfig;
        }

        #endregion

        #region IReferencedObject Members

        public EditorReference GetEditorReference()
        {
            // The reference uses the first entry's Tag; an empty list yields an empty tag, still
            // typed "SmartItem".
            SmartItem item = SmartItems.FirstOrDefault();

            if (item == null)
            {
                return new RecipeEditorReference("", "SmartItem");
            }

            return new RecipeEditorReference(item.Tag, "SmartItem");
        }

        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so neither the list cleanup nor base.Dispose runs again.
            if (m_bDisposed)
            {
                return;
            }
            if (disposing == true)
            {
                if (SmartItems != null)
                {
                    // List handlers come off before the entries are touched, so clearing below
                    // raises nothing into this object.
                    SmartItems.UnregisterOnPropertyChanging(SmartItems_PropertyChanging);
                    SmartItems.UnregisterOnCollectionChanged(SmartItems_CollectionChanged);

                    for (int i = 0; i < m_items.Count; i++)
                    {
                        foreach (var item in SmartItems)
                        {
                            if (item != null)
                            {
                                item.UnregisterOnPropertyChanged(SmartItem_PropertyChanged);
                                item.UnregisterOnPropertyChanging(SmartItem_PropertyChanging);
                            }
                        }

                        m_items[i].UnregisterOnPropertyChanged(SmartItem_PropertyChanged);
                        m_items[i].UnregisterOnPropertyChanging(SmartItem_PropertyChanging);
                        // Each entry is unhooked, disposed and then nulled in place before the
                        // list is cleared.
                        m_items[i].Dispose();
                        m_items[i] = null;
                    }

                    m_items.Clear();
                    // SmartItems is null after disposal, so any later member that reads it will
                    // fail.
                    m_items = null;
                }

                m_strSmartContent = null;
            }

            // The base runs for both disposing values; the flag is set only after it returns.
            base.Dispose(disposing);
            m_bDisposed = true;
        }

        #endregion

        public int GetItemIndex(SmartItem item)
        {
            // Returns -1 when the entry is not in the list.
            return SmartItems.IndexOf(item);
        }
    }
}
