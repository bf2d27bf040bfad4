/*
 * Represents one alarm attached to a tag, keeping its message, priority, group, state, previous
 * state, acknowledge flag and start, return and acknowledge times as tag properties of that tag. A
 * derived alarm builds these properties through initProperties or updateAlarm, then calls setAlarm
 * from its Check logic to move between active and returned states. Writing the acknowledge
 * property fires AckChanged, which runs doAck to move an active or returned alarm to its
 * acknowledged state. GetParams, SetParams and GetHeader read and write the message and priority
 * as ordered columns of a StringLine. Clone rebuilds the same alarm type bound to another tag, and
 * Dispose releases every property.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Runtime.Serialization;

namespace Kernel.Alarm;

/// <summary>
/// Only Priority, Message and Group carry DataMember, so only these three go through DataContract
/// serialization; the other properties are created again by initProperties or updateAlarm. Each
/// ProtoInclude number marks one derived type in a protobuf stream, so changing a number stops
/// existing data from reading back as that type.
/// </summary>
[DataContract(Name = "AbstractAlarm", Namespace = "Kernel.Alarm")]
[ProtoBuf.ProtoInclude(1009, typeof(BooleanAlarm))]
[ProtoBuf.ProtoInclude(1010, typeof(LimitAlarm))]
[ProtoBuf.ProtoInclude(1015, typeof(DeviationAlarm))]
[ProtoBuf.ProtoInclude(1016, typeof(FreezeAlarm))]
[ProtoBuf.ProtoInclude(1017, typeof(WatchDogAlarm))]
public abstract class AbstractAlarm : IAlarm, ICloneable, IDisposable
{
    #region --- Members ---
    #region --- Tag Properties ---

    #region --- Priority ---
    [DataMember(Name = "Priority", Order = 1)]
    protected TagProperty _priority = null;
    #endregion

    #region --- Message ---
    [DataMember(Name = "Message", Order = 2)]
    protected TagProperty _msg = null;
    #endregion

    #region --- Group ---
    [DataMember(Name = "Group", Order = 3)]
    protected TagProperty _group = null;
    #endregion

    #region --- Type ---
    /// <summary>
    /// Has no DataMember, so DataContract serialization does not carry it.
    /// </summary>
    protected AlarmFields m_alarmType;
    #endregion

    #region --- Ack ---
    protected TagProperty _ack = null;
    #endregion

    #region --- AlarmState ---
    protected TagProperty _alarmState = null;
    #endregion

    #region --- LastAlarmState ---
    protected TagProperty _lastAlarmState = null;
    #endregion

    #region --- StartTime ---
    protected TagProperty _startTime = null;
    #endregion

    #region --- ReturnTime ---
    protected TagProperty _returnTime = null;
    #endregion

    #region --- AckTime ---
    protected TagProperty _ackTime = null;
    #endregion
    #endregion

    #region --- Local properties ---
    /// <summary>
    /// Copied from the tag in initProperties; SetParentTag later puts the parent name in front of
    /// it.
    /// </summary>
    protected string m_sTagName;
    protected string m_sTagValue;
    protected string m_sTagDescription;
    /// <summary>
    /// Free text shown only while the alarm is acknowledged; see Commentary.
    /// </summary>
    protected string m_sCommentary;
    #endregion

    #region --- Type ---
    public abstract string Type { get; }
    public abstract void Check();
    #endregion

    #region --- Events ---
    /// <summary>
    /// Delegate chain behind the Changed event; it is updated only through compare-and-swap in the
    /// event accessors.
    /// </summary>
    private PropertyChangedAlarmHandler m_tOnChanged;
    #endregion

    #region --- Disposed ---
    /// <summary>
    /// Makes Dispose(bool) release the properties once; later calls leave it set and do nothing
    /// more.
    /// </summary>
    private bool m_bDisposed;
    #endregion
    #endregion

    #region -- Public Properties --
    #region --- Tag Properties ---

    #region --- Priority ---
    public ITagProperty Priority => _priority;
    #endregion

    #region --- Message ---
    public ITagProperty Message => _msg;
    #endregion

    #region --- Group ---
    public ITagProperty Group => _group;
    public string GroupString
    {
        // Gives an empty string once updateAlarm(false) or Dispose has cleared the property.
        get => _group == null ? string.Empty : _group.ValueString;
        set { _group.ValueString = value; }
    }
    #endregion

    #region --- Ack ---
    public ITagProperty Ack => _ack;
    #endregion

    #region --- Type ---
    public AlarmFields AlarmType
    {
        get => m_alarmType;
        set { m_alarmType = value; }
    }
    #endregion

    #region --- AlarmState ---
    public ITagProperty AlarmState => _alarmState;
    #endregion

    #region --- LastAlarmState ---
    public ITagProperty LastAlarmState => _lastAlarmState;
    #endregion

    #region --- StartTime ---
    public ITagProperty StartTime => _startTime;
    #endregion

    #region --- ReturnTime ---
    public ITagProperty ReturnTime => _returnTime;
    #endregion

    #region --- AckTime ---
    public ITagProperty AckTime => _ackTime;
    #endregion
    #endregion

    #region --- Local Variables ---
    public string TagName => m_sTagName;
    public string TagDescription => m_sTagDescription;
    public string TagValue
    {
        get => m_sTagValue;
        set 
        { 
            m_sTagValue = value; 
        }
    }
    public DateTime StartTimeDate
    {
        // The stored value goes through TimeZoneHelper on read, but the setter writes the value as
        // given, so a read after a write need not return the same DateTime. Gives
        // DateTime.MinValue when the property is missing.
        get => _startTime == null ? DateTime.MinValue : TimeZoneHelper.GetDateFromTimeZone(_startTime.ValueDateTime);
        set
        {
            if (_startTime != null)
            {
                _startTime.ValueDateTime = value;
            }
        }
    }
    public DateTime? ReturnTimeDate
    {
        // Null means the property is missing; an unset return time still reads back as the
        // converted DateTime.MinValue that initProperties stores.
        get => _returnTime == null ? null : TimeZoneHelper.GetDateFromTimeZone(_returnTime.ValueDateTime);
        set
        {
            // A null value is ignored, so this setter cannot clear the return time.
            if (_returnTime != null && value != null)
            {
                _returnTime.ValueDateTime = (DateTime)value;
            }
       }
    }
    public DateTime? AckTimeDate
    {
        get => _ackTime == null ? null : TimeZoneHelper.GetDateFromTimeZone(_ackTime.ValueDateTime);
        set
        {
            if (_ackTime != null && value != null)
            {
                _ackTime.ValueDateTime = (DateTime)value;
            }
        }
    }
    public int PriorityInt
    {
        // A missing priority reads as 0.
        get => _priority == null ? 0 : _priority.ValueInt;
        set { _priority.ValueInt = value; }
    }
    /// <summary>
    /// Outside runtime the raw template text is returned so it can be edited; at runtime tag
    /// references in it are resolved to current values.
    /// </summary>
    public string MessageString
    {
        get
        {
            if (_msg == null)
            {
                return string.Empty;
            }
            else if (Program.IsRuntime == false)
            {
                return _msg.ValueString;
            }
            else
            {
                string msg = _msg.ValueString;
                // Example: for TagName "Pump1" and the text "# too high", the '#' becomes
                // "@Pump1." to give "@Pump1. too high", and TagManager then resolves that
                // reference.
                if (msg.Contains('#'))
                {
                    //# is used in the templates as a local name, just replace '#' for the actual tag name
                    msg = msg.Replace('#'.ToString(), $"@{TagName}.");
                }

                // When no '@' is present after the replacement, the stored text is returned
                // unchanged.
                return msg.Contains('@') ? TagManager.ChangeTagsNameToValue(msg) : _msg.ValueString;
            }
        }
        set { _msg.ValueString = value; }
    }
    public EnumAlarmState AlarmStateEnum
    {
        // The stored integer is cast to the enum without a range check.
        get => _alarmState == null ? EnumAlarmState.None : (EnumAlarmState)_alarmState.ValueInt;
        set
        {
            if (_alarmState != null)
            {
                _alarmState.ValueInt = (int)value;
            }
        }
    }
    public EnumAlarmState LastAlarmStateEnum
    {
        get => _lastAlarmState == null ? EnumAlarmState.None : (EnumAlarmState)_lastAlarmState.ValueInt;
        set
        {
            if (_lastAlarmState != null)
            {
                _lastAlarmState.ValueInt = (int)value;
            }
        }
    }
    public string Commentary
    {
        // The stored commentary shows only in the ActiveAck and ReturnedAck states; in any other
        // state, and when nothing was set, the result is an empty string.
        get =>
            m_sCommentary == null ? "" :
            AlarmStateEnum != EnumAlarmState.ActiveAck ?
            (AlarmStateEnum != EnumAlarmState.ReturnedAck ? "" : m_sCommentary) :
            m_sCommentary;
        set { m_sCommentary = value; }
    }

    /// <summary>
    /// Counts the columns that GetParams writes and SetParams reads; a derived class that adds
    /// columns must raise this and override all three methods together.
    /// </summary>
    internal virtual byte NumParams => 2;
    #endregion
    #endregion

    #region --- Methods ---
    #region --- Private methods ---
    /// <summary>
    /// Column order is message then priority, matching SetParams and GetHeader.
    /// </summary>
    internal virtual void GetParams(StringLine sl)
    {
        //First parameter must be message (see SetParams)
        sl.Add(_msg.ValueString);

        //Second and last parameter is the priority (see SetParams)
        sl.Add(_priority.ValueString);
    }
    /// <summary>
    /// offSet is the index of the message column in sl, and the priority is read from the column
    /// after it. If the priority text is not an integer, the earlier priority stays.
    /// </summary>
    internal virtual void SetParams(StringLine sl, int offSet)
    {
        _msg.ValueString = sl.GetElement(offSet);
        int priority;
        if (int.TryParse(sl.GetElement(offSet + 1), out priority))
        {
            _priority.ValueInt = priority;
        }
    }
    /// <summary>
    /// Header captions in the same order as the values written by GetParams.
    /// </summary>
    internal virtual void GetHeader(StringLine sl)
    {
        sl.Add(StringTable.AbstractAlarm_Header_Message);
        sl.Add(StringTable.AbstractAlarm_Header_Priority);
    }
    #endregion

    #region --- Public methods ---
    #region --- Constructors ---
    /// <summary>
    /// Used by Clone through Activator.CreateInstance, so each derived alarm needs a public
    /// parameterless constructor.
    /// </summary>
    public AbstractAlarm()
    {
    }
    public AbstractAlarm(ITag tag)
    {
        initProperties(tag);
    }
    #endregion

    #region --- Initialize properties ---
    /// <summary>
    /// Creates only the properties that are still null, so properties restored by deserialization,
    /// such as message, priority and group, keep their values. The second argument to Init differs
    /// for each property, from 4 to 12, and must stay matched with the same property in
    /// updateAlarm. The three time properties start at DateTime.MinValue, which stands for not set.
    /// </summary>
    public virtual void initProperties(ITag tag)
    {
        if (_msg == null)
        {
            _msg = new TagProperty(tag);
            _msg.Init(EnumTagType.String, 4);
        }
        if (_priority == null)
        {
            _priority = new TagProperty(tag);
            _priority.Init(EnumTagType.Integer, 5);
        }
        if (_alarmState == null)
        {
            _alarmState = new TagProperty(tag);
            _alarmState.Init(EnumTagType.Integer, 6);
        }
        if (_lastAlarmState == null)
        {
            _lastAlarmState = new TagProperty(tag);
            _lastAlarmState.Init(EnumTagType.Integer, 7);
        }
        if (_ack == null)
        {
            _ack = new TagProperty(tag);
            _ack.Init(EnumTagType.Boolean, 8);
            // Ties acknowledge handling to writes of this property; Dispose removes the same
            // handler.
            _ack.RegisterOnChanging(AckChanged);
        }
        if (_startTime == null)
        {
            _startTime = new TagProperty(tag);
            _startTime.Init(EnumTagType.DateTime, 9);
            _startTime.ValueDateTime = DateTime.MinValue;
        }
        if (_returnTime == null)
        {
            _returnTime = new TagProperty(tag);
            _returnTime.Init(EnumTagType.DateTime, 10);
            _returnTime.ValueDateTime = DateTime.MinValue;
        }
        if (_ackTime == null)
        {
            _ackTime = new TagProperty(tag);
            _ackTime.Init(EnumTagType.DateTime, 11);
            _ackTime.ValueDateTime = DateTime.MinValue;
        }
        if (_group == null)
        {
            _group = new TagProperty(tag);
            _group.Init(EnumTagType.String, 12);
        }

        m_sTagName = tag.AtomicName;
        m_sTagValue = tag.Value.Value.ToString();
        m_sTagDescription = tag.Description.Value.ToString();
        // Marks on the tag that its alarm properties now exist.
        tag.IsPropertiesInitialized = true;
    }
    #endregion

    /// <summary>
    /// Binds priority and message to the tag only where no tag is set yet, for example after
    /// deserialization; a tag that is already bound stays.
    /// </summary>
    public virtual void SetTag(ITag tag)
    {
        if (_priority != null)
        {
            if (_priority.Tag == null)
            {
                _priority.Tag = tag;
            }
        }
        if (_msg != null)
        {
            if (_msg.Tag == null)
            {
                _msg.Tag = tag;
            }
        }
    }

    /// <summary>
    /// Enabling creates any missing property with the same Init arguments as initProperties and
    /// resets the state to 0. Disabling disposes and nulls every property, after which the getters
    /// give their empty defaults such as MinValue, None, 0 or an empty string.
    /// </summary>
    protected void updateAlarm(ITag parentTag, bool isEnabled)
    {
        if (isEnabled)
        {
            if (_priority == null)
            {
                _priority = new TagProperty(parentTag);
                _priority.Init(EnumTagType.Integer, 5);
            }

            if (_alarmState == null)
            {
                _alarmState = new TagProperty(parentTag);
                _alarmState.Init(EnumTagType.Integer, 6);
            }

            if (_lastAlarmState == null)
            {
                _lastAlarmState = new TagProperty(parentTag);
                _lastAlarmState.Init(EnumTagType.Integer, 7);
            }

            if (_ack == null)
            {
                _ack = new TagProperty(parentTag);
                _ack.Init(EnumTagType.Boolean, 8);
                _ack.RegisterOnChanging(AckChanged);
            }

            if (_startTime == null)
            {
                _startTime = new TagProperty(parentTag);
                _startTime.Init(EnumTagType.DateTime, 9);
                _startTime.ValueDateTime = DateTime.MinValue;
            }

            if (_returnTime == null)
            {
                _returnTime = new TagProperty(parentTag);
                _returnTime.Init(EnumTagType.DateTime, 10);
                _returnTime.ValueDateTime = DateTime.MinValue;
            }

            if (_ackTime == null)
            {
                _ackTime = new TagProperty(parentTag);
                _ackTime.Init(EnumTagType.DateTime, 11);
                _ackTime.ValueDateTime = DateTime.MinValue;
            }

            if (_group == null)
            {
                _group = new TagProperty(parentTag);
                _group.Init(EnumTagType.String, 12);
            }

            if (_msg == null)
            {
                _msg = new TagProperty(parentTag);
                _msg.Init(EnumTagType.String, 4);
            }

            // The state is reset even when the properties already existed, so re-enabling clears
            // any active or acknowledged state.
            _alarmState.ValueInt = 0;
        }
        else
        {
            if (_group != null) { _group.Dispose(); }
            _group = null;

            if (_priority != null) { _priority.Dispose(); }
            _priority = null;

            if (_startTime != null) { _startTime.Dispose(); }
            _startTime = null;

            if (_returnTime != null) { _returnTime.Dispose(); }
            _returnTime = null;

            if (_ackTime != null) { _ackTime.Dispose(); }
            _ackTime = null;

            if (_lastAlarmState != null) { _lastAlarmState.Dispose(); }
            _lastAlarmState = null;

            if (_alarmState != null) { _alarmState.Dispose(); }
            _alarmState = null;

            if (_ack != null) { _ack.Dispose(); }
            _ack = null;

            if (_msg != null) { _msg.Dispose(); }
            _msg = null;
        }
    }

    /// <summary>
    /// Runs when the acknowledge property changes. After doAck it copies the owning tag's current
    /// value into TagValue. Returning true lets the change go on.
    /// </summary>
    protected virtual bool AckChanged(ITagProperty sender, int index, object newValue)
    {
        doAck();

        ITag tag = sender.Tag as ITag;
        if (tag != null)
        {
            TagValue = tag.Value.ValueString;
        }

        return true;
    }

    /// <summary>
    /// Per the inline comments, state 1 is active and 2 is returned, both unacknowledged;
    /// acknowledging gives 3 and 4. Any other state, including an alarm that is already
    /// acknowledged, is left as it is and its ack time is kept.
    /// </summary>
    public virtual void doAck()
    {
        if (AlarmState == null)
        {
            return;
        }

        if (AlarmState.ValueInt == 1 || AlarmState.ValueInt == 2)
        {
            // ForceUpdateClient stays true only while the time and state are written, and is reset
            // afterwards.
            TagManager.ForceUpdateClient = true;

            AckTime.ValueDateTime = DateTime.Now;
            // Keeps the state before the acknowledge, which setAlarm checks when the alarm goes
            // active again.
            LastAlarmState.ValueInt = AlarmState.ValueInt;

            if (AlarmState.ValueInt == 2) //Returned, now acknowledged
            {
                AlarmState.ValueInt = 4;
            }
            else //Active, now acknowledged
            {
                AlarmState.ValueInt = 3;
            }

            TagManager.ForceUpdateClient = false;
        }
    }

    /// <summary>
    /// Trace for active: from 0, 2 or 4 the alarm becomes active (1); at 1 nothing changes; at 3 it
    /// becomes 1 again only when the last state was 2, that is a returned alarm acknowledged just
    /// before. Trace for inactive: 1 becomes ReturnedUnack and 3 becomes ReturnedAck; every other
    /// state stays. value is stored into TagValue only when a change happens.
    /// </summary>
    protected virtual void setAlarm(bool active, string value = null)
    {
        if (active)
        {
            if (AlarmState.ValueInt != 3)
            {
                if (AlarmState.ValueInt != 1)
                {
                    SetAlarmPropsActive(value);
                }
            }
            else if (LastAlarmState.ValueInt == 2)
            {
                SetAlarmPropsActive(value);
            }
        }
        else
        {
            if (AlarmState.ValueInt == 1) //Active not cleared
            {
                SetAlarmPropsReturned(EnumAlarmState.ReturnedUnack, value);
            }
            else if (AlarmState.ValueInt == 3) //Active cleared
            {
                SetAlarmPropsReturned(EnumAlarmState.ReturnedAck, value);
            }
        }
    }

    /// <summary>
    /// Starting a new occurrence sets the start time to now and clears the return and ack times
    /// back to MinValue.
    /// </summary>
    protected virtual void SetAlarmPropsActive(string value = null)
    {
        if (AlarmState.ValueInt == 1) //Already active
        {
            return;
        }

        StartTime.ValueDateTime = DateTime.Now;
        ReturnTime.ValueDateTime = DateTime.MinValue;
        AckTime.ValueDateTime = DateTime.MinValue;
        LastAlarmState.ValueInt = AlarmState.ValueInt;

        AlarmState.ValueInt = 1;
        TagValue = value;
    }

    /// <summary>
    /// A state that already equals eState changes nothing, so the return time keeps the moment of
    /// the first return.
    /// </summary>
    protected virtual void SetAlarmPropsReturned(EnumAlarmState eState, string value = null)
    {
        if (AlarmState.ValueInt == (int)eState) //Already in this state
        {
            return;
        }

        ReturnTime.ValueDateTime = DateTime.Now;
        LastAlarmState.ValueInt = AlarmState.ValueInt;

        AlarmState.ValueInt = (int)eState;
        TagValue = value;
    }

    /// <summary>
    /// Clone() makes a fresh instance of the same derived type, and every property is then cloned
    /// against the given tag. The acknowledge handler is registered on the clone's own AckChanged
    /// so that acknowledging the clone changes the clone's state. The tag name, value, description,
    /// commentary and AlarmType keep their constructor defaults in the clone.
    /// </summary>
    public virtual object Clone(object tag)
    {
        AbstractAlarm clone = (AbstractAlarm)Clone();

        clone._priority = (_priority == null) ? null : _priority.Clone(tag) as TagProperty;
        clone._msg = (_msg == null) ? null : _msg.Clone(tag) as TagProperty;
        clone._group = (_group == null) ? null : _group.Clone(tag) as TagProperty;

        clone._alarmState = (_alarmState == null) ? null : _alarmState.Clone(tag) as TagProperty;
        clone._lastAlarmState = (_lastAlarmState == null) ? null : _lastAlarmState.Clone(tag) as TagProperty;
        clone._ack = (_ack == null) ? null : _ack.Clone(tag) as TagProperty;
        if (clone._ack != null) { clone._ack.RegisterOnChanging(clone.AckChanged); }
        clone._startTime = (_startTime == null) ? null : _startTime.Clone(tag) as TagProperty;
        clone._returnTime = (_returnTime == null) ? null : _returnTime.Clone(tag) as TagProperty;
        clone._ackTime = (_ackTime == null) ? null : _ackTime.Clone(tag) as TagProperty;

        return clone;
    }
    public virtual object Clone()
    {
        // Creates an empty instance only; no field is copied here.
        return Activator.CreateInstance(GetType());
    }
    /// <summary>
    /// Empty hooks a derived class can override to act around DataContract serialization.
    /// </summary>
    [OnDeserialized]
    protected virtual void Deserialized(StreamingContext context) { }
    [OnSerializing]
    protected virtual void Serializing(StreamingContext context) { }

    /// <summary>
    /// Example: a tag named "Pump1" with parent "Area" becomes "Area.Pump1"; each call adds another
    /// prefix.
    /// </summary>
    public void SetParentTag(string ParentName)
    {
        m_sTagName = ParentName + "." + m_sTagName;
    }
    #endregion

    #region --- Events ---
    /// <summary>
    /// Register to tag change event
    /// </summary>
    public event PropertyChangedAlarmHandler Changed
    {
        // Lock-free update: the new chain is built from a snapshot and stored only if the field
        // still holds that snapshot; otherwise the loop reads the field again and retries.
        add
        {
            PropertyChangedAlarmHandler oldHandler, newHandler;
            do
            {
                oldHandler = m_tOnChanged;
                newHandler = (PropertyChangedAlarmHandler)Delegate.Combine(oldHandler, value);
            } while (oldHandler != System.Threading.Interlocked.CompareExchange(ref m_tOnChanged, newHandler, oldHandler));
        }
        remove
        {
            PropertyChangedAlarmHandler oldHandler, newHandler;
            do
            {
                oldHandler = m_tOnChanged;
                newHandler = (PropertyChangedAlarmHandler)Delegate.Remove(oldHandler, value);
            } while (oldHandler != System.Threading.Interlocked.CompareExchange(ref m_tOnChanged, newHandler, oldHandler));
        }
    }
    /// <summary>
    /// backward compatibility
    /// </summary>
    public void RegisterOnChanged(PropertyChangedAlarmHandler handler)
    {
        // An equal handler (same method and target) is removed first, so registering the same
        // handler twice leaves a single subscription.
        if (m_tOnChanged != null)
        {
            Changed -= handler;
        }

        Changed += handler;
    }
    /// <summary>
    /// backward compatibility
    /// </summary>
    public void UnregisterOnChanged(PropertyChangedAlarmHandler handler)
    {
        if (m_tOnChanged != null)
        {
            // Every subscriber whose Method equals handler.Method is removed, whatever its target
            // object, so handlers of other objects built from the same method are removed too. The
            // list is non-empty here because the field is not null.
            Delegate[] arrDelegates = m_tOnChanged.GetInvocationList();
            int i = 0;
            Delegate de;
            do
            {
                de = arrDelegates[i];
                if (((PropertyChangedAlarmHandler)de).Method == handler.Method)
                {
                    Changed -= (PropertyChangedAlarmHandler)de;
                }

                ++i;
            } while (i < arrDelegates.Length);
        }
    }
    #endregion

    #region --- IDisposable ---
    public void Dispose()
    {
        Dispose(true);

        // This object will be cleaned up by the Dispose method.
        // Therefore, you should call GC.SupressFinalize to
        // take this object off the finalization queue
        // and prevent finalization code for this object
        // from executing a second time.
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// When called with disposing set to false nothing is released, but the object is still marked
    /// disposed, so a later call cannot release the properties.
    /// </summary>
    public virtual void Dispose(bool disposing)
    {
        if (!m_bDisposed)
        {
            if (disposing)
            {
                // Dropping the delegate chain unsubscribes every Changed listener at once.
                m_tOnChanged = null;

                //Dispose du tag
                if (_group != null) { _group.Dispose(); }
                _group = null;

                if (_priority != null) { _priority.Dispose(); }
                _priority = null;

                if (_msg != null) { _msg.Dispose(); }
                _msg = null;

                if (_alarmState != null) { _alarmState.Dispose(); }
                _alarmState = null;

                if (_ack != null)
                {
                    // Removes the handler added in initProperties, updateAlarm or Clone before the
                    // property is disposed.
                    _ack.UnregisterOnChanging(AckChanged);
                    _ack.Dispose();
                }
                _ack = null;

                if (_startTime != null) { _startTime.Dispose(); }
                _startTime = null;

                if (_returnTime != null) { _returnTime.Dispose(); }
                _returnTime = null;

                if (_ackTime != null) { _ackTime.Dispose(); }
                _ackTime = null;

                if (_lastAlarmState != null) { _lastAlarmState.Dispose(); }
                _lastAlarmState = null;

                m_sTagName = null;
                m_sTagValue = null;
                m_sTagDescription = null;
            }
        }

        m_bDisposed = true;
    }
    #endregion
    #endregion
}
