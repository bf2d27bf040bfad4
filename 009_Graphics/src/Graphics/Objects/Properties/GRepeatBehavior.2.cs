/*
 * Holds repeat settings: an infinite-loop flag, a switch between repeating by count and repeating
 * for a duration, the count, and the duration kept as two-digit hour, minute and second strings.
 * Each setter ignores unchanged values and reports changes through the base container's
 * SetChanging/SetChanged, and also reports the derived properties (LoopEnable, CountVisibility,
 * DurationVisibility) that are computed from it. SetValue copies one named property from another
 * instance through these same setters. CompareTo tests the serialized fields for equality, and
 * Clone rebuilds a copy through the setters.
 */
using Editors;
using Kernel.Helpers;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kernel.Messages;
using System.Windows;

namespace Graphics.Objects.Properties
{
    public class GRepeatBehavior : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Serialized state; the DataMember names match the public property names, and the three
        /// duration parts are stored as strings rather than numbers.
        /// </summary>
        [DataMember(Name = "IsInfinityLoop")]
        bool _IsInfinityLoop;
        [DataMember(Name = "IsDuration")]
        bool _IsDuration;
        [DataMember(Name = "Count")]
        double _Count;
        [DataMember(Name = "Hours")]
        string _Hours;
        [DataMember(Name = "Minutes")]
        string _Minutes;
        [DataMember(Name = "Seconds")]
        string _Seconds;
        
        /// <summary>
        /// Not serialized and not checked by CompareTo, though Clone copies it.
        /// </summary>
        bool m_bIsEnable;
        /// <summary>
        /// Starts true and is never copied by Clone, so a clone always starts with true.
        /// </summary>
        bool m_bIsCommonPropertyEqual;

        /// <summary>
        /// Defaults are an infinite loop, a count of 1, a duration of 00:00:00 and count mode,
        /// since _IsDuration keeps its default of false.
        /// </summary>
        public GRepeatBehavior()
        {
            _IsInfinityLoop = true;
            _Count = 1;
            _Hours = "00";
            _Minutes = "00";
            _Seconds = "00";
            m_bIsCommonPropertyEqual = true;
        }

