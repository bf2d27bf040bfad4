/*
 * Describes one configurable column of an alarm or event list: a property key, a header, a width,
 * an alignment index and the alarm type whose interface the key is looked up on. The key is stored
 * upper-case without spaces and is translated through GAlarmPropEdit.AlarmTypesPaths for display.
 * Prop resolves the key to a browsable PropertyDescriptor of IAlarm, IUserEvent or IAlarmEvent,
 * depending on Type. Width falls back to a default taken from that descriptor's name when no width
 * is stored. Header, Width and AlignIndex raise PropertyChanging before a change and
 * PropertyChanged after it, and PropertyChanging is held back while InUndoRedo is set.
 */
using ConfigSuite.Internationalization;
using Kernel.Alarm;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only fields marked DataMember are written, so the undo flag, the event handlers and the
    /// disposed flag come back with default values after loading.
    /// </summary>
    [DataContract(Name = "GAlarmPropItem")]
    public class GAlarmPropItem : ICloneable, IComparable, INotifyPropertyChanged, 
                                              INotifyPropertyChanging, IDisposable
    {
        /// <summary>
        /// Key without spaces and upper-cased. The constructor, Clone and Deserialized normalize it
        /// this way, but the Path setter stores its value as given. It is both the AlarmTypesPaths
        /// key and the value compared with upper-cased property names in Prop.
        /// </summary>
        [DataMember(Name = "Path")]
        private string mPath;

        /// <summary>
        /// Header text. The Header getter falls back to the AlarmTypesPaths entry when this field
        /// is empty or equals that entry.
        /// </summary>
        [DataMember(Name = "Header")]
        private string mHeader;

        /// <summary>
        /// Null until a width is assigned or first read. The Width getter then fills it from
        /// GetDefaultWith.
        /// </summary>
        [DataMember(Name = "Width")]
        private Int32? mWidth;

        /// <summary>
        /// Number converted to AlignTypes by HorizontalAlign and GetHtmlHorizontalAlign.
        /// </summary>
        [DataMember(Name = "Alignment")]
        private Int32 mAlignIndex;

        [DataMember(Name = "Type")]
        private AlarmTypes mType;

        /// <summary>
        /// While true, the setters skip PropertyChanging but still raise PropertyChanged.
        /// </summary>
        private bool mInUnDoReDo;

        /// <summary>
        /// Backing delegates for the two events. The add and remove accessors below swap them, and
        /// SetChanged and SetChanging read them directly.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        private PropertyChangingEventHandler _PropertyChanging;

        private bool mDisposed;

        /// <summary>
        /// Takes the browsable properties of IAlarm for Online and History, of IUserEvent for
        /// Event, and of IAlarmEvent for EventAndHistory, then returns the first one whose
        /// upper-cased name equals mPath. Any other Type leaves the collection empty, so the loop
        /// never runs and the result is null. A key that matches no name also gives null. Example:
        /// Type Online with key "STARTTIME" matches a browsable property named "StartTime".
        /// </summary>
        public PropertyDescriptor Prop
        {
            get
            {
                PropertyDescriptor p = null;

                PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null, false);

                switch (Type)
                {
                    case AlarmTypes.Online:
                    case AlarmTypes.History:
                        properties = TypeDescriptor.GetProperties(typeof(IAlarm), new Attribute[] { BrowsableAttribute.Yes });
                        break;

                    case AlarmTypes.Event:
                        properties = TypeDescriptor.GetProperties(typeof(IUserEvent), new Attribute[] { BrowsableAttribute.Yes });
                        break;

                    case AlarmTypes.EventAndHistory:
                        properties = TypeDescriptor.GetProperties(typeof(IAlarmEvent), new Attribute[] { BrowsableAttribute.Yes });
                        break;

                    default:
                        p = null;
                        break;
                }

                for (int i = 0; i < properties.Count; i++)
                {
                    if (properties[i].Name.ToUpper() == mPath)
                    {
                        p = properties[i];
                        break;
                    }
                    else
                        continue;
                }

                return p;
            }
        }

        /// <summary>
        /// Leaves both strings empty rather than null. Type and AlignIndex take their zero values,
        /// and Width stays unset.
        /// </summary>
        public GAlarmPropItem()
        {
            mPath = "";
            mHeader = "";
        }

        public GAlarmPropItem(string path, AlarmTypes type)
        {
            mPath = "";
            mHeader = "";

            // Removes spaces and upper-cases the path so it matches AlarmTypesPaths and Prop's
            // upper-cased names; "Tag Name" becomes "TAGNAME".
            mPath = path.Replace(" ", "").ToUpper();

            // An unlisted key takes its header from the resource "DisplayName_Alarm" joined with
            // the path as passed, spaces and case kept, for example "DisplayName_AlarmTag Name". A
            // missing resource leaves the header null, which the Header getter turns into "".
            if (GAlarmPropEdit.AlarmTypesPaths.ContainsKey(mPath) == false)
                mHeader = StringTable.ResourceManager.GetString("DisplayName_Alarm" + path);
            else
                mHeader = GAlarmPropEdit.AlarmTypesPaths[mPath];

            // Index 0 is the AlignTypes member whose value is 0.
            mAlignIndex = 0;
            mType = type;
        }

        public bool InUndoRedo
        {
            get
            {
                return mInUnDoReDo;
            }
            set
            {
                mInUnDoReDo = value;
            }
        }

        public string Path
        {
            get
            {
                // A path absent from AlarmTypesPaths is returned as the key itself. Use RealPath
                // to read the raw normalized key.
                return GAlarmPropEdit.AlarmTypesPaths.ContainsKey(mPath) ? GAlarmPropEdit.AlarmTypesPaths[mPath] : mPath;
            }
            // Raises no events and does no normalizing; Clone normalizes the value before
            // assigning it here.
            set
            {
                mPath = value;
            }
        }

        public string RealPath
        {
            get
            {
                return mPath;
            }
        }

        public string Header
        {
            get
            {
                // There are three cases. An unlisted key returns the stored header, or "" for
                // null. A listed key with an empty header, or with one equal to the map text,
                // returns the map text. Any other stored text is returned unchanged.
                if (!GAlarmPropEdit.AlarmTypesPaths.ContainsKey(mPath))
                    return mHeader ?? "";

                else if (GAlarmPropEdit.AlarmTypesPaths[mPath].Equals(mHeader) || string.IsNullOrEmpty(mHeader))
                    return GAlarmPropEdit.AlarmTypesPaths[mPath];

                else
                    return mHeader;
            }
            set
            {
                // Compares against the stored field, not the getter result, so assigning the map
                // text to an empty header still counts as a change and raises both events.
                if (mHeader != value)
                {
                    if (!this.InUndoRedo)
                        SetChanging("Header");

                    mHeader = value;

                    SetChanged("Header");
                }
            }
        }

        public Int32 Width
        {
            get
            {
                // The first read of an unset width stores the default, so later reads return that
                // same number even if Type or Path changes afterwards.
                if (!mWidth.HasValue)
                {
                    Int32 value = GetDefaultWith();

                    mWidth = value;
                }

                return mWidth.Value;
            }
            set
            {
                Int32 tmp = value;
                Int32? width = mWidth;

                // Returns early only when a width is stored and equals the new value. On an unset
                // item, any assignment stores the value and raises the events, even when it equals
                // the default.
                if (width.GetValueOrDefault() == tmp & width.HasValue)
                    return;

                if (!this.InUndoRedo)
                    SetChanging("Width");

                mWidth = new Nullable<Int32>(value);

                SetChanged("Width");
            }
        }

        public AlarmTypes Type
        {
            get
            {
                return mType;
            }
            // Raises no events. It changes what Prop resolves, but does not alter a width that is
            // already stored.
            set
            {
                mType = value;
            }
        }

        public HorizontalAlignment HorizontalAlign
        {
            get
            {
                // Compares the member name as text: "Right" and "Direita" give Right, and
                // "Centralizado" and "Center" give Center. Anything else gives Left, including an
                // index with no named member, whose text is just the number.
                AlignTypes value = (AlignTypes)Enum.ToObject(typeof(AlignTypes), mAlignIndex);

                if (value.ToString() == "Right")
                    return HorizontalAlignment.Right;
                else if ((value.ToString() == "Centralizado") || (value.ToString() == "Center"))
                    return HorizontalAlignment.Center;
                else if (value.ToString() == "Direita")
                    return HorizontalAlignment.Right;
                else
                    return HorizontalAlignment.Left;
            }
        }

        private Int32 GetDefaultWith()
        {
            Int32 value;

            // Prop can be null when the path matches no property of the current Type; the null
            // name then gets the default. Width reaches this only while no width has been stored.
            string path = Prop?.Name;

            // Matches names exactly as declared on the interface. Example: Type History with key
            // "ACKTIME" resolves to "AckTime" and gives 140, while an unmatched or null name gives
            // 40.
            switch (path)
            {
                case "Type":
                    value = 70;
                    break;

                case "Priority":
                    value = 45;
                    break;

                case "TagValue":
                    value = 60;
                    break;

                case "Group":
                case "TagName":
                    value = 100;
                    break;

                case "Message":
                case "Commentary":
                case "TagDescription":
                    value = 130;
                    break;

                case "AckTime":
                case "EventTime":
                case "StartTime":
                case "ReturnTime":
                    value = 140;
                    break;

                default:
                    value = 40;
                    break;
            }

            return value;
        }

        public Int32 AlignIndex
        {
            get
            {
                return mAlignIndex;
            }
            set
            {
                // Follows the same notification order as Header. Values are not range-checked; an
                // out-of-range index reads as Left in both alignment conversions.
                if (mAlignIndex != value)
                {
                    if (!this.InUndoRedo)
                        SetChanging("AlignIndex");

                    mAlignIndex = value;

                    SetChanged("AlignIndex");
                }

                return;
            }
        }

        /// <summary>
        /// Compares only the resolved Header, HorizontalAlign and Width; Path and Type are ignored.
        /// Reading Width may store the default on either item.
        /// </summary>
        public bool IsEqual(GAlarmPropItem item)
        {
            if (Header == item.Header)
                if (HorizontalAlign == item.HorizontalAlign)
                    if (Width == item.Width)
                        return true;
                    else
                        return false;
                else
                    return false;

            else
                return false;
        }

        public string ParseAlarmProp()
        {
            // Path is the AlarmTypesPaths text for listed keys. It is mapped back to a property
            // name by comparing it with the localized display names: TagName and TagDescription
            // become "Name" and "Description", and the others become the property of the same
            // name. Text that matches none of them is returned unchanged.
            string Result = Path;

            if (Result == StringTable.DisplayName_IAlarm_TagName)
                Result = "Name";
            else if (Result == StringTable.DisplayName_IAlarm_TagDescription)
                Result = "Description";
            else if (Result == StringTable.DisplayName_IAlarm_TagValue)
                Result = "TagValue";
            else if (Result == StringTable.DisplayName_Priority)
                Result = "Priority";
            else if (Result == StringTable.DisplayName_Message)
                Result = "Message";
            else if (Result == StringTable.DisplayName_IAlarm_StartTime)
                Result = "StartTime";
            else if (Result == StringTable.DisplayName_IAlarm_ReturnTime)
                Result = "ReturnTime";
            else if (Result == StringTable.DisplayName_IAlarm_AckTime)
                Result = "AckTime";
            else if (Result == StringTable.DisplayName_IAlarm_Type)
                Result = "Type";
            else if (Result == StringTable.DisplayName_IAlarm_Group)
                Result = "Group";
            else if (Result == StringTable.DisplayName_IUserEvent_EventTime)
                Result = "EventTime";
            else if (Result == StringTable.DisplayName_IAlarm_Commentary)
                Result = "Commentary";

            return Result;
        }

        public string GetWebPath()
        {
            // Uses the raw key rather than Path, so the result does not depend on AlarmTypesPaths
            // or the current language. Each known key gets a fixed label with spaces, and any
            // other key gives "".
            if (mPath == "TAGNAME")
                return "Tag Name";
            else if (mPath == "TAGDESCRIPTION")
                return "Tag Description";
            else if (mPath == "TAGVALUE")
                return "Tag Value";
            else if (mPath == "TYPE")
                return "Type";
            else if (mPath == "PRIORITY")
                return "Priority";
            else if (mPath == "STARTTIME")
                return "Start Time";
            else if (mPath == "RETURNTIME")
                return "Return Time";
            else if (mPath == "ACKTIME")
                return "Ack Time";
            else if (mPath == "COMMENTARY")
                return "Commentary";
            else if (mPath == "GROUP")
                return "Group";
            else if (mPath == "MESSAGE")
                return "Message";
            else if (mPath == "EVENTTIME")
                return "Event Time";
            else
                return "";
        }

        public string GetHtmlHorizontalAlign()
        {
            // Switches on the enum value itself rather than its name text, unlike HorizontalAlign.
            // Only Left, Center and Right are recognized, and every other value yields "left".
            AlignTypes value = (AlignTypes)Enum.ToObject(typeof(AlignTypes), mAlignIndex);

            switch (value)
            {
                case AlignTypes.Left:
                    return "left";
                case AlignTypes.Center:
                    return "center";
                case AlignTypes.Right:
                    return "right";
                default:
                    return "left";
            }
        }

        public object Clone()
        {
            // Creates the runtime type through its parameterless constructor, so a derived type is
            // cloned as itself. The key is re-normalized because the Path setter does not do it.
            // The header is copied as resolved text, so a header that came from the map becomes a
            // stored one on the copy. Reading Width stores the default on this item when none was
            // set. InUndoRedo and event subscriptions are not copied.
            object obj = Activator.CreateInstance(GetType());

            ((GAlarmPropItem)obj).Path = mPath.Replace(" ", "").ToUpper();
            ((GAlarmPropItem)obj).Header = Header;
            ((GAlarmPropItem)obj).AlignIndex = AlignIndex;
            ((GAlarmPropItem)obj).Width = Width;
            ((GAlarmPropItem)obj).Type = Type;

            return obj;
        }

        public int CompareTo(object obj)
        {
            // Serves as an equality test, not an ordering. It returns 0 only when Path, Header,
            // AlignIndex, Width and Type all match, and 1 otherwise, including for null or for
            // another type. It never returns a negative value. Reading Width may store defaults on
            // both items.
            GAlarmPropItem item = obj as GAlarmPropItem;

            if (item == null)
                return 1;

            if (item.Path != this.Path)
                return 1;

            if (item.Header != this.Header)
                return 1;

            if (item.AlignIndex != this.AlignIndex)
                return 1;

            if (item.Width != this.Width)
                return 1;

            if (item.Type != this.Type)
                return 1;

            return 0;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Swaps the delegate without a lock. Each pass combines a snapshot with the new
            // handler and installs the result only if the field still holds that snapshot. If
            // another thread changed the field first, CompareExchange returns the newer value and
            // the loop retries with it.
            add
            {
                PropertyChangedEventHandler tmp;
                PropertyChangedEventHandler comparand = _PropertyChanged;

                do
                {
                    tmp = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _PropertyChanged, (PropertyChangedEventHandler)Delegate.Combine(tmp, value), comparand);
                }
                while (comparand != tmp);
            }
            remove
            {
                PropertyChangedEventHandler tmp;
                PropertyChangedEventHandler comparand = _PropertyChanged;

                do
                {
                    tmp = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _PropertyChanged, (PropertyChangedEventHandler)Delegate.Remove(tmp, value), comparand);
                }
                while (comparand != tmp);
            }
        }
        /// <summary>
        /// Notify observers that some property has changed calling ProrertyChanged event
        /// </summary>
        /// <param name="name">Name of the property changed</param>
        protected void SetChanged(string name)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Registers nothing while LogicalCompiler.ValidatingApplication is set.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (_PropertyChanged != null)
            {
                // GetInvocationList returns an array snapshot, so removing handlers through the
                // event does not disturb this loop.
                Delegate[] listDelegates = _PropertyChanged.GetInvocationList();

                for (int i = 0; i < listDelegates.Length; i++)
                {
                    Delegate actualDelegate = listDelegates[i];

                    // Compares only the target method and ignores the delegate's target object.
                    // Any earlier handler for the same method, even one bound to another instance,
                    // is removed, so repeated registration leaves exactly one subscription for
                    // that method.
                    if (actualDelegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)actualDelegate;
                    }
                }
            }

            PropertyChanged += handler;
        }

        /// <summary>
        /// Removes every handler with the same method, whatever its target. Unlike registration, it
        /// also runs during validation, and it does nothing when no handlers are attached.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_PropertyChanged != null)
            {
                Delegate[] listDelegates = _PropertyChanged.GetInvocationList();

                for (int i = 0; i < listDelegates.Length; i++)
                {
                    Delegate actualDelegate = listDelegates[i];

                    if (actualDelegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)actualDelegate;
                    }
                }
            }
        }

        #endregion

        #region INotifyPropertyChanging Members

        /// <summary>
        /// Uses the same compare-and-swap loops as PropertyChanged, applied to _PropertyChanging.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler tmp;
                PropertyChangingEventHandler comparand = _PropertyChanging;

                do
                {
                    tmp = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref _PropertyChanging, (PropertyChangingEventHandler)Delegate.Combine(tmp, value), comparand);
                }
                while (comparand != tmp);
            }
            remove
            {
                PropertyChangingEventHandler tmp;
                PropertyChangingEventHandler comparand = _PropertyChanging;

                do
                {
                    tmp = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref _PropertyChanging, (PropertyChangingEventHandler)Delegate.Remove(tmp, value), comparand);
                }
                while (comparand != tmp);
            }
        }
        /// <summary>
        /// Notify observers that an property will change. Calls PropertyChanging event notification
        /// </summary>
        /// <param name="name">Name of the property changing</param>
        private void SetChanging(string name)
        {
            if(_PropertyChanging != null)
            {
                _PropertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }

        /// <summary>
        /// Follows the same rules as RegisterOnPropertyChanged, applied to the PropertyChanging
        /// handlers.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (_PropertyChanging != null)
            {
                Delegate[] listDelegates = _PropertyChanging.GetInvocationList();

                for (int i = 0; i < listDelegates.Length; i++)
                {
                    Delegate actualDelegate = listDelegates[i];

                    if (actualDelegate.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)actualDelegate;
                    }
                }
            }

            PropertyChanging += handler;
        }

        /// <summary>
        /// Removes every PropertyChanging handler with the same method, whatever its target.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_PropertyChanging != null)
            {
                Delegate[] listDelegates = _PropertyChanging.GetInvocationList();

                for (int i = 0; i < listDelegates.Length; i++)
                {
                    Delegate actualDelegate = listDelegates[i];

                    if (actualDelegate.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)actualDelegate;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Data contract deserialization does not run the constructors, so the fields hold only
        /// what was read. This re-normalizes the key so that paths stored with spaces or in lower
        /// case still match AlarmTypesPaths and Prop. A Width missing from the data stays null and
        /// gets its default on first read.
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            mPath = mPath.Replace(" ", "").ToUpper();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose the managed and unmanaged resources.
            Dispose(true);

            // Tell the GC that the Finalize process no longer needs to be run for this object.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag turns repeated calls into no-ops. With disposing true, only the two strings are
        /// cleared; the other fields and the event subscriptions are kept.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mDisposed) return;

            if (disposing)
            {
                mPath = null;
                mHeader = null;
            }

            // Set a flag so we know that the method has been called.
            mDisposed = true;
        }

        #endregion
    }
}
