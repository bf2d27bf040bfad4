/*
 * Holds the settings of a date-time range for a graphic object and computes its start and end
 * dates from them. In absolute mode each end comes from the source chosen by IndexCBStart or
 * IndexCBEnd (fixed value, tag or current time). In relative mode one end is derived from the
 * stored start and DateRelative, either backward or forward. Tracked setters call SetChanging
 * (skipped while InUndoRedo is set) and then SetChanged, and the getters compute dates only while
 * the public isRunning flag is set. Clone, CompareTo and SetValue copy or compare the same
 * settings, Validate checks the selected tag name, and OnSerializing re-runs Validate for a
 * property already flagged in error.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using Kernel.Helpers;
using Kernel.Messages;
using Editors;
using System.Runtime.Serialization;
using System.ComponentModel;
using Kernel.Tag;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Class that implements a EditDateTime property to be used in a graphic object.
    /// </summary>
    public partial class GPropEditDateTime : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, INotifyPropertyChanged
    {
        #region Enum

        /// <summary>
        /// Indexes of EditDateTime
        /// </summary>
        public enum Index
        {
            /// <summary>
            /// First index
            /// </summary>
            Fixed = 0,
            /// <summary>
            /// Second index
            /// </summary>
            Tag,
            /// <summary>
            /// Third index
            /// </summary>
            Now
        };

        #endregion Enum

        #region Fields

        /// <summary>
        /// Relative date determines the time interval between the dates chosen as the start and end.
        /// </summary>
        private TimeSpan iDateRelative;

        /// <summary>
        /// Absolute mode option
        /// </summary>
        private bool iIsAbsolut = true;

        /// <summary>
        /// Boolean indicates if this property is enabled
        /// </summary>
        private bool iIsEnabled = true;

        /// <summary>
        /// Simulation control
        /// </summary>
        public bool isRunning = false;

        /// <summary>
        /// Start date
        /// </summary>
        private DateTime? iStartDate = DateTime.Now;

        /// <summary>
        /// End date
        /// </summary>
        private DateTime? iEndDate = DateTime.Now;

        /// <summary>
        /// Indicates if this property is visible
        /// </summary>
        private Visibility iIsVisible = Visibility.Visible;

        /// <summary>
        /// Indicates if the is forward computing of end date
        /// </summary>
        private bool iIsForward = false;

        /// <summary>
        /// Indicates if forward calculation is enabled
        /// </summary>
        private bool iForwardEnabled = true;

        /// <summary>
        /// Indicates if the back mode is used
        /// </summary>
        private bool iIsBackward = false;

        /// <summary>
        /// Source of the start date as an Index value: 0 fixed, 1 tag, 2 now. The getters, the
        /// IndexCBStart setter and Validate compare it against these raw numbers.
        /// </summary>
        private int iIndexCBStart = 0;
        /// <summary>
        /// Tag name used as the start source when IndexCBStart is 1; Validate checks that it
        /// resolves without a tag error.
        /// </summary>
        private string iTagNameStartDate;
        /// <summary>
        /// Source of the end date as an Index value; in the EndDate getter only 2 (Now) changes the
        /// result, and only in absolute mode while running.
        /// </summary>
        private int iIndexCBEnd = 0;
        /// <summary>
        /// Tag name that Validate checks when IndexCBEnd is 1 and the start tag branch was not
        /// taken.
        /// </summary>
        private string iTagNameEndDate;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Property that gets or sets the internal data of relative date option.
        /// </summary>
        public TimeSpan DateRelative
        {
            get { return iDateRelative; }
            set
            {
                // The equality check keeps a repeated assignment of the same span from calling
                // SetChanging or SetChanged.
                if (iDateRelative != value)
                {
                    // SetChanging runs before the field is written and SetChanged after it; while
                    // InUndoRedo is set only SetChanged runs.
                    if (!InUndoRedo)
                    {
                        SetChanging("DateRelative");
                    }
                    iDateRelative = value;
                    SetChanged("DateRelative");
                }
            }
        }

        /// <summary>
        /// Property that gets or sets the internal data that determines if the selected relative type is absolute or not.
        /// </summary>
        public bool IsAbsolut
        {
            get { return iIsAbsolut; }
            set
            {
                // Unlike most setters here there is no equality check, so assigning the current
                // value still calls SetChanging and SetChanged.
                if (!InUndoRedo)
                {
                    SetChanging("IsAbsolut");
                }
                iIsAbsolut = value;
                SetChanged("IsAbsolut");
            }
        }

        /// <summary>
        /// Property that gets or sets the IsEnabled property.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return iIsEnabled;
            }
            set
            {
                // Plain assignment: IsEnabled calls neither SetChanging nor SetChanged.
                iIsEnabled = value;
            }
        }

        /// <summary>
        /// Property that gets or sets the Visibility property.
        /// </summary>
        public Visibility IsVisible
        {
            get { return iIsVisible; }
            set
            {
                // A visibility change raises SetChanged but never calls SetChanging.
                if (iIsVisible != value)
                {
                    iIsVisible = value;
                    SetChanged("IsVisible");
                }
            }
        }

        public virtual DateTime? StartDate
        {
            get
            {
                // Outside running mode the getter always returns the stored field, whatever the
                // mode flags say.
                if (isRunning)
                {
                    if (IsAbsolut)
                    {
                        // Absolute mode with the Now source returns the current time on every
                        // read. Fixed and tag sources fall through to the stored value.
                        if (IndexCBStart == (int)Index.Now)
                        {
                            return DateTime.Now;
                        }
                    }
                    else if (IsBackward)
                    {
                        // Relative backward mode with the Now source writes the current time
                        // straight into the field, bypassing the StartDate setter. It then
                        // switches forward mode off through the IsForward and ForwardEnabled
                        // setters, which do raise changes.
                        if (IndexCBStart == (int)Index.Now)
                        {
                            iStartDate = DateTime.Now;
                            IsForward = false;
                            ForwardEnabled = false;
                        }
                        if (iStartDate != null)
                        {
                            // Backward start is the stored start minus DateRelative: a stored
                            // 10:00 with a span of 2 hours returns 08:00. DateTime subtraction
                            // throws ArgumentOutOfRangeException if the result would fall below
                            // DateTime.MinValue.
                            DateTime a = (DateTime)iStartDate;
                            TimeSpan b = DateRelative;
                            return (a - b);
                        }
                        // With no stored start there is nothing to subtract from, so the computed
                        // start is null.
                        return null;
                    }
                }
                // Reached when not running, in absolute mode with a fixed or tag source, or in
                // relative mode without backward.
                return iStartDate;
            }
            set
            {
                if (iStartDate != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("StartDate");
                    }
                    iStartDate = value;
                    SetChanged("StartDate");
                }
            }
        }

        public virtual DateTime? EndDate
        {
            get
            {
                if (isRunning)
                {
                    // Relative mode derives the end from the raw iStartDate field, not from the
                    // StartDate getter, so the backward subtraction is not applied here.
                    if (!IsAbsolut)
                    {
                        if (IsForward)
                        {
                            if (iStartDate != null)
                            {
                                DateTime a = (DateTime)iStartDate;
                                TimeSpan b = DateRelative;
                                // Forward end is the stored start plus DateRelative: 10:00 with a
                                // span of 2 hours returns 12:00. The addition throws
                                // ArgumentOutOfRangeException if the result would pass
                                // DateTime.MaxValue.
                                return (a + b);
                            }
                            return null;
                        }
                        else
                        {
                            // Without forward the end equals the stored start. With backward set,
                            // the running range therefore spans from start minus DateRelative up
                            // to start.
                            return iStartDate;
                        }
                    }
                    else
                    {
                        // Absolute mode with the Now source returns the current time; other
                        // sources fall through to the stored end.
                        if (IndexCBEnd == (int)Index.Now)
                        {
                            return DateTime.Now;
                        }
                    }
                }
                return iEndDate;
            }
            set
            {
                if (iEndDate != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("EndDate");
                    }
                    iEndDate = value;
                    SetChanged("EndDate");
                }
            }

        }

        /// <summary>
        /// Property that gets or sets if the forward calculation is done.
        /// </summary>
        public bool IsForward
        {
            get { return iIsForward; }
            set
            {
                if (iIsForward != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("IsForward");
                    }
                    iIsForward = value;
                    SetChanged("IsForward");
                }
            }
        }

        /// <summary>
        /// Property that gets or sets the forward button enabling
        /// </summary>
        public bool ForwardEnabled
        {
            get { return iForwardEnabled; }
            set
            {
                // Only SetChanged is called here, never SetChanging, so this flag takes no part in
                // the changing notification.
                if (iForwardEnabled != value)
                {
                    iForwardEnabled = value;
                }
                else
                {
                    return;
                }
                SetChanged("ForwardEnabled");
            }
        }

        /// <summary>
        /// Property that gets or sets if the backward calculation is done.
        /// </summary>
        public bool IsBackward
        {
            get { return iIsBackward; }
            set
            {
                // Like IsAbsolut, there is no equality check, so every assignment calls
                // SetChanging and SetChanged.
                if (!InUndoRedo)
                {
                    SetChanging("IsBackward");
                }
                iIsBackward = value;
                SetChanged("IsBackward");
            }
        }

        /// <summary>
        /// Property that gets or sets the start index of EditDateTime.
        /// </summary>
        public int IndexCBStart
        {
            get { return iIndexCBStart; }
            set
            {
                // An unchanged index returns early, so ForwardEnabled is left alone as well.
                if (iIndexCBStart == value)
                {
                    return;
                }
                if (!InUndoRedo)
                {
                    SetChanging("IndexCBStart");
                }
                // ForwardEnabled is updated before the index field. Choosing Now (2) disables
                // forward and any other index enables it, matching the backward-Now case in the
                // StartDate getter.
                ForwardEnabled = !(value == 2);
                iIndexCBStart = value;
                SetChanged("IndexCBStart");
            }
        }
        
        /// <summary>
        /// Property that gets or sets the TagName of the start date.
        /// </summary>
        public string TagNameStartDate
        {
            get { return iTagNameStartDate; }
            set
            {
                if (iTagNameStartDate != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("TagNameStartDate");
                    }
                    iTagNameStartDate = value;
                    SetChanged("TagNameStartDate");
                }
            }
        }

        /// <summary>
        /// Property that gets or sets the end index of EditDateTime
        /// </summary>
        public int IndexCBEnd
        {
            get { return iIndexCBEnd; }
            set
            {
                if (iIndexCBEnd != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("IndexCBEnd");
                    }
                    iIndexCBEnd = value;
                    SetChanged("IndexCBEnd");
                }
            }
        }

        /// <summary>
        /// Property that gets or sets the TagName of the end date.
        /// </summary>
        public string TagNameEndDate
        {
            get { return iTagNameEndDate; }
            set
            {
                if (iTagNameEndDate != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("TagNameEndDate");
                    }
                    iTagNameEndDate = value;
                    SetChanged("TagNameEndDate");
                }
            }
        }
        #endregion Properties

        #region ICloneable Members

        public object Clone()
        {
            // Values are copied through the public getters and setters. While isRunning is set the
            // clone receives the computed start and end dates, and each setter on the new instance
            // calls SetChanging and SetChanged as usual.
            GPropEditDateTime property = new GPropEditDateTime();

            property.IsAbsolut = IsAbsolut;
            property.IsBackward = IsBackward;
            property.IsForward = IsForward;
            property.IsEnabled = IsEnabled;

            // The clone's isRunning stays false, so its own getters return these copied dates
            // unchanged.
            property.StartDate = StartDate;
            property.EndDate = EndDate;
            property.DateRelative = DateRelative;

            // ForwardEnabled is not copied directly. The IndexCBStart setter derives it, and if
            // the source index is 0 it keeps the new instance's default of true.
            property.IndexCBStart = IndexCBStart;
            property.IndexCBEnd = IndexCBEnd;

            property.TagNameStartDate = TagNameStartDate;
            property.TagNameEndDate = TagNameEndDate;

            property.IsEnabled = IsEnabled;

            return property;
        }

        #endregion ICloneable Members

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Returns only 0 or 1: 0 when every compared setting matches, 1 for any difference or
            // for an argument that is null or of another type. It therefore works as an equality
            // test, not an ordering, and ignores ForwardEnabled and IsVisible.
            GPropEditDateTime objToCompare = obj as GPropEditDateTime;

            if (objToCompare == null)
                return 1;

            if (objToCompare.IsAbsolut != IsAbsolut)
            {
                return 1;
            }
            if (objToCompare.IsBackward != IsBackward)
            {
                return 1;
            }
            if (objToCompare.IsForward != IsForward)
            {
                return 1;
            }
            if (objToCompare.IsEnabled != IsEnabled)
            {
                return 1;
            }

            #region StartDate

            DateTime? startDate;
            DateTime? StartDateValue;

            // Both dates are read through the getters, so in running mode with a Now source two
            // reads moments apart can differ and make the objects compare unequal.
            StartDateValue = objToCompare.StartDate;
            startDate = StartDate;
            if (startDate.HasValue != StartDateValue.HasValue)
            {
                return 1;
            }
            // Values are compared only when both sides have one; two null dates count as equal.
            if (startDate.HasValue && startDate.GetValueOrDefault() != StartDateValue.GetValueOrDefault())
            {
                return 1;
            }

            #endregion StartDate

            #region EndDate

            DateTime? endDate;
            DateTime? EndDateValue;

            EndDateValue = objToCompare.EndDate;
            endDate = EndDate;
            if (endDate.HasValue != EndDateValue.HasValue)
            {
                return 1;
            }
            if (EndDateValue.HasValue && EndDateValue.GetValueOrDefault() != endDate.GetValueOrDefault())
            {
                return 1;
            }

            #endregion EndDate

            if (((objToCompare.DateRelative != DateRelative)))
            {
                return 1;
            }
            if (objToCompare.IndexCBStart != IndexCBStart)
            {
                return 1;
            }
            if (objToCompare.IndexCBEnd != IndexCBEnd)
            {
                return 1;
            }
            // String inequality compares content ordinally, so null and an empty name count as
            // different.
            if (objToCompare.TagNameStartDate != TagNameStartDate)
            {
                return 1;
            }
            if (objToCompare.TagNameEndDate != TagNameEndDate)
            {
                return 1;
            }

            return 0;
        }

        #endregion IComparable Members

        #region Public methods

        /// <summary>
        /// Sets a new value to a specified property
        /// </summary>
        /// <param name="newValue">is the new value</param>
        /// <param name="propertyName">is the specified property name</param>
        public void SetValue(object newValue, string propertyName)
        {
            // Anything that is not a GPropEditDateTime, including null, is ignored without any
            // change.
            GPropEditDateTime newEditDateTime = newValue as GPropEditDateTime;

            if (newEditDateTime == null)
                return;

            // A name that matches no case falls through the switch and changes nothing.
            switch (propertyName)
            {
                // A null or empty name copies every setting except ForwardEnabled and IsVisible,
                // each through its own setter. The IndexCBStart assignment then derives
                // ForwardEnabled from the new index.
                case null:
                case "":
                    IsAbsolut = newEditDateTime.IsAbsolut;
                    IsBackward = newEditDateTime.IsBackward;
                    IsForward = newEditDateTime.IsForward;
                    IsEnabled = newEditDateTime.IsEnabled;
                    // Dates are read through the source's getters, so a source with isRunning set
                    // supplies computed rather than stored dates.
                    StartDate = newEditDateTime.StartDate;
                    EndDate = newEditDateTime.EndDate;
                    DateRelative = newEditDateTime.DateRelative;
                    IndexCBStart = newEditDateTime.IndexCBStart;
                    IndexCBEnd = newEditDateTime.IndexCBEnd;
                    TagNameStartDate = newEditDateTime.TagNameStartDate;
                    TagNameEndDate = newEditDateTime.TagNameEndDate;
                    break;
                case "IsEnabled":
                    IsEnabled = newEditDateTime.IsEnabled;
                    break;

                case "IsAbsolut":
                    IsAbsolut = newEditDateTime.IsAbsolut;
                    break;
                case "IsBackward":
                    IsBackward = newEditDateTime.IsBackward;
                    break;
                case "StartDate":
                    StartDate = newEditDateTime.StartDate;
                    break;
                case "EndDate":
                    EndDate = newEditDateTime.EndDate;
                    break;
                case "IsForward":
                    IsForward = newEditDateTime.IsForward;
                    break;
                case "ForwardEnabled":
                    ForwardEnabled = newEditDateTime.ForwardEnabled;
                    break;
                case "IndexCBStart":
                    IndexCBStart = newEditDateTime.IndexCBStart;
                    break;
                case "IndexCBEnd":
                    IndexCBEnd = newEditDateTime.IndexCBEnd;
                    break;
                case "TagNameStartDate":
                    TagNameStartDate = newEditDateTime.TagNameStartDate;
                    break;
                case "TagNameEndDate":
                    TagNameEndDate = newEditDateTime.TagNameEndDate;
                    break;
                case "DateRelative":
                    DateRelative = newEditDateTime.DateRelative;
                    break;

            }
        }

        #endregion Public methods

        #region ICommonProperty Members
        private bool iIsCommonPropertyEqual = true;
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return iIsCommonPropertyEqual; }
            set
            {
                // As with ForwardEnabled, only SetChanged is raised, and only when the value
                // actually changes.
                if (iIsCommonPropertyEqual != value)
                {
                    iIsCommonPropertyEqual = value;
                }
                else
                {
                    return;
                }
                SetChanged("IsCommonPropertyEqual");
            }
        }

        #region Events

        #region Methods

        /// <summary>
        /// Clone all events
        /// </summary>
        /// <param name="oTargetObject">Is the target object to clone the validation events</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion Methods

        #endregion Events

        #endregion ICommonProperty Members

        #region IOnSerializing Members

        /// <summary>
        /// This method is called when its object is beeing serialized.
        /// </summary>
        /// <param name="context">Is the serialization context</param>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Only a property already flagged in error is checked again. The new result replaces
            // iHasError before the flag is written out, so a resolved tag error is not persisted.
            if (iHasError)
            {
                List<MessageData> errors = new List<MessageData>();
                // The names are empty and the message list is dropped straight away, because only
                // the refreshed flag matters here.
                Validate("", ref errors, "", "", "", "");
                errors.Clear();
                errors = null;
            }
        }

        #endregion IOnSerializing Members

        #region IValidatable Members

        /// <summary>
        /// Stored as the data member HasError, so the last validation result is saved with the
        /// object.
        /// </summary>
        [DataMember(Name = "HasError")]
        private bool iHasError;

        /// <summary>
        /// Hidden from property browsers; the flag changes only through Validate.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get { return iHasError; }
        }

        /// <summary>
        /// Resets the flag, then checks one tag name. The start tag is checked when IndexCBStart is
        /// 1 with a non-empty name; otherwise the end tag is checked when IndexCBEnd is 1. Returns
        /// true when no error was found; otherwise it adds one message to errors and returns false.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            TagEnumerator deviceEnumerator = null;
            KeyValuePair<EnumTagStringErrors, string> error;
            iHasError = false;

            #region Tag evaluate

            if ((IndexCBStart == 1) && (!String.IsNullOrEmpty(TagNameStartDate)))
            {
                // Every '@' is stripped and a single one is prefixed, so "@@Pump" and "Pump" both
                // become "@Pump".
                deviceEnumerator = new TagEnumerator("@" + TagNameStartDate.Replace('@'.ToString(), ""), null);

                // A name that yields no tag entry produces no message, and the method returns
                // true.
                if (!deviceEnumerator.MoveNext() || deviceEnumerator.Current == null)
                {
                    deviceEnumerator.Dispose();
                    deviceEnumerator = null;
                    // iHasError is cleared at the start of this method, so the result reflects
                    // only this call.
                    return !iHasError;
                }

                // Any error key other than NoError becomes one message, with the error shown as
                // "Key - Value" and the object and property names filled into the localized
                // template.
                error = deviceEnumerator.Current.ErrorCode;
                if (error.Key != EnumTagStringErrors.NoError)
                {
                    errors.Add(new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error, String.Format("{0} - {1}", error.Key, error.Value), objectName, propertyName), fileName));
                    iHasError = true;
                    return !iHasError;
                }
            }
            else if ((IndexCBEnd == 1) && (!String.IsNullOrEmpty(TagNameEndDate)))
            {
                // The enumerator for the end tag is only created here; it is advanced and checked
                // in the shared block below.
                deviceEnumerator = new TagEnumerator("@" + TagNameEndDate.Replace('@'.ToString(), ""), null);
            }

            if (deviceEnumerator != null)
            {
                if (deviceEnumerator.MoveNext() && deviceEnumerator.Current != null)
                {
                    error = deviceEnumerator.Current.ErrorCode;
                    if (error.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error, String.Format("{0} - {1}", error.Key, error.Value), objectName, propertyName), fileName));
                        iHasError = true;
                    }
                }
                // Disposes whichever enumerator the branches above created and clears the
                // reference.
                deviceEnumerator.Dispose();
                deviceEnumerator = null;
            }

            #endregion Tag evaluate

            return !iHasError;
        }

        #endregion IValidatable Members

        #region IDisposable Members

        /// <summary>
        /// Indicates if was already called the Dispose method to this object.
        /// </summary>
        private bool iDisposed;

        /// <summary>
        /// Only the first call does any work. The date and tag fields are cleared only when
        /// disposing is true, base.Dispose is always called, and iDisposed is set after it returns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (iDisposed)
            {
                return;
            }

            if (disposing)
            {
                iStartDate = default(DateTime?);
                iEndDate = default(DateTime?);
                iTagNameEndDate = null;
                iTagNameStartDate = null;
            }

            base.Dispose(disposing);

            iDisposed = true;
        }

        #endregion IDisposable Members
    }
}
