/*
 * Presents one OPC HDA item's stored settings to WPF bindings, and to the editor's undo and dirty
 * tracking. Each property reads and writes the OPCHDAItemProperties object behind
 * ItemAllocator.Selected; most setters ignore null or unchanged values, raise PropertyChanging,
 * write the value, then raise PropertyChanged. The wrapper subscribes to its own events:
 * PropertyChanging hands the wrapper and the property name to View.PushOPCHDAListMemento, and
 * PropertyChanged marks View.Document dirty. The start time and the end time each have a mode
 * chosen by an index (0 date, 1 free text, other values the "now" label), and a display string is
 * kept in step with that mode. Tag renames are checked against the tags in View.Items, and Item
 * changes are written into the matching tag's communication URI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Editors.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using OPCHDAClientEditor.OPCHDAKernel;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;

namespace OPCHDAClientEditor.Controls
{
    /// <summary>
    /// Handlers receive the wrapper and the object that was cloned, not the copy; the copy stays in
    /// the wrapper and is read through ItemObject.
    /// </summary>
    public delegate void CloneHDAItemDelegate(OPCHDAItemWrapper sender, object cloneData);

    public class OPCHDAItemWrapper : INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// Shared by every wrapper; each new-item constructor asks it for a fresh item to place in
        /// its allocator.
        /// </summary>
        private static OPCHDAFactory factory = new OPCHDAFactory();
        /// <summary>
        /// Tag text held just before the most recent accepted rename.
        /// </summary>
        private string _OldTag;
        /// <summary>
        /// Raw start-time text before StartTimeValue formats it: DateTime.ToString() output, the
        /// free-text StartTime, or the "now" label.
        /// </summary>
        private string _StartTimeValue;
        private string _EndTimeValue;
        /// <summary>
        /// Checked by ProcessPropertyChanging; while it is true, changes are not pushed as
        /// mementos.
        /// </summary>
        private bool InUndoRedo;
        public string[] syncList;

        /// <summary>
        /// Rise the event after a IOPCHDAItem is clone.
        /// </summary>
        public event CloneHDAItemDelegate OnCloneHDAItem;
        /// <summary>
        /// Works only on ICloneable items; any other object returns at once and leaves the clone
        /// state untouched. IsCloning is true for the whole call, including while OnCloneHDAItem
        /// handlers run.
        /// </summary>
        protected void CloneHDAItem(object item)
        {
            if (!(item is ICloneable))
                return;
            IsCloning = true;
            object original = item;
            object oObj = ((ICloneable)item).Clone();
            // A null clone leaves IsCloned and ObjectToCopy as they were, yet the event still
            // fires.
            if (oObj != null)
            {
                IsCloned = true;
                ObjectToCopy = oObj;
            }
            OnCloneHDAItem?.Invoke(this, original);
            IsCloning = false;
        }
        #endregion //Variables
        #region Constructors
        /// <summary>
        /// Standar Constructor
        /// </summary>
        public OPCHDAItemWrapper()
        {
            // SyncList must exist before StartList fills its two slots. No View is set here, so
            // View must be assigned before any setter or change handler that reads it runs.
            SyncList = new string[2];
            IsNew = true;
            StartList();
            InitializePropertiesChanged();
            ItemAllocator = new ItemAllocator<IOPCHDAItem>(factory.Create());
        }
        /// Builder by View
        public OPCHDAItemWrapper(OPCHDAView view)
        {
            SyncList = new string[2];
            // Index starts at -1 here instead of the default 0; the Tag setter uses Index as the
            // row position in View.OPCHDAList.
            Index = -1;
            IsNew = true;
            StartList();
            InitializePropertiesChanged();
            ItemAllocator = new ItemAllocator<IOPCHDAItem>(factory.Create());
            View = view;
        }
        public OPCHDAItemWrapper(object data, OPCHDAView view)
        {
            // View is set first because the Update calls below can reach the date and index
            // setters, and both read View.
            SyncList = new string[2];
            View = view;
            ItemAllocator = new ItemAllocator<IOPCHDAItem>(data);
            // Rebuilds the display strings from the stored modes. These calls run before
            // InitializePropertiesChanged and before the allocator handler is attached, so events
            // raised while a missing date is defaulted reach no subscribers: no memento and no
            // dirty flag.
            UpdateStartTimeValue((ItemAllocator.Selected as OPCHDAItemProperties).StartTimeIndex);
            UpdateEndTimeValue((ItemAllocator.Selected as OPCHDAItemProperties).EndTimeIndex);
            // Changes reported by the allocator itself also mark the document dirty.
            ItemAllocator.PropertyChanged += new PropertyChangedEventHandler(ProcessPropertyChanged);
            IsNew = false;
            StartList();
            InitializePropertiesChanged();
        }
        /// <summary>
        /// Chains to the data constructor, then records whether the item came from a clone; running
        /// StartList again only rewrites the same two labels.
        /// </summary>
        public OPCHDAItemWrapper(OPCHDAView view, object item, bool bCloned) : this(item, view)
        {
            IsCloned = bCloned;
            StartList();
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// Every property below casts Selected to OPCHDAItemProperties with as, so if Selected is
        /// some other type the cast yields null and the property throws NullReferenceException.
        /// </summary>
        public IItemAllocator ItemAllocator { get; }
        /// <summary>
        /// Get or Set if the C7IOPCHDAItem its New o Already exist.
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// Get or Set the main view of the object.
        /// </summary>
        public OPCHDAView View { get; set; }
        /// <summary>
        /// Get or Set the tag to use with the DA Item.
        /// </summary>
        public string Tag
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).Tag;
            }
            set
            {
                // Null is ignored, and an unchanged tag returns before any event is raised, so no
                // memento is pushed.
                if (value == null)
                    return;
                //Check to change if is not the same
                if (value == (ItemAllocator.Selected as OPCHDAItemProperties).Tag) return;
                // A leading "@" is stripped before the compare and the in-use check, e.g. "@Pump1"
                // becomes "Pump1"; "@" followed by the current tag counts as unchanged.
                if (value.StartsWith("@"))
                {
                    value = value.Substring(1);
                    if (value == (ItemAllocator.Selected as OPCHDAItemProperties).Tag) return;
                }
                // On a clash, the text box in the row at position Index of View.OPCHDAList is
                // reset to the current tag so the rejected text does not stay shown. No events are
                // raised and nothing is stored.
                if (IsTagInUse(value))
                {
                    PhiTextBox box = WPFHelper.FindVisualChild<PhiTextBox>(WPFHelper.FindAllVisualChild<ListBoxItem>(View.OPCHDAList)[Index]);
                    box.Valor = Tag;
                    return;
                }
                OnPropertyChanging("Tag");
                _OldTag = (ItemAllocator.Selected as OPCHDAItemProperties).Tag;
                // OldTag is written only while it is empty, so after several renames it keeps the
                // first tag, while _OldTag follows the latest one.
                if (string.IsNullOrEmpty((ItemAllocator.Selected as OPCHDAItemProperties).OldTag))
                {
                    (ItemAllocator.Selected as OPCHDAItemProperties).OldTag = _OldTag;
                }
                (ItemAllocator.Selected as OPCHDAItemProperties).Tag = value;
                OnPropertyChanged("Tag");
            }
        }
        /// <summary>
        /// Returns true at the first item in View.Items whose tag matches, after showing a message
        /// box naming the tag; the compare uses upper-cased text, and empty tags are skipped. A
        /// trailing bracketed index is also tried without the brackets: "Tank[3]" matches an
        /// existing "Tank" as well as "Tank[3]".
        /// </summary>
        private bool IsTagInUse(string tagName)
        {
            int q = 0;
            string itemTag = tagName;
            if (itemTag.EndsWith("]"))
                itemTag = itemTag.Substring(0, tagName.LastIndexOf("["));
            using (IEnumerator<DataWrapper<OPCHDAItemWrapper>> enumerator = View.Items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DataWrapper<OPCHDAItemWrapper> current = enumerator.Current;
                    if (string.IsNullOrEmpty(current.Data.Tag))
                        continue;
                    if (tagName.ToUpper() == current.Data.Tag.ToUpper() || itemTag.ToUpper() == current.Data.Tag.ToUpper())
                        ++q;
                    // q counts matches, but this check returns on the first one, so q never goes
                    // past 1.
                    if (q > 0)
                    {
                        CustomMessageBox.Show(Application.Current.MainWindow,
                            string.Format("The tag {0} is already in use",
                                tagName));
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Get or Set the item to use with the DA Tag.
        /// </summary>
        public string Item
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).Item;
            }
            set
            {
                // Null and unchanged values are ignored before any event is raised.
                if (value == null)
                    return;
                if (value == (ItemAllocator.Selected as OPCHDAItemProperties).Item)
                    return;
                OnPropertyChanging(nameof(Item));
                (ItemAllocator.Selected as OPCHDAItemProperties).Item = value;
                OnPropertyChanged(nameof(Item));
                // ItemHda is derived from Item, so it is announced as well.
                OnPropertyChanged("ItemHda");
                // The tag is looked up as "@" plus Tag, and only the enumerator's first result is
                // used. If there is no result, or its main tag has no manager, no URI is written.
                GeneralTagEnumerator generalTagEnumerator = new GeneralTagEnumerator("@" + Tag, null);
                if (generalTagEnumerator.MoveNext())
                {
                    TagManager managerFromTagName = TagManager.GetManagerFromTagName(generalTagEnumerator.Current.MainTag);
                    if (managerFromTagName == null)
                        return;
                    ITag tag = managerFromTagName.GetTag(Tag, false);
                    // Builds a URI from the document name as Group, the OPC_HDA server name and
                    // the new Item. Its Uri text is stored on the tag's Comm value, and then the
                    // URI is disposed.
                    ICommURI evalue = new CommURI("");
                    evalue.Group = View.m_OPCHDADocument.Name;
                    evalue.Server = ServerType.OPC_HDA.ToString();
                    evalue.Item = Item;
                    tag.Comm.Value = evalue.Uri;
                    evalue.Dispose();
                }
                generalTagEnumerator.Dispose();
            }
        }
        /// <summary>
        /// Get or Set the Item property De the DA Item.
        /// </summary>
        public string ItemHda
        {
            get
            {
                // Field 0 of Item, as StringLine reads it with '-' as the separator.
                return StringLine.GetElement(Item, 0, '-');
            }
            set
            {
                if (value == null || value == StringLine.GetElement(Item, 0, '-'))
                    return;
                // Rewrites only that field and goes through the Item setter, so undo, dirty
                // marking and the tag URI update all happen there.
                Item = StringLine.SetElement(Item, 0, value, '-');
            }
        }
        /// <summary>
        /// Get or Set the StartTime property De the DA Item.
        /// </summary>
        public string StartTime
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).StartTime;
            }
            set
            {
                if (value == null)
                    return;
                if (value == (ItemAllocator.Selected as OPCHDAItemProperties).StartTime)
                    return;
                // Text entry switches the start to mode 1. View.InUndoRedo is raised around the
                // follow-on updates so that a date defaulted on the way does not raise its own
                // PropertyChanging; the one raised here covers this edit.
                OnPropertyChanging("StartTime");
                (ItemAllocator.Selected as OPCHDAItemProperties).StartTime = value;
                View.InUndoRedo = true;
                StartTimeValue = value;
                if (StartTimeIndex != 1)
                    StartTimeIndex = 1;
                View.InUndoRedo = false;
                OnPropertyChanged("StartTime");
            }
        }
        /// <summary>
        /// Get or Set the EndtTime property De the DA Item.
        /// </summary>
        public string EndTime
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).EndTime;
            }
            set
            {
                if (value == null)
                    return;
                if (value == (ItemAllocator.Selected as OPCHDAItemProperties).EndTime)
                    return;
                // Same steps as StartTime, for the end time, switching it to mode 1.
                OnPropertyChanging("EndTime");
                (ItemAllocator.Selected as OPCHDAItemProperties).EndTime = value;
                this.View.InUndoRedo = true;
                EndTimeValue = value;
                if (this.EndTimeIndex != 1)
                    EndTimeIndex = 1;
                this.View.InUndoRedo = false;
                OnPropertyChanged("EndTime");
            }
        }

        public DateTime StartTimeDate
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).StartTimeDate;
            }
            set
            {
                // Dates are compared through ToString(), so two dates with the same text count as
                // unchanged, for example dates differing only in milliseconds.
                if (value.ToString() == (ItemAllocator.Selected as OPCHDAItemProperties).StartTimeDate.ToString())
                    return;
                // PropertyChanging is skipped while View.InUndoRedo is set, which is the case when
                // this setter runs inside the StartTime update chain.
                if (!this.View.InUndoRedo)
                    OnPropertyChanging("StartTimeDate");
                (ItemAllocator.Selected as OPCHDAItemProperties).StartTimeDate = value;
                this.View.InUndoRedo = true;
                StartTimeValue = value.ToString();
                // Picking a date switches the start to mode 0; the index setter then rebuilds
                // StartTimeValue from the date.
                if (StartTimeIndex != 0)
                    StartTimeIndex = 0;
                this.View.InUndoRedo = false;
                OnPropertyChanged("StartTimeDate");
            }
        }

        public DateTime EndTimeDate
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).EndTimeDate;
            }
            set
            {
                // Same comparison and undo rules as StartTimeDate, applied to the end date, which
                // switches the end to mode 0.
                if (value.ToString() == (ItemAllocator.Selected as OPCHDAItemProperties).EndTimeDate.ToString())
                    return;
                if (!this.View.InUndoRedo)
                    OnPropertyChanging("EndTimeDate");
                (ItemAllocator.Selected as OPCHDAItemProperties).EndTimeDate = value;
                this.View.InUndoRedo = true;
                EndTimeValue = value.ToString();
                if (EndTimeIndex != 0)
                    EndTimeIndex = 0;
                this.View.InUndoRedo = false;
                OnPropertyChanged("EndTimeDate");
            }
        }

        /// <summary>
        /// Get or Set the StartTimeIndex property De the DA Item.
        /// </summary>
        public int StartTimeIndex
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).StartTimeIndex;
            }
            set
            {
                if (value != (ItemAllocator.Selected as OPCHDAItemProperties).StartTimeIndex)
                {
                    // Only a change to mode 2 raises PropertyChanging here, because changes to 0
                    // or 1 come from the date and text setters, which raise their own.
                    // PropertyChanged is raised in every case.
                    if (value == 2)
                        OnPropertyChanging("StartTimeIndex");
                    ((ItemAllocator.Selected as OPCHDAItemProperties).StartTimeIndex) = value;
                    // The new mode is copied into View.STIndex before the display text is rebuilt
                    // for it.
                    View.STIndex = (ItemAllocator.Selected as OPCHDAItemProperties).StartTimeIndex;
                    UpdateStartTimeValue(value);
                    OnPropertyChanged("StartTimeIndex");
                }
            }
        }
        /// <summary>
        /// Get or Set the EndTimeIndex property De the DA Item.
        /// </summary>
        public int EndTimeIndex
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).EndTimeIndex;
            }
            set
            {
                if (value != (ItemAllocator.Selected as OPCHDAItemProperties).EndTimeIndex)
                {
                    // Same rules as StartTimeIndex; the end mode is copied into View.ETIndex.
                    if (value == 2)
                        OnPropertyChanging("EndTimeIndex");
                    (ItemAllocator.Selected as OPCHDAItemProperties).EndTimeIndex = value;
                    View.ETIndex = (ItemAllocator.Selected as OPCHDAItemProperties).EndTimeIndex;
                    UpdateEndTimeValue(value);
                    OnPropertyChanged("EndTimeIndex");
                }
            }
        }
        /// <summary>
        /// Get or Set the StartTimeValue property De the DA Item.
        /// </summary>
        public string StartTimeValue
        {
            get
            {
                // A value starting with a digit is taken as a date and shown in the project's date
                // format; other text, such as the "now" label, is shown as is. A value not set yet
                // (a new item) or a start tag not chosen yet reads as empty.
                if (string.IsNullOrEmpty(_StartTimeValue))
                {
                    return "";
                }
                else if (char.IsNumber(_StartTimeValue[0]))
                {
                    // Convert.ToDateTime parses with the current culture, matching the
                    // DateTime.ToString() text that UpdateStartTimeValue stores; stored text that
                    // starts with a digit but is not a date throws here.
                    DateTime time = System.Convert.ToDateTime(_StartTimeValue);
                    return time.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                }
                else
                {
                    return _StartTimeValue;
                }
            }
            set
            {
                // Stores the raw text; the formatting happens on every read.
                _StartTimeValue = value;
                OnPropertyChanged(nameof(StartTimeValue));
            }
        }

        /// <summary>
        /// Get or Set the EndTimeValue property De the DA Item.
        /// </summary>
        public string EndTimeValue
        {
            get
            {
                // Same reading rules as StartTimeValue: text starting with a digit is parsed with
                // the current culture and reformatted, other text is returned as is, and empty
                // text reads as "".
                if (!string.IsNullOrEmpty(_EndTimeValue) && char.IsNumber(_EndTimeValue[0]))
                {
                    DateTime time = System.Convert.ToDateTime(_EndTimeValue);
                    return time.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                }
                else if (!string.IsNullOrEmpty(_EndTimeValue))
                {
                    return _EndTimeValue;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // Stores the raw text; the formatting happens on every read.
                _EndTimeValue = value;
                OnPropertyChanged("EndTimeValue");
            }
        }

        /// <summary>
        /// Sets the start display text for a mode: 0 uses the date's ToString(), 1 uses the
        /// free-text StartTime, and any other value uses the "now" label from the string table. An
        /// unset date (DateTime.MinValue) is first replaced with new DateTimeConfig().DateTime
        /// through the StartTimeDate setter, with all of that setter's side effects.
        /// </summary>
        private void UpdateStartTimeValue(int index)
        {
            DateTime sTime = StartTimeDate;
            if (sTime == DateTime.MinValue)
                StartTimeDate = new DateTimeConfig().DateTime;
            switch (index)
            {
                case 0:
                    sTime = StartTimeDate;
                    StartTimeValue = sTime.ToString();
                    break;
                case 1:
                    StartTimeValue = StartTime;
                    break;
                default:
                    StartTimeValue = ConfigSuite.Internationalization.StringTable.AlamDatesNow;
                    break;
            }
        }

        /// <summary>
        /// Same mapping for the end time, with the same defaulting of an unset EndTimeDate through
        /// its setter.
        /// </summary>
        private void UpdateEndTimeValue(int index)
        {
            DateTime sTime = EndTimeDate;
            if (sTime == DateTime.MinValue)
                EndTimeDate = new DateTimeConfig().DateTime;
            switch (index)
            {
                case 0:
                    sTime = EndTimeDate;
                    EndTimeValue = sTime.ToString();
                    return;
                case 1:
                    EndTimeValue = EndTime;
                    return;
                default:
                    EndTimeValue = ConfigSuite.Internationalization.StringTable.AlamDatesNow;
                    return;
            }
        }

        /// <summary>
        /// Get or Set the Itemtype property De the DA Item.
        /// </summary>
        public string ItemType
        {
            get
            {
                // A null type is replaced with "Raw" and written back without this wrapper's
                // change events, so reading the default records no undo step.
                if (((ItemAllocator.Selected as OPCHDAItemProperties).ItemType != null))
                    return (ItemAllocator.Selected as OPCHDAItemProperties).ItemType;
                (ItemAllocator.Selected as OPCHDAItemProperties).ItemType = "Raw";
                return (ItemAllocator.Selected as OPCHDAItemProperties).ItemType;
            }
            set
            {
                if (value == null || value == (ItemAllocator.Selected as OPCHDAItemProperties).ItemType)
                    return;
                OnPropertyChanging("ItemType");
                (ItemAllocator.Selected as OPCHDAItemProperties).ItemType = value;
                OnPropertyChanged("ItemType");
            }
        }
        /// <summary>
        /// Get or Set the NumValues property De the DA Item.
        /// </summary>
        public int NumValues
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).NumValues;
            }
            set
            {
                // Unchanged values return before any event is raised.
                if (value == (ItemAllocator.Selected as OPCHDAItemProperties).NumValues)
                    return;
                OnPropertyChanging("NumValues");
                (ItemAllocator.Selected as OPCHDAItemProperties).NumValues = value;
                OnPropertyChanged("NumValues");
            }
        }
        /// <summary>
        /// Get or Set the ResampleInterval property De the DA Item.
        /// </summary>
        public int ResampleInterval
        {
            get
            {
                return (ItemAllocator.Selected as OPCHDAItemProperties).ResampleInterval;
            }
            set
            {
                // Unchanged values return before any event is raised.
                if (value == (ItemAllocator.Selected as OPCHDAItemProperties).ResampleInterval)
                    return;
                OnPropertyChanging("ResampleInterval");
                (ItemAllocator.Selected as OPCHDAItemProperties).ResampleInterval = value;
                OnPropertyChanged("ResampleInterval");
            }
        }
        /// <summary>
        /// Get or Set the Bounds property De the DA Item.
        /// </summary>
        public string Bounds
        {
            get
            {
                // A null Bounds becomes "False" and is written back without this wrapper's change
                // events.
                if ((ItemAllocator.Selected as OPCHDAItemProperties).Bounds != null)
                    return (ItemAllocator.Selected as OPCHDAItemProperties).Bounds;
                (ItemAllocator.Selected as OPCHDAItemProperties).Bounds = "False";
                return (ItemAllocator.Selected as OPCHDAItemProperties).Bounds;
            }
            set
            {
                if (value == null || value == (ItemAllocator.Selected as OPCHDAItemProperties).Bounds) return;
                OnPropertyChanging("Bounds");
                (ItemAllocator.Selected as OPCHDAItemProperties).Bounds = value;
                OnPropertyChanged("Bounds");
            }
        }
        /// <summary>
        /// Rise the Synchronous and Asynchronous options list.
        /// </summary>
        public void StartList()
        {
            // Fills the two slots in the order SyncIndex expects: 0 for Synchronous, 1 for
            // Asynchronous. SyncList must already be allocated, as every constructor does first.
            if (SyncList[0] != "Synchronous")
                SyncList[0] = "Synchronous";
            if (SyncList[1] != "Asynchronous")
                SyncList[1] = "Asynchronous";
        }
        /// <summary>
        /// Set or Get the synchronous list.
        /// </summary>
        public string[] SyncList
        {
            get { return syncList; }
            set { syncList = value; }
        }
        /// <summary>
        /// Get the Index of the property Sync De the OPCItem.
        /// </summary>
        public int SyncIndex
        {
            get
            {
                // Any Sync text other than the Synchronous name maps to 1, including values that
                // match neither label.
                if (Sync == eSync.Synchronous.ToString())
                    return 0;
                return 1;
            }
        }
        /// <summary>
        /// Get or Set the Sync property De the DA Item.
        /// </summary>
        public string Sync
        {
            get
            {
                // A null Sync defaults to the Synchronous enum name, written back without events.
                if ((ItemAllocator.Selected as OPCHDAItemProperties).Sync == null)
                    (ItemAllocator.Selected as OPCHDAItemProperties).Sync = eSync.Synchronous.ToString();
                return (ItemAllocator.Selected as OPCHDAItemProperties).Sync;
            }
            set
            {
                if (value == null || value == (ItemAllocator.Selected as OPCHDAItemProperties).Sync)
                    return;
                OnPropertyChanging("Sync");
                (ItemAllocator.Selected as OPCHDAItemProperties).Sync = value;
                OnPropertyChanged("Sync");
            }
        }
        /// <summary> 
        /// Get the list of avaliable item types for the C7IOPCHDAItem.
        /// </summary>
        public List<string> ItemTypes
        {
            get
            {
                // Built anew on each read from the eTypeValues names, sorted alphabetically. The
                // foreach casts each enum value to int, so the enum must be int-based.
                var itemtype = new List<string>();
                Array values = Enum.GetValues(typeof(eTypeValues));
                foreach (int value in values)
                {
                    itemtype.Add(Enum.GetName(typeof(eTypeValues), value));
                }
                itemtype.Sort();
                return itemtype;
            }
        }
        #endregion //Propierties

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Gets or Sets the Properties Changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notify when a property is chagned in the DataTable.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Process the event PropertyChanged when a property is changed in the DataTable.
        /// </summary>
        /// <param name="obj">Emisor.</param>
        /// <param name="e">Event data.</param>
        public void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Runs for every change this wrapper announces and, for wrappers built from data, for
            // changes the allocator reports; any change marks the view's document dirty.
            View.Document.IsDirty = true;
        }

        /// <summary>
        /// Occurs when a property is changed.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        private void OnPropertyChanging(string name)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(name));
        }
        /// <summary>
        /// Process the event PropertyChanging when a property is changed in the DataTable.
        /// See the Undo-Redo System.
        /// </summary>
        /// <param name="sender">Emisor.</param>
        /// <param name="e">Event data.</param>
        /// 
        public void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Runs before the new value is written, so the view receives the wrapper while it
            // still holds the old value, together with the property name. Only this wrapper's
            // InUndoRedo field suppresses it; View.InUndoRedo does not.
            if (!InUndoRedo)
                View.PushOPCHDAListMemento(this, e.PropertyName);
        }
        #endregion INotifyPropertyChanged Members

        private void InitializePropertiesChanged()
        {
            // Attaches the wrapper's own handlers, so every OnPropertyChanging and
            // OnPropertyChanged call reaches undo and dirty tracking; events raised before this
            // runs go nowhere.
            PropertyChanging += new PropertyChangingEventHandler(ProcessPropertyChanging);
            PropertyChanged += new PropertyChangedEventHandler(ProcessPropertyChanged);
        }

        /// <summary>
        /// Get or Set the index.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Get if the OPCHDAItemWrapper is Cloned.
        /// </summary>
        public bool IsCloned { get; private set; }
        /// <summary>
        /// Get if the OPCHDAItemWrapper is being Cloned.
        /// </summary>
        public bool IsCloning { get; private set; }
        /// <summary>
        /// Get the ObjectToCopy, cloning the current selected Item if it is not Cloned yet.
        /// </summary>
        public object ItemObject
        {
            get
            {
                // Clones only once; later reads return the cached copy even if the item has
                // changed since. If Selected is not ICloneable, nothing is cached and the read
                // returns null, trying again on each read.
                if (!IsCloned)
                    CloneHDAItem(this.ItemAllocator.Selected);
                return ObjectToCopy;
            }
        }
        /// <summary>
        /// Copy produced by CloneHDAItem and returned by ItemObject.
        /// </summary>
        private object ObjectToCopy;
    }
}
