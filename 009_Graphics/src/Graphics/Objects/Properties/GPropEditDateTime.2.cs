using ConfigSuite;
using Editors;
using Graphics.Objects;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Markup;

namespace Graphics.Objects.Properties
{
    /// <summary>   Defines the GPropEditDateTime. </summary>
    /// <seealso cref="AbstractPropertyContainer"/>
    /// <seealso cref="ICloneable"/>
    /// <seealso cref="IComparable"/>
    /// <seealso cref="IGraphicProperty"/>
    public partial class GPropEditDateTime : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty
    {
#if false // repeat of GPropEditDateTime.cs
        /// <summary>   Defines the Index. </summary>
        public enum Index
        {
            /// <summary>   Defines the Fixed. </summary>
            Fixed = 0,

            /// <summary>   Defines the Tag. </summary>
            Tag = 1,

            /// <summary>   Defines the Now. </summary>
            Now = 2
        };
#endif

        /// <summary>   Defines the dateRelative, isAbsolut, isEnabled, isRunning, startDate, endDate, isVisible, isForward, forwardEnabled, isBackward, indexCBStart, tagNameStartDate, indexCBEnd, tagNameEndDate, isCommonPropertyEqual, hasError, disposed. </summary>
        System.TimeSpan dateRelative;
        bool isAbsolut, isEnabled;

#if false // repeat of GPropEditDateTime.cs
        /// <summary>   Defines the isRunning. </summary>
        public Boolean isRunning;
#endif
        DateTime? startDate, endDate;
        Visibility isVisible;
        bool isForward, forwardEnabled, isBackward;
        int indexCBStart;
        String tagNameStartDate;
        int indexCBEnd;
        String tagNameEndDate;
        Boolean isCommonPropertyEqual;

#if false // repeat of GPropEditDateTime.cs
        [DataMember(Name = "HasError")]
        bool hasError;
#endif

        bool disposed;

#if false // repeat of GPropEditDateTime.cs
        /// <summary>   Gets or sets the DateRelative. </summary>
        public System.TimeSpan DateRelative
        {
            get { return dateRelative; }
            set
            {
                if (dateRelative != value)
                {
                    // During undo or redo the pre-change notification is left out and only the
                    // change notification is raised. Most setters below follow this same pattern.
                    if (!InUndoRedo)
                    {
                        SetChanging("DateRelative");
                    }
                    dateRelative = value;
                    SetChanged("DateRelative");
                }
            }
        }

