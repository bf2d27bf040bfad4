/*
 * Holds the repeat settings of an animation: an infinite-loop flag, a repeat count, and a repeat
 * duration stored as two-digit hour, minute and second strings. Changes are announced through the
 * base container's SetChanging/SetChanged pair, and the notifying setters fire only when the
 * stored value really changes. Some setters also announce derived properties (LoopEnable,
 * CountVisibility, DurationVisibility) so that views bound to them refresh. SetValue copies one
 * named setting from another instance through the same validating setters, Clone copies the
 * settings, and CompareTo acts as an equality test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Editors;
using Kernel.Helpers;
using Graphics.Objects;
using System.Runtime.Serialization;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{  
    public class GRepeatBehavior : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// The DataMember names set the serialized names of these fields, so renaming a field does
        /// not change the stored name.
        /// </summary>
        [DataMember(Name = "IsInfinityLoop")]
        bool m_bIsInfinityLoop;

        [DataMember(Name = "IsDuration")]
        bool m_bIsDuration = false;

        [DataMember(Name = "Count")]
        double m_dCount;

        [DataMember(Name = "Hours")]
        String m_strHours;

        [DataMember(Name = "Minutes")]
        String m_strMinutes;

        [DataMember(Name = "Seconds")]
        String m_strSeconds;

        #region Constructor

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so construction raises no
        /// change notifications. The defaults are an infinite loop, a count of 1 and a duration of
        /// 00:00:00.
        /// </summary>
        public GRepeatBehavior()
        {
            m_bIsInfinityLoop = true;
            m_dCount = 1;
            m_strHours = "00";
            m_strMinutes = "00";
            m_strSeconds = "00";
            m_bIsCommonPropertyEqual = true;
        }

        /// <summary>
        /// Handler for a PropertyChanging event that reports a change of this whole object. It
        /// stays silent while an undo or redo is being applied.
        /// </summary>
        protected void ProcessPropertyChanging(Object obj, PropertyChangingEventArgs e)
        {
            if (InUndoRedo == false)
            {
                SetChanging("GRepeatBehavior");
            }
        }

        /// <summary>
        /// Unlike the changing handler, this one raises its notification even during undo or redo.
        /// </summary>
        protected void ProcessPropertyChanged(Object obj, PropertyChangedEventArgs e)
        {
            SetChanged("GRepeatBehavior");
        }

        /// <summary>
        /// Backs the flag with the base field m_bInUndoRedo, which ProcessPropertyChanging reads to
        /// suppress its notification.
        /// </summary>
        public override bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set { m_bInUndoRedo = value; }
        }


        #endregion

        /// <summary>
        /// 애니메이션을 처리할 때 무한루프
        /// </summary>
        public bool IsInfinityLoop
        {
            get { return m_bIsInfinityLoop; }
            set
            {
                if (m_bIsInfinityLoop != value)
                {
                    SetChanging("IsInfinityLoop");
                    m_bIsInfinityLoop = value;
                    SetChanged("IsInfinityLoop");
                    // LoopEnable is computed from IsInfinityLoop, so it has no setter of its own
                    // and must be announced here.
                    SetChanged("LoopEnable");
                }
            }
        }

        /// <summary>
        /// 애니메이션을 처리할 때 지정된 시간동안 repeat
        /// </summary>
        public bool IsDuration
        {
            get { return m_bIsDuration; }
            set
            {
                if (m_bIsDuration == value) return;

                SetChanging("IsDuration");
                m_bIsDuration = value;
                SetChanged("IsDuration");

                // Both visibility properties are computed from IsDuration, so they are announced
                // after it changes.
                SetChanged("CountVisibility");
                SetChanged("DurationVisibility");
            }
        }

        /// <summary>
        /// 애니메이션을 처리할 때 Repeat 횟수
        /// </summary>
        public double Count
        {
            get { return m_dCount; }
            set
            {
                // A negative count is stored as its absolute value, so -3 becomes 3. This happens
                // before the equality check, which makes setting -3 over a stored 3 a no-op.
                if (value < 0)
                    value *= -1;

                if (m_dCount == value) return;

                SetChanging("Count");
                m_dCount = value;
                SetChanged("Count");
            }
        }

        /// <summary>
        /// 애니메이션을 처리할 때 repeat duration의 시
        /// </summary>
        public String Hours
        {
            get { return m_strHours; }
            set
            {
                int nVal = 0;
                String strHours;
                // A single character is left-padded, so "5" is stored as "05". Other lengths are
                // kept as given.
                if (value.Length == 1)
                    strHours = "0" + value;
                else
                    strHours = value;

                // Input that is not an integer, or is 24 or more, is silently ignored and the old
                // value is kept. For example, "25" leaves Hours unchanged.
                if (!int.TryParse(strHours, out nVal) || nVal >= 24)
                    return;

                if (m_strHours == strHours)
                    return;

                // The notification uses the name "Duration" instead of "Hours", so listeners see
                // one name for all three time parts.
                SetChanging("Duration");
                m_strHours = strHours;
                SetChanged("Duration");
            }
        }

        /// <summary>
        /// 애니메이션을 처리할 때 repeat duration의 분
        /// </summary>
        public String Minutes
        {
            get { return m_strMinutes; }
            set
            {
                int nVal = 0;
                String strMinutes;
                if (value.Length == 1)
                    strMinutes = "0" + value;
                else
                    strMinutes = value;

                // Same rule as Hours, but with a limit of 59. "60" is rejected, while "7" is
                // stored as "07".
                if (!int.TryParse(strMinutes, out nVal) || nVal >= 60)
                    return;

                if (m_strMinutes == strMinutes)
                    return;

                SetChanging("Duration");
                m_strMinutes = strMinutes;
                SetChanged("Duration");
            }
        }

        /// <summary>
        /// 애니메이션을 처리할 때 repeat duration의 초
        /// </summary>
        public String Seconds
        {
            get { return m_strSeconds; }
            set
            {
                int nVal = 0;
                String strSeconds;
                if (value.Length == 1)
                    strSeconds = "0" + value;
                else
                    strSeconds = value;

                // Same validation as Minutes: the value must parse as an integer below 60.
                if (!int.TryParse(strSeconds, out nVal) || nVal >= 60)
                    return;

                if (m_strSeconds == strSeconds)
                    return;

                SetChanging("Duration");
                m_strSeconds = strSeconds;
                SetChanged("Duration");
            }
        }

        /// <summary>
        /// 현재 duration의 TimeSpan 값
        /// </summary>
        public TimeSpan TimeSpanDuration
        {
            get
            {
                // The values are parsed again rather than cached. A part that fails to parse
                // counts as 0, so "01", "30", "05" gives 01:30:05.
                int nHours, nMins, nSeconds;
                nHours = nMins = nSeconds = 0;

                int.TryParse(Hours, out nHours);
                int.TryParse(Minutes, out nMins);
                int.TryParse(Seconds, out nSeconds);

                return new TimeSpan(nHours, nMins, nSeconds);
            }
        }


        /// <summary>
        /// Count 표시 여부
        /// </summary>
        public System.Windows.Visibility CountVisibility
        {
            get
            {
                // CountVisibility and DurationVisibility are always opposites, so exactly one of
                // the two editors is shown.
                if (IsDuration == true)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Duration 표시 여부
        /// </summary>
        public System.Windows.Visibility DurationVisibility
        {
            get
            {
                if (IsDuration == true)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        bool m_bIsEnable = false;
        /// <summary>
        /// This setter raises only the changed notification, with no matching SetChanging call.
        /// </summary>
        public bool IsEnable
        {
            get { return m_bIsEnable; }
            set
            {
                if (m_bIsEnable == value) return;

                m_bIsEnable = value;

                SetChanged("IsEnable");
            }
        }

        /// <summary>
        /// repeat count 사용 여부
        /// </summary>
        public bool LoopEnable
        {
            // True when a finite repeat count applies, meaning the loop is not infinite.
            get { return !IsInfinityLoop; }
        }

        #region IgraphicsProperty member

        /// <summary>
        /// Anything other than a GRepeatBehavior is ignored, as is any property name not listed
        /// below. Values pass through the setters, so validation and change notifications still
        /// apply.
        /// </summary>
        public void SetValue(Object newValue, String propertyName)
        {
            GRepeatBehavior value = newValue as GRepeatBehavior;
            if (value == null) return;

            switch (propertyName)
            {
                case "IsInfinityLoop":
                    IsInfinityLoop = value.IsInfinityLoop;
                    break;

                case "IsDuration":
                    IsDuration = value.IsDuration;
                    break;

                case "Count":
                    Count = value.Count;
                    break;

                case "Hours":
                    Hours = value.Hours;
                    break;

                case "Minutes":
                    Minutes = value.Minutes;
                    break;

                case "Seconds":
                    Seconds = value.Seconds;
                    break;

                // "Duration" copies all three time parts, matching the name the time setters use
                // for their notifications.
                case "Duration":
                    Hours = value.Hours;
                    Minutes = value.Minutes;
                    Seconds = value.Seconds;
                    break;
            }
        }

        bool m_bIsCommonPropertyEqual = true;
        /// <summary>
        /// Browsable(false) hides this flag from property-grid style editors. The constructor sets
        /// it to true.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                if (m_bIsCommonPropertyEqual == value) return;
                m_bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        #endregion

        #region ICommonProperty member
        /// <summary>
        /// Intentionally empty: this type has no validation events to copy to the target.
        /// </summary>
        virtual public void CloneValidationEvents(object oTargetObject)
        {
        }

        [Browsable(false)]
        public bool HasError
        {
            // Always false, because Validate accepts every input.
            get { return false; }
        }

        /// <summary>
        /// Accepts any text and adds nothing to errors.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Returns 0 only when IsDuration, the three time strings, IsInfinityLoop and Count all
        /// match. Any difference, or an argument that is not a GRepeatBehavior, returns 1 and never
        /// -1, so this gives equality rather than an ordering. IsEnable is not compared.
        /// </summary>
        public int CompareTo(Object obj)
        {
            GRepeatBehavior repeatBehavior = obj as GRepeatBehavior;
            if (repeatBehavior == null) return 1;

            bool b;
            if ((b = repeatBehavior.IsDuration).CompareTo(IsDuration) == 0)
            {
                String strTimeSpan;
                // The time parts are compared as strings, which works because the setters store
                // single digits padded to two, such as "05".
                if ((strTimeSpan = repeatBehavior.Hours).CompareTo(Hours) == 0 && (strTimeSpan = repeatBehavior.Minutes).CompareTo(Minutes) == 0 && (strTimeSpan = repeatBehavior.Seconds).CompareTo(Seconds) == 0)
                {
                    if ((b = repeatBehavior.IsInfinityLoop).CompareTo(IsInfinityLoop) == 0)
                    {
                        double d;
                        if ((d = repeatBehavior.Count).CompareTo(Count) == 0)
                        {
                            return 0;
                        }
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Copies the values through the setters of a fresh instance. Values that passed validation
        /// once pass again. IsCommonPropertyEqual keeps the constructor default of true.
        /// </summary>
        public Object Clone()
        {
            GRepeatBehavior ret = new GRepeatBehavior();
            ret.IsInfinityLoop = IsInfinityLoop;
            ret.IsDuration = IsDuration;
            ret.Count = Count;
            ret.Hours = Hours;
            ret.Minutes = Minutes;
            ret.Seconds = Seconds;
            ret.IsEnable = IsEnable;
            return ret;
        }


        bool m_bDisposed = false;
        /// <summary>
        /// The flag makes repeated Dispose calls reach the base class only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_bDisposed)
                return;

            base.Dispose(disposing);
            m_bDisposed = true;
        }
    }
}
