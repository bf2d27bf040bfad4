/*
 * Holds the settings for a start/end date pair and turns them into concrete times, either as
 * DateTime values or as JavaScript date expressions for generated script. Each end comes from a
 * stored date (index 0), a tag value (index 1) or the current time (any other index). When
 * IsAbsolut is false, EndDate and sometimes StartDate are derived from the stored start date and
 * DateRelative, depending on IsForward, IsBackward and the public isRunning flag. Most setters
 * record a change with SetChanging, except while InUndoRedo is set, and then raise SetChanged. Tag
 * lookups go through the viewer tag manager when it is running and through the runtime TagManager
 * otherwise.
 */
using System;
using System.Windows;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Editors.PropertyObjects
{
    public class PropEditDateTime : AbstractPropertyContainer, ICloneable
    {
        private TimeSpan _dateRelative;
        private bool _isAbsolut;
        private bool _isEnabled;
        private Visibility _isVisible;
        /// <summary>
        /// Only read by the StartDate getter: when set, a relative range in both directions moves
        /// the start back by DateRelative.
        /// </summary>
        public bool isRunning;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _isForward;
        private bool _forwardEnabled;
        private bool _isBackward;
        private int _indexCbStart;
        private string _tagNameStartDate;
        private int _indexCbEnd;
        private string _tagNameEndDate;

        public TimeSpan DateRelative
        {
            get { return _dateRelative; }
            set
            {
                // Equal values return early, so no change notification is raised and SetChanging
                // is not called.
                if (_dateRelative == value)
                {
                    return;
                }

                // SetChanging is skipped while InUndoRedo is set, but SetChanged is still raised
                // below; the other recorded properties follow the same pattern.
                if (!InUndoRedo)
                {
                    SetChanging("DateRelative");
                }

                _dateRelative = value;
                SetChanged("DateRelative");
            }
        }

        public bool IsAbsolut
        {
            get => _isAbsolut;
            set
            {
                if (_isAbsolut == value)
                {
                    return;
                }

                if (!InUndoRedo)
                {
                    SetChanging("IsAbsolut");
                }

                _isAbsolut = value;
                SetChanged("IsAbsolut");
            }
        }

        /// <summary>
        /// Unlike the date settings, this setter only stores the value and raises neither
        /// SetChanging nor SetChanged.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
            }
        }

        /// <summary>
        /// Stored without an equality check or any change notification.
        /// </summary>
        public Visibility IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
            }
        }

        /// <summary>
        /// With isRunning set, IsAbsolut false and both directions on, the getter returns the
        /// stored start minus DateRelative, e.g. 10:00 with 2h gives 08:00; in every other case it
        /// returns the stored value. A null stored start stays null, because lifted DateTime?
        /// arithmetic yields null.
        /// </summary>
        public virtual DateTime? StartDate
        {
            get
            {
                if (isRunning
                    && !IsAbsolut
                    && IsForward
                    && IsBackward)
                {
                    var startDate = _startDate;
                    var dateRelative = _dateRelative;
                    return startDate - dateRelative;
                }

                return _startDate;
            }
            set
            {
                if (value != _startDate)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("StartDate");
                    }

                    _startDate = value;
                    SetChanged("StartDate");
                }
            }

        }

        /// <summary>
        /// Absolute mode returns the stored end. Otherwise the end is derived from the stored
        /// start, e.g. 10:00 with 2h: forward only gives 12:00, backward only gives 08:00, both
        /// give 12:00 (so with StartDate at 08:00 while running the window is 08:00 to 12:00), and
        /// neither gives 10:00. The stored _endDate is ignored in relative mode.
        /// </summary>
        public virtual DateTime? EndDate
        {
            get
            {
                if (IsAbsolut)
                {
                    return _endDate;
                }

                if (IsForward && !IsBackward)
                {
                    var startDate = _startDate;
                    var dateRelative = _dateRelative;
                    return startDate + dateRelative;
                }

                if (!IsForward && IsBackward)
                {
                    var startDate = _startDate;
                    var dateRelative = _dateRelative;
                    return startDate - dateRelative;
                }

                if (IsForward && IsBackward)
                {
                    var startDate = _startDate;
                    var dateRelative = _dateRelative;
                    return startDate + dateRelative;
                }

                return _startDate;
            }
            set
            {
                if (value != _endDate)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("EndDate");
                    }

                    _endDate = value;
                    SetChanged("EndDate");
                }
            }
        }

        public bool IsForward
        {
            get => _isForward;
            set
            {
                if (_isForward == value)
                {
                    return;
                }

                if (!InUndoRedo)
                {
                    SetChanging("IsForward");
                }

                _isForward = value;
                SetChanged("IsForward");
            }
        }

        /// <summary>
        /// Has no equality check, so assigning the same value still raises SetChanged.
        /// </summary>
        public bool ForwardEnabled
        {
            get => _forwardEnabled;
            set
            {
                if (!InUndoRedo)
                {
                    SetChanging("ForwardEnabled");

                    _forwardEnabled = value;
                    SetChanged("ForwardEnabled");
                }
                else
                {
                    _forwardEnabled = value;
                    SetChanged("ForwardEnabled");
                }
            }
        }

        public bool IsBackward
        {
            get => _isBackward;
            set
            {
                if (_isBackward == value)
                {
                    return;
                }

                if (!InUndoRedo)
                {
                    SetChanging("IsBackward");
                    _isBackward = value;
                    SetChanged("IsBackward");
                }
                else
                {
                    _isBackward = value;
                    SetChanged("IsBackward");
                }
            }
        }

        /// <summary>
        /// Assigning 2 turns ForwardEnabled off and any other value turns it on; ForwardEnabled is
        /// updated before _indexCbStart, so its notification fires while the old index is still
        /// stored.
        /// </summary>
        public int IndexCBStart
        {
            get => _indexCbStart;
            set
            {
                if (_indexCbStart == value)
                {
                    return;
                }

                if (!InUndoRedo)
                {
                    SetChanging("IndexCBStart");
                    ForwardEnabled = !(value == 2);
                    _indexCbStart = value;
                    SetChanged("IndexCBStart");
                }
                else
                {
                    ForwardEnabled = !(value == 2);
                    _indexCbStart = value;
                    SetChanged("IndexCBStart");
                }
            }
        }

        public string TagNameStartDate
        {
            get => _tagNameStartDate;
            set
            {
                if (_tagNameStartDate == value)
                {
                    return;
                }

                if (!InUndoRedo)
                {
                    SetChanging("TagNameStartDate");
                    _tagNameStartDate = value;
                    SetChanged("TagNameStartDate");
                }
                else
                {
                    _tagNameStartDate = value;
                    SetChanged("TagNameStartDate");
                }

            }
        }

        public int IndexCBEnd
        {
            get => _indexCbEnd;
            set
            {
                if(_indexCbEnd == value)
                {
                    return;
                }
               
                if (!InUndoRedo)
                {
                    SetChanging("IndexCBEnd");
                  
                }

                _indexCbEnd = value;

                SetChanged("IndexCBEnd");
            }
        }


        public string TagNameEndDate
        {
            get => _tagNameEndDate;
            set
            {
                if (_tagNameEndDate == value)
                {
                    return;
                }

                if (!InUndoRedo)
                {
                    SetChanging("TagNameEndDate");
                }

                _tagNameEndDate = value;
                SetChanged("TagNameEndDate");
            }
        }

        /// <summary>
        /// Index 0 uses the StartDate getter, so relative adjustments apply, and falls back to
        /// DateTime.Now when it is null; index 1 reads the tag named by TagNameStartDate; any other
        /// index returns DateTime.Now.
        /// </summary>
        public DateTime GetRealStartDate(IScreenTagProperty config)
        {
            DateTime? dateTimeStart = null;
            if (IndexCBStart == 0)
            {
                dateTimeStart = StartDate;
            }
            else if (IndexCBStart == 1)
            {
                return GetTagValue(TagNameStartDate, config);
            }
            else
            {
                return DateTime.Now;
            }

            if (dateTimeStart == null)
            {
                return DateTime.Now;
            }

            dateTimeStart = StartDate!;

            return (DateTime)dateTimeStart;
        }

        /// <summary>
        /// Same selection as GetRealStartDate for the end, using the EndDate getter, IndexCBEnd and
        /// TagNameEndDate, with DateTime.Now as the fallback for null or other indexes.
        /// </summary>
        public DateTime GetRealEndDate(IScreenTagProperty config)
        {
            DateTime? dateTime = null;
            if (IndexCBEnd == 0)
            {
                dateTime = EndDate;
                if (dateTime == null)
                {
                    return DateTime.Now;
                }

                dateTime = EndDate;
                return dateTime.Value;
            }
            if (IndexCBEnd == 1)
            {
                return GetTagValue(TagNameEndDate, config);
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Every failed step (empty name, missing config, unresolved screen tag, tag not found)
        /// returns DateTime.Now rather than throwing, so callers always get a usable time.
        /// </summary>
        public DateTime GetTagValue(string tagName, IScreenTagProperty config)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                return DateTime.Now;
            }

            if (ViewerTagManager.IsRunning)
            {
                // A '#' prefix marks a screen tag, which must first be mapped to a real tag name
                // through config; the '@' prefix is then stripped from whatever name results.
                if (tagName.StartsWith('#'))
                {
                    if (config == null)
                    {
                        return DateTime.Now;
                    }

                    tagName = config.GetScreenTag(tagName, false);
                    if (string.IsNullOrEmpty(tagName))
                    {
                        return DateTime.Now;
                    }
                }

                if (tagName.StartsWith('@'))
                {
                    tagName = tagName.Substring(1);
                }

                // Looks the tag up with TagKey index 0 in the viewer tag manager.
                var tag = ViewerTagManager.GetTagProperty(new TagKey(tagName, (byte)0), false);
                if (tag != null)
                {
                    return tag.ValueDateTime;
                }

                return DateTime.Now;
            }

            // Outside a running viewer, '#' names are not resolved and go to the runtime
            // TagManager with the '#' still in place; only '@' is stripped.
            if (tagName.StartsWith('@'))
            {
                tagName = tagName.Substring(1);
            }

            // The `as` cast yields null when the found object is not an ITag, which then leads to
            // the DateTime.Now fallback.
            var runtimeTag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;
            if (runtimeTag != null)
            {
                return runtimeTag.Value.ValueDateTime;
            }

            return DateTime.Now;
        }

        /// <summary>
        /// True when either end is set to tag mode and its tag name starts with '#'; the end check
        /// only runs when the start did not already return true.
        /// </summary>
        public bool HasScreenTagConfig()
        {
            // A null TagNameStartDate or TagNameEndDate counts as not being a screen tag.
            if (IndexCBStart == 1 && TagNameStartDate?.StartsWith('#') == true)
            {
                return true;
            }

            if (IndexCBEnd == 1)
            {
                return TagNameEndDate?.StartsWith('#') == true;
            }

            return false;
        }

        /// <summary>
        /// Returns a JavaScript expression that builds a Date for the start (isStart true) or end.
        /// For tag mode it also appends a variable declaration line to aux, so when both ends use
        /// tags, aux ends up holding both the startdate and enddate lines.
        /// </summary>
        public string GetHtmlDate(bool isStart, ref string aux)
        {
            string ret;

            int index;
            if (isStart)
            {
                index = IndexCBStart;
            }
            else
            {
                index = IndexCBEnd;
            }

            int num = index;
            if (num == 0)
            {
                if (isStart)
                {
                    if (StartDate == null)
                    {
                        ret = "new Date()";
                    }
                    else
                    {
                        DateTime? startDate = StartDate;
                        // The DateTimeOffset constructor takes the offset from the DateTime's Kind
                        // (local offset for Local or Unspecified, zero for Utc), giving e.g. "new
                        // Date(1700000000000)" as epoch milliseconds.
                        ret = $"new Date({new DateTimeOffset(startDate.Value).ToUnixTimeMilliseconds()})";
                    }
                }
                else if (EndDate == null)
                {
                    ret = "new Date()";
                }
                else
                {
                    DateTime? endDate = EndDate;
                    ret = $"new Date({new DateTimeOffset(endDate.Value).ToUnixTimeMilliseconds()})";
                }
            }
            else if (num == 1)
            {
                if (isStart)
                {
                    string startTagName;
                    // '@Pump' becomes 'Pump' and a plain name is quoted unchanged. '#Motor.speed'
                    // becomes GetTagFromScreenTag('Motor#.SPEED') after ParseScreenTagIds. A null
                    // name falls through to the plain branch and becomes ''.
                    if (TagNameStartDate?.StartsWith('@') == true)
                    {
                        startTagName = "'" + TagNameStartDate.Substring(1) + "'";              
                    }
                    else if(TagNameStartDate?.StartsWith('#') == true)
                    {
                        startTagName = "GetTagFromScreenTag('" + ParseScreenTagIds(TagNameStartDate.Substring(1)) + "')";
                    }
                    else
                    {
                        startTagName = "'" + TagNameStartDate + "'";
                    }

                    aux += "\t\t\t\tvar startdate = ScriptTagValues[GetKey(" + startTagName + ")];\n";
                    // The emitted expression falls back to the browser's current time when the
                    // script variable is null.
                    ret = "startdate == null ? new Date() : new Date(ParseTimeStringToTime(startdate))";
                }
                else
                {
                    string endTagName;
                    if (TagNameEndDate?.StartsWith('@') == true)
                    {
                        endTagName = "'" + TagNameEndDate.Substring(1) + "'";
                    }
                    else if(TagNameEndDate?.StartsWith('#') == true)
                    {
                        endTagName = "GetTagFromScreenTag('" + ParseScreenTagIds(TagNameEndDate.Substring(1)) + "')";
                    } 
                    else
                    {
                        endTagName = "'" + TagNameEndDate + "'";
                    }

                    aux += "\t\t\t\tvar enddate = ScriptTagValues[GetKey(" + endTagName + ")];\n";
                    ret = "enddate == null ? new Date() : new Date(ParseTimeStringToTime(enddate))";
                }
            }
            else
            {
                ret = "new Date()";
            }

            return ret;
        }

        /// <summary>
        /// Inserts '#' before the first '.' or '[' and upper-cases everything from there on. For
        /// example, "a[1].b" has '[' at 1 and '.' at 4, so the split is at 1 and the result is
        /// "a#[1].B". "Tank" has neither and becomes "Tank#".
        /// </summary>
        private string ParseScreenTagIds(string input)
        {
            int num = input.IndexOf(".");
            int num2 = input.IndexOf("[");
            int val = -1;
            if (num != -1 && num2 != -1)
            {
                val = Math.Min(num, num2);
            }
            else if (num != -1)
            {
                val = num;
            }
            else if(num2 != -1)
            {
                val = num2;
            }

            if (val == -1)
            {
                return input + "#";
            }

            string left = input.Substring(0, val);
            string right = input.Substring(val);
            return left + "#" + right.ToUpper();
        }

        /// <summary>
        /// Copies through the public getters and setters, so the StartDate and EndDate values
        /// stored in the clone are whatever the getters return now. Setting IndexCBStart recomputes
        /// ForwardEnabled from the index. IsVisible and isRunning are left at their defaults.
        /// </summary>
        public object Clone()
        {
            return new PropEditDateTime
            {
                IsAbsolut = IsAbsolut,
                IsBackward = IsBackward,
                IsForward = IsForward,
                IsEnabled = IsEnabled,
                StartDate = StartDate,
                EndDate = EndDate,
                DateRelative = DateRelative,
                IndexCBStart = IndexCBStart,
                IndexCBEnd = IndexCBEnd,
                TagNameStartDate = TagNameStartDate,
                TagNameEndDate = TagNameEndDate
            };
        }

        /// <summary>
        /// Writes the fields directly, so no change notifications fire. A new instance starts in
        /// absolute mode with a range running from one day before construction time to construction
        /// time.
        /// </summary>
        public PropEditDateTime()
        {
            _isAbsolut = true;
            _isEnabled = true;
            _startDate = DateTime.Now.AddDays(-1.0);
            _endDate = DateTime.Now;
            _forwardEnabled = true;
        }
    }
}