        /// <summary>   Gets or sets a value indicating whether IsAbsolut. </summary>
        public bool IsAbsolut
        {
            get { return isAbsolut; }
            // Unlike most setters there is no equality check, so assigning the same value still
            // raises both notifications.
            set
            {
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("IsAbsolut");
                    }
                }
                isAbsolut = value;
                SetChanged("IsAbsolut");
            }
        }

        /// <summary>   Gets or sets a value indicating whether IsEnabled. </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            // There is no equality check and no pre-change notification, so this setter raises
            // only a change notification.
            set
            {
                isEnabled = value;
                SetChanged("IsEnabled");
            }
        }

        /// <summary>   Gets or sets the IsVisible. </summary>
        public Visibility IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    {
                        if (!InUndoRedo)
                        {
                            SetChanging("IsVisible");
                        }
                    }
                    isVisible = value;
                    SetChanged("IsVisible");
                }
            }
        }

        /// <summary>   Gets or sets the StartDate. </summary>
        public virtual DateTime? StartDate
        {
            // While isRunning is false the stored startDate is returned unchanged. While running,
            // absolute mode with IndexCBStart == Now yields the current time on every read, and
            // relative backward mode yields startDate minus DateRelative. Example: startDate 10:00
            // and DateRelative 2h give 08:00.
            get
            {
                if (isRunning)
                {
                    if (isAbsolut)
                    {
                        if (indexCBStart == (int)Index.Now)
                        {
                            return new DateTime?(DateTime.Now);
                        }
                    }
                    else if (isBackward)
                    {
                        if (indexCBStart == (int)Index.Now)
                        {
                            // In backward mode with Now selected, this getter writes the current
                            // time into startDate and sets IsForward and ForwardEnabled to false,
                            // so a read raises change notifications as a side effect.
                            startDate = new DateTime?(DateTime.Now);
                            IsForward = false;
                            ForwardEnabled = false;
                        }
                        var result = startDate;
                        var timeSpan = dateRelative;
                        // A null start stays null rather than being shifted by the offset.
                        if (result == null)
                            return null;
                        return (DateTime?)(result.GetValueOrDefault() - timeSpan);
                    }
                }
                return startDate;
            }
            set
            {
                if (value != startDate)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("StartDate");
                    }
                    startDate = value;
                    SetChanged("StartDate");
                }
            }
        }

        /// <summary>   Gets or sets the EndDate. </summary>
        public virtual DateTime? EndDate
        {
            // While running in relative mode the end comes from startDate, not endDate: startDate
            // plus DateRelative when forward, otherwise startDate itself. Example: startDate 10:00
            // and DateRelative 30min give 10:30. It reads the field, so a backward start shift
            // from the StartDate getter is not applied here.
            get
            {
                if (isRunning && !isAbsolut)
                {
                    if (isForward)
                    {
                        var result = startDate;
                        var timeSpan = dateRelative;
                        if (result == null)
                            return null;
                        return (DateTime?)(result.GetValueOrDefault() + timeSpan);
                    }
                    return startDate;
                }
                else if (isRunning && isAbsolut && indexCBEnd == (int)Index.Now)
                {
                    return new DateTime?(DateTime.Now);
                }
                return endDate;
            }
            set
            {
                if (value != endDate)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("EndDate");
                    }
                    endDate = value;
                    SetChanged("EndDate");
                }
            }
        }

        /// <summary>   Gets or sets a value indicating whether IsForward. </summary>
        public bool IsForward
        {
            get { return isForward; }
            set
            {
                if (isForward != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("IsForward");
                    }
                    isForward = value;
                    SetChanged("IsForward");
                }
            }
        }

        /// <summary>   Gets or sets a value indicating whether ForwardEnabled. </summary>
        public bool ForwardEnabled
        {
            get { return forwardEnabled; }
            set
            {
                if (forwardEnabled != value)
                {
                    // During undo or redo the value is stored silently. Outside undo or redo only
                    // the change notification is raised, with no pre-change notification.
                    if (InUndoRedo)
                    {
                        forwardEnabled = value;
                        return;
                    }
                    forwardEnabled = value;
                    SetChanged("ForwardEnabled");
                }
            }
        }

        /// <summary>   Gets or sets a value indicating whether IsBackward. </summary>
        public bool IsBackward
        {
            get { return isBackward; }
            set
            {
                // There is no equality check: outside undo or redo every assignment raises both
                // notifications, even when the value is unchanged.
                if (InUndoRedo)
                {
                    isBackward = value;
                    return;
                }
                SetChanging("IsBackward");
                isBackward = value;
                SetChanged("IsBackward");
            }
        }

        /// <summary>   Gets or sets the IndexCBStart. </summary>
        public int IndexCBStart
        {
            get { return indexCBStart; }
            set
            {
                if (indexCBStart != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("IndexCBStart");
                    }
                    indexCBStart = value;
                    SetChanged("IndexCBStart");
                    // Selecting Now for the start turns off the forward option, and any other
                    // index turns it back on.
                    ForwardEnabled = !(value == (int)Index.Now);
                }
            }
        }

        /// <summary>   Gets or sets the TagNameStartDate. </summary>
        public string TagNameStartDate
        {
            get { return tagNameStartDate; }
            set
            {
                if (tagNameStartDate != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("TagNameStartDate");
                    }
                    tagNameStartDate = value;
                    SetChanged("TagNameStartDate");
                }
            }
        }

        /// <summary>   Gets or sets the IndexCBEnd. </summary>
        public int IndexCBEnd
        {
            get { return indexCBEnd; }
            set
            {
                if (indexCBEnd != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("IndexCBEnd");
                    }
                    indexCBEnd = value;
                    SetChanged("IndexCBEnd");
                }
            }
        }

        /// <summary>   Gets or sets the TagNameEndDate. </summary>
        public string TagNameEndDate
        {
            get { return tagNameEndDate; }
            set
            {
                if (tagNameEndDate != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("TagNameEndDate");
                    }
                    tagNameEndDate = value;
                    SetChanged("TagNameEndDate");
                }
            }
        }

        /// <summary>   The Clone. </summary>
        /// <returns>   The <see cref="object"/>. </returns>
        public object Clone()
        {
            // Copies go through the public getters, so a running source hands over its computed
            // StartDate and EndDate rather than the stored fields. The new instance's isRunning
            // stays false, so its getters return the copied values as stored.
            GPropEditDateTime gPropDateTime = new GPropEditDateTime();
            gPropDateTime.IsAbsolut = IsAbsolut;
            gPropDateTime.IsBackward = IsBackward;
            gPropDateTime.IsForward = IsForward;
            gPropDateTime.IsEnabled = IsEnabled;
            gPropDateTime.StartDate = StartDate;
            gPropDateTime.EndDate = EndDate;
            gPropDateTime.DateRelative = DateRelative;
            // IndexCBStart is set after IsForward, and its setter sets ForwardEnabled from the
            // index, so the clone's ForwardEnabled follows its start index rather than the
            // source's ForwardEnabled.
            gPropDateTime.IndexCBStart = IndexCBStart;
            gPropDateTime.IndexCBEnd = IndexCBEnd;
            gPropDateTime.TagNameStartDate = TagNameStartDate;
            gPropDateTime.TagNameEndDate = TagNameEndDate;
            gPropDateTime.IsEnabled = IsEnabled;
            return gPropDateTime;
        }

        /// <summary>   The CompareTo. </summary>
        /// <param name="obj"> The obj<see cref="object"/>. </param>
        /// <returns>   The <see cref="int"/>. </returns>
        public int CompareTo(object obj)
        {
            // This gives only an equal or not-equal answer: 0 when every listed property matches,
            // otherwise 1, so it gives no ordering. A null or foreign object also yields 1.
            // ForwardEnabled is not compared.
            GPropEditDateTime prop = obj as GPropEditDateTime;
            if (prop == null)
                return 1;
            if (prop.DateRelative != DateRelative)
                return 1;
            if (prop.IsAbsolut != IsAbsolut)
                return 1;
            if (prop.IsForward != IsForward)
                return 1;
            if (prop.IsEnabled != IsEnabled)
                return 1;
            // StartDate and EndDate are compared through their getters. When Now is selected while
            // running, two reads can differ, so equal settings may compare unequal.
            if (prop.StartDate != StartDate)
                return 1;
            if (prop.EndDate != EndDate)
                return 1;
            if (prop.IsBackward != IsBackward)
                return 1;
            if (prop.IndexCBStart != IndexCBStart)
                return 1;
            if (prop.IndexCBEnd != IndexCBEnd)
                return 1;
            if (prop.TagNameStartDate != TagNameStartDate)
                return 1;
            if (prop.TagNameEndDate != TagNameEndDate)
                return 1;
            return 0;
        }

        /// <summary>   The SetValue. </summary>
        /// <param name="newValue">    The newValue<see cref="object"/>. </param>
        /// <param name="propertyName"> The propertyName<see cref="string"/>. </param>
        public void SetValue(object newValue, string propertyName)
        {
            GPropEditDateTime prop = newValue as GPropEditDateTime;
            if (prop == null)
                return;
            // A null or empty name copies the listed properties in this order. DateRelative and
            // ForwardEnabled are copied only when named explicitly.
            if (string.IsNullOrEmpty(propertyName))
            {
                IsAbsolut = prop.IsAbsolut;
                IsBackward = prop.IsBackward;
                IsForward = prop.IsForward;
                IsEnabled = prop.IsEnabled;
                StartDate = prop.StartDate;
                EndDate = prop.EndDate;
                // IndexCBStart's setter also sets ForwardEnabled, so its value afterwards follows
                // the start index.
                IndexCBStart = prop.IndexCBStart;
                IndexCBEnd = prop.IndexCBEnd;
                TagNameStartDate = prop.TagNameStartDate;
                TagNameEndDate = prop.TagNameEndDate;
                return;
            }
            // Unknown names fall through the switch and change nothing.
            switch (propertyName)
            {
                case "IsAbsolut":
                    IsAbsolut = prop.IsAbsolut;
                    break;
                case "IsBackward":
                    IsBackward = prop.IsBackward;
                    break;
                case "IsForward":
                    IsForward = prop.IsForward;
                    break;
                case "IsEnabled":
                    IsEnabled = prop.IsEnabled;
                    break;
                case "StartDate":
                    StartDate = prop.StartDate;
                    break;
                case "EndDate":
                    EndDate = prop.EndDate;
                    break;
                case "DateRelative":
                    DateRelative = prop.DateRelative;
                    break;
                case "IndexCBStart":
                    IndexCBStart = prop.IndexCBStart;
                    break;
                case "IndexCBEnd":
                    IndexCBEnd = prop.IndexCBEnd;
                    break;
                case "TagNameStartDate":
                    TagNameStartDate = prop.TagNameStartDate;
                    break;
                case "TagNameEndDate":
                    TagNameEndDate = prop.TagNameEndDate;
                    break;
                case "ForwardEnabled":
                    ForwardEnabled = prop.ForwardEnabled;
                    break;
            }
        }

        /// <summary>   Gets or sets a value indicating whether IsCommonPropertyEqual. </summary>
        [Browsable(false)]
        public Boolean IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                // This flag raises a change notification only, and never a pre-change
                // notification.
                if (isCommonPropertyEqual != value)
                {
                    isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>   The CloneValidationEvents. </summary>
        /// <param name="oTargetObject"> The oTargetObject<see cref="object"/>. </param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>   The OnSerializingMethod. </summary>
        /// <param name="context"> The context<see cref="StreamingContext"/>. </param>
        [OnSerializing]
        // Serilization
        private void OnSerializingMethod(StreamingContext context)
        {
            // An earlier failed validation makes serialization run validation again, so hasError
            // is evaluated before the DataMember field is written out. The collected messages are
            // thrown away.
            if (hasError)
            {
                System.Collections.Generic.List<Kernel.Messages.MessageData> errors = new System.Collections.Generic.List<Kernel.Messages.MessageData>();
                Validate("", ref errors, "", "", "", "");
                errors.Clear();
            }
        }

        /// <summary>   Gets a value indicating whether HasError. </summary>
        [Browsable(false)]
        public bool HasError
        {
            get { return hasError; }
        }

        /// <summary>   The Validate. </summary>
        /// <param name="text">        The text<see cref="string"/>. </param>
        /// <param name="errors">      The errors<see cref="System.Collections.Generic.List{Kernel.Messages.MessageData}"/>. </param>
        /// <param name="propertyName"> The propertyName<see cref="string"/>. </param>
        /// <param name="objectName">   The objectName<see cref="string"/>. </param>
        /// <param name="fileName">     The fileName<see cref="string"/>. </param>
        /// <param name="filePath">     The filePath<see cref="string"/>. </param>
        /// <returns>   The <see cref="bool"/>. </returns>
        public virtual bool Validate(string text, ref System.Collections.Generic.List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // Only a source set to Tag with a non-empty name is checked. The name is normalised to
            // a single leading '@' by removing every '@' and adding one in front, so "x", "@x" and
            // "x@" all become "@x".
            hasError = false;
            Kernel.Tag.TagEnumerator te1 = null;
            if (IndexCBStart == (int)Index.Tag && !string.IsNullOrEmpty(TagNameStartDate))
            {
                te1 = new Kernel.Tag.TagEnumerator('@' + TagNameStartDate.Replace("@", ""));
            }
            Kernel.Tag.TagEnumerator te2 = null;
            if (IndexCBEnd == (int)Index.Tag && !string.IsNullOrEmpty(TagNameEndDate))
            {
                te2 = new Kernel.Tag.TagEnumerator('@' + TagNameEndDate.Replace("@", ""));
            }
            if (te1 != null)
            {
                while (te1.MoveNext())
                {
                    if (te1.Current != null)
                    {
                        // The first entry with a nonzero error key adds one message, sets
                        // hasError, disposes the enumerator and returns false. Any remaining
                        // entries and the end tag are then left unchecked.
                        if (te1.Current.ErrorCode.Key != 0)
                        {
                            errors.Add(new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error, string.Format("{0} - {1}", te1.Current.ErrorCode.Key, te1.Current.ErrorCode.Value), objectName, propertyName), fileName));
                            hasError = true;
                            if (te1 != null)
                                te1.Dispose();
                            return !hasError;
                        }
                    }
                }
                te1.Dispose();
            }
            if (te2 != null)
            {
                while (te2.MoveNext())
                {
                    if (te2.Current != null)
                    {
                        if (te2.Current.ErrorCode.Key != 0)
                        {
                            errors.Add(new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error, string.Format("{0} - {1}", te2.Current.ErrorCode.Key, te2.Current.ErrorCode.Value), objectName, propertyName), fileName));
                            hasError = true;
                            if (te2 != null)
                                te2.Dispose();
                            return !hasError;
                        }
                    }
                }
                te2.Dispose();
            }
            // hasError is reset at the start of each call, so this returns true once both tag
            // names pass.
            return !hasError;
        }

        /// <summary>   The Dispose. </summary>
        /// <param name="disposing"> The disposing<see cref="bool"/>. </param>
        protected override void Dispose(bool disposing)
        {
            // A repeat call returns here, so the fields are cleared and the base is disposed only
            // once.
            if (disposed)
                return;

            if (disposing)
            {
                // Release references to managed objects.
                tagNameEndDate = null;
                tagNameStartDate = null;
                endDate = null;
                startDate = null;
            }
            // Call base.Dispose() to let it clean up.
            base.Dispose(disposing);
            // Note disposing has been done.
            disposed = true;

        }
#endif

        /// <summary>   Defines the GPropEditDateTime. </summary>
        public GPropEditDateTime()
        {
            // New instances start absolute and enabled, with start and end both set to the
            // construction time, and with forward allowed.
            isAbsolut = true;
            isEnabled = true;
            startDate = new DateTime?(DateTime.Now);
            endDate = new DateTime?(DateTime.Now);
            forwardEnabled = true;
            isCommonPropertyEqual = true;
        }
    }
}