        /// <summary>
        /// During undo/redo the changing notice is skipped, but ProcessPropertyChanged still
        /// reports a change. Either way, the change is reported under the object's own name rather
        /// than the property in the event args.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (InUndoRedo == true) return;
            SetChanging("GRepeatBehavior");
        }

        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            SetChanged("GRepeatBehavior");
        }

        /// <summary>
        /// UNDO/REDO 가능 여부를 조회하거나 설정합니다.
        /// </summary>
        public override bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set { m_bInUndoRedo = value; }
        }

        public bool IsInfinityLoop
        {
            get { return _IsInfinityLoop; }
            set
            {
                if (_IsInfinityLoop == value) return;
                SetChanging("IsInfinityLoop");
                _IsInfinityLoop = value;
                SetChanged("IsInfinityLoop");
                // LoopEnable is computed from this flag, so it must be reported here as well.
                SetChanged("LoopEnable");
            }
        }

        public bool IsDuration
        {
            get { return _IsDuration; }
            set
            {
                if (_IsDuration == value) return;
                SetChanging("IsDuration");
                _IsDuration = value;
                SetChanged("IsDuration");
                // Both visibility properties depend on IsDuration, so a single toggle swaps which
                // one is Visible.
                SetChanged("CountVisibility");
                SetChanged("DurationVisibility");
            }
        }

        public double Count
        {
            get { return _Count; }
            set
            {
                // Negative input is stored as its magnitude, so -3 becomes 3. The equality check
                // runs after this, so setting -1 while the count is 1 raises no event.
                if (value < 0)
                    value *= -1;

                if (_Count == value) return;
                SetChanging("Count");
                _Count = value;
                SetChanged("Count");
            }
        }

        public string Hours
        {
            get { return _Hours; }
            set
            {
                int time = 0;
                // One character is padded to two, so "7" is stored as "07" and compares equal to
                // an existing "07". A null value would fail here on Length.
                if (value.Length == 1)
                    value = "0" + value;

                if (_Hours != value)
                {
                    // Values that don't parse or are 24 or more are dropped silently, keeping the
                    // old hour. For example, "24" is ignored. The change is reported as
                    // "Duration", the same name SetValue uses to copy all three parts.
                    if (int.TryParse(value, out time) == true && time < 24)
                    {
                        SetChanging("Duration");
                        _Hours = value;
                        SetChanged("Duration");
                    }
                }
            }
        }

        public string Minutes 
        {
            get { return _Minutes; }
            set
            {
                int time = 0;
                if (value.Length == 1)
                    value = "0" + value;

                if (_Minutes != value)
                {
                    // The same padding and silent rejection as Hours, with 60 as the upper bound,
                    // so "60" is ignored and "5" becomes "05".
                    if (int.TryParse(value, out time) == true && time < 60)
                    {
                        SetChanging("Duration");
                        _Minutes = value;
                        SetChanged("Duration");
                    }
                }
            }
        }

        public string Seconds
        {
            get { return _Seconds; }
            set
            {
                int time = 0;
                if (value.Length == 1)
                    value = "0" + value;

                if (_Seconds != value)
                {
                    // The same rule as Minutes: values from 0 to 59 are accepted, and the change
                    // is reported as "Duration".
                    if (int.TryParse(value, out time) == true && time < 60)
                    {
                        SetChanging("Duration");
                        _Seconds = value;
                        SetChanged("Duration");
                    }
                }
            }
        }

        public TimeSpan TimeSpanDuration
        {
            get
            {
                // A part that fails to parse leaves its out variable at 0. For example, "01",
                // "30", "05" gives 1:30:05.
                int seconds, minutes, hours;
                int.TryParse(Seconds, out seconds);
                int.TryParse(Minutes, out minutes);
                hours = 0;
                int.TryParse(Hours, out hours);
                return new TimeSpan(hours, minutes, seconds);
            }
        }

        public Visibility CountVisibility
        {
            get
            {
                if (IsDuration == false)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility DurationVisibility
        {
            get
            {
                if (IsDuration == true)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public bool IsEnable
        {
            get => m_bIsEnable;
            set
            {
                if (m_bIsEnable == value) return;
                m_bIsEnable = value;
                SetChanged("IsEnable");
            }
        }

        /// <summary>
        /// True only when looping is finite, so a count or duration applies.
        /// </summary>
        public bool LoopEnable
        {
            get { return IsInfinityLoop == false; }
        }

        /// <summary>
        /// Only the listed names are applied, and any other name, a null name or a different object
        /// type does nothing. Length and first character narrow the match before the full string
        /// comparison.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GRepeatBehavior data = newValue as GRepeatBehavior;
            if (data == null) return;
            if (propertyName == null) return;

            char cFirst;
            int length = propertyName.Length;

            switch (length)
            {
                case 5:
                    cFirst = propertyName[0];
                    if (cFirst == 'C')
                        if (propertyName == "Count") Count = data.Count;
                    if (cFirst == 'H')
                        if (propertyName == "Hours") Hours = data.Hours;
                    break;
                case 7:
                    cFirst = propertyName[0];
                    if (cFirst == 'M')
                        if (propertyName == "Minutes") Minutes = data.Minutes;
                    if (cFirst == 'S')
                        if (propertyName == "Seconds") Seconds = data.Seconds;
                    break;
                case 8:
                    // "Duration" copies hours, minutes and seconds through their setters, so each
                    // part is checked again against its own bound.
                    if (propertyName == "Duration")
                    {
                        Hours = data.Hours;
                        Minutes = data.Minutes;
                        Seconds = data.Seconds;
                    }
                    break;
                case 10:
                    if (propertyName == "IsDuration") IsDuration = data.IsDuration;
                    break;
                case 14:
                    if (propertyName == "IsInfinityLoop") IsInfinityLoop = data.IsInfinityLoop;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts true. Hidden from property grids by Browsable(false).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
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

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Always false, matching Validate, which accepts every input.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        /// <summary>
        /// Returns 0 only when the loop flag, mode, count and all three duration strings match. Any
        /// difference, a null or another type returns 1, never -1, so this acts as an equality test
        /// rather than an ordering. IsEnable and IsCommonPropertyEqual are not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            GRepeatBehavior data = obj as GRepeatBehavior;
            if (data == null) return 1;

            int returnValue;
            bool returnA;
            if (data.IsInfinityLoop.CompareTo(IsInfinityLoop) == 0)
            {

            }
            else
                return 1;

            returnA = data.IsDuration;
            if (returnA.CompareTo(IsDuration) == 0)
            {
            }
            else
                return 1;

            returnValue = data.Count.CompareTo(Count);
            if (returnValue == 0)
            {
            }
            else
                return 1;

            // The strings are compared in their stored padded form, so "05" and "5" cannot both
            // occur, because the setter pads single characters.
            returnValue = data.Hours.CompareTo(Hours);
            if (returnValue == 0)
            {
            }
            else
                return 1;

            returnValue = data.Minutes.CompareTo(Minutes);
            if (returnValue == 0)
            {
            }
            else
                return 1;

            returnValue = data.Seconds.CompareTo(Seconds);
            if (returnValue == 0)
            {
            }
            else
                return 1;

            return 0;
        }

        /// <summary>
        /// Values pass through the public setters, so the copy raises its own change notices. Each
        /// value already met the setter rules, so none is rejected.
        /// </summary>
        public object Clone()
        {
            GRepeatBehavior data = new GRepeatBehavior();

            data.IsInfinityLoop = IsInfinityLoop;
            data.IsDuration = IsDuration;
            data.Count = Count;
            data.Hours = Hours;
            data.Minutes = Minutes;
            data.Seconds = Seconds;
            data.IsEnable = IsEnable;

            return data;
        }

        /// <summary>
        /// Guards against a second Dispose call, so base.Dispose runs at most once.
        /// </summary>
        bool _isDisposed = false;

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed == true)
                return;
            base.Dispose(disposing);
            _isDisposed = true;
        }
    }
}
