using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects.Properties
{
#if false // repeat of GAlarmItem.10.cs
    [DataContract(Name = "GAlarmItem", Namespace = "Graphics.Objects.Properties")]
#endif
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
#if false // repeat of GAlarmItem.10.cs
        [DataMember(Name = "Tag")]
        private string tagName;
        [DataMember(Name = "TagDescription")]
        private string tagDescription;
#endif
#if false // twin of GAlarmItem.10.cs's field, named in GAlarmItem.Fields.cs
        [DataMember(Name = "AckCommentary")]
        private string m_ackCommentary;
        [DataMember(Name = "TagFullName")]
        private string m_tagFullName;
#endif
#if false // repeat of GAlarmItem.10.cs
        [DataMember(Name = "Fields")]
        private AlarmFields alarmFields;
#endif
#if false // twin of GAlarmItem.10.cs's field, named in GAlarmItem.Fields.cs
        [DataMember(Name = "AlarmProperties")]
        private Dictionary<int, List<GAlarmTagProperty>> m_alarmTagProperties;
#endif
#if false // repeat of GAlarmItem.10.cs
        [DataMember(Name = "IsGroup")]
        private bool isGroup;
        [DataMember(Name = "GroupId")]
        private string groupId;
#endif
        /// <summary>
        /// These fields are not persisted. DataContractSerializer runs no constructor, so after
        /// load they hold defaults: tagValue and tagType are null, not "".
        /// </summary>
#if false // twin of GAlarmItem.10.cs's field, named in GAlarmItem.Fields.cs
        private ITag resolvedTag;
        private bool screenTagFound;
        private Dictionary<ITagProperty, IEvent> propertySubscriptions;
        private bool isInitialized;
#endif
#if false // repeat of GAlarmItem.10.cs
        private string tagValue;
#endif
#if false // twin of GAlarmItem.10.cs's field, named in GAlarmItem.Fields.cs
        private Dictionary<string, string> propertyMap;
        private string originalName;
#endif
#if false // repeat of GAlarmItem.10.cs
        private string tagType;
        [DataMember(Name = "HasError")]
        private bool hasError;
#endif

#if false // twin of GAlarmItem.10.cs's field, named in GAlarmItem.Fields.cs
        [DataMember(Name = "ShowTagPicker")]
        private Visibility showTagPickerValue;
        private PropertyChangedEventHandler propertyChanged;
#endif
#if false // repeat of GAlarmItem.10.cs
        private bool inUndoRedo;
        private PropertyChangingEventHandler propertyChangingHandler;
        private bool? alarmState;
#endif
#if false // twin of GAlarmItem.10.cs's field, named in GAlarmItem.Fields.cs
        private bool isDisposed;
#endif

#if false // repeat of GAlarmItem.10.cs
        public GAlarmItem()
        {
            tagValue = "";
            tagType = "";
            showTagPickerValue = Visibility.Collapsed;
        }
        public GAlarmItem(string tagName) : this(tagName, false) { }
        public GAlarmItem(string tagName, bool isGroup)
        {
            tagValue = "";
            tagType = "";
            showTagPickerValue = Visibility.Collapsed;

            this.tagName = tagName;
            m_tagFullName = tagName;
            this.isGroup = isGroup;

            if (isGroup)
            {
                string name = TagManager.GetTagsGroupId(tagName);
                // groupId stays unset when the name does not resolve to a group.
                if (!String.IsNullOrEmpty(name))
                {
                    groupId = name;
                }
            }
            m_alarmTagProperties = new Dictionary<int, List<GAlarmTagProperty>>();
        }
        [OnDeserialized]
        private void RestoreTagNames(StreamingContext context)
        {
            if (!isGroup)
            { return; }
            if (String.IsNullOrEmpty(groupId))
            { return; }
            string name = TagManager.GetTagsGroupName(groupId);
            if (String.IsNullOrEmpty(name))
            {
                return;
            }
            tagName = name;
        }

        public Dictionary<string, string> ScreenTagDic { get => propertyMap; set => propertyMap = value; }

        public string OriginalName
        {
            get
            {
                // Until UpdateScreenTag has run, the current name counts as the original.
                if (String.IsNullOrEmpty(originalName))
                {
                    return tagName;
                }
                else
                {
                    return originalName;
                }
            }
        }
        public string TagName
        {
            get
            {
                return tagName;
            }
            set
            {
                // A null or empty name is ignored, so the tag can never be cleared through this
                // setter.
                if (String.IsNullOrEmpty(value))
                { return; }
                if (tagName == value)
                { return; }
                // PropertyChanging is raised only outside undo/redo.
                if (!InUndoRedo)
                {
                    OnPropertyChanging("TagName");
                }
                tagName = value;
                tagType = "";
                tagDescription = null;
                // The resolved tag and alarm fields belonged to the old name and must be found
                // again.
                resolvedTag = null;
                alarmFields = AlarmFields.None;
                if (IsGroup)
                {
                    // The group id is looked up again and takes whatever the lookup returns.
                    groupId = TagManager.GetTagsGroupId(tagName);
                }
                OnPropertyChanged("TagName");
                // These properties all derive from the tag, so bound views are told to re-read
                // each of them.
                OnPropertyChanged("DetailsVisibility");
                OnPropertyChanged("DetailsBoolVisibility");
                OnPropertyChanged("HiHi");
                OnPropertyChanged("Hi");
                OnPropertyChanged("Lo");
                OnPropertyChanged("LoLo");
                OnPropertyChanged("Deviation");
                OnPropertyChanged("Freeze");
                OnPropertyChanged("WatchDog");
                OnPropertyChanged("True");
                OnPropertyChanged("False");
                OnPropertyChanged("ValidTag");
            }
        }
        public bool IsGroup
        {
            get
            {
                return isGroup;
            }
            set
            {
                if (isGroup == value)
                { return; }
                isGroup = value;
                OnPropertyChanged("IsGroup");
                OnPropertyChanged("IsGroupVisibility");
                OnPropertyChanged("IsTagVisibility");

            }
        }
        public string GroupId { get => groupId; }
        public Visibility IsGroupVisibility
        {
            get
            {
                if (!isGroup)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public Visibility IsTagVisibility
        {
            get
            {
                if (isGroup)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public string TagType
        {
            get
            {
                // A type is cached only after a successful lookup; an unknown tag yields "" and is
                // looked up again on the next read.
                if (String.IsNullOrEmpty(tagType))
                {
                    ITag? t = null;
                    if (TagName != null)
                    {
                        t = TagManager.GetITag(TagName);
                    }
                    if (t == null)
                    {
                        return "";
                    }
                    tagType = t.Type.ToString();
                }
                return tagType;
            }
            set
            {
                tagType = value;
            }
        }
        public string TagFullName { get => m_tagFullName;
            set { 
                if (m_tagFullName == value)
                    return;

                m_tagFullName = value;
            }
        }

        // Update tagName in objects
        public void UpdateScreenTag(string newTag)
        {
            // Only the first call records the old name, so OriginalName keeps reporting the name
            // the entry started with across repeated updates.
            if (originalName == null)
            {
                originalName = tagName;
            }
            // Fields are set directly, so no PropertyChanging or PropertyChanged event is raised
            // here.
            tagName = newTag;
            m_tagFullName = newTag;
            tagType = "";
            tagDescription = null;
        }

        public string Name
        {
            get
            {
                // Shows a readable placeholder instead of a null name.
                if (this.TagName == null)
                    return "*null*";
                else
                    return this.TagName;
            }
        }

        public string TagDescription
        {
            get
            {
                if (String.IsNullOrEmpty(tagDescription))
                {
                    if (Tag == null)
                    {
                        if (TagName == null)
                        {
                            tagDescription = "";
                            return tagDescription;
                        }
                        ITag tg = TagManager.GetITag(TagName);
                        // An unknown tag returns the current null or empty value without caching,
                        // so the next read retries the lookup.
                        if (tg == null)
                        {
                            return tagDescription;
                        }
                        tagDescription = tg.Description == null ? "" : tg.Description.Value.ToString();
                        return tagDescription;
                    }
                    tagDescription = Tag.Description == null ? "" : Tag.Description.Value.ToString();
                    
                }
                return tagDescription;
            }
            set
            {
                // Writes through to the tag's own description when there is one, then updates the
                // local copy.
                if (Tag != null && Tag.Description != null)
                {
                    Tag.Description.Value = value;
                }
                tagDescription = value;
            }
        }

        public string AckCommentary
        {
            get { return m_ackCommentary; }
            set
            {
                if (m_ackCommentary == value)
                    return;
                m_ackCommentary = value;
            }
        }

        public string TagValue { 
            
            get
            {
                return tagValue;
            }
            set
            {
                if (tagValue == value)
                    return;
                tagValue = value;
            }
        }
        public bool HasError {

            get
            {                
                return hasError;
            }
            set
            {
                // No equality check and no HasError notification; only the two details
                // visibilities are re-evaluated.
                hasError = value;
                this.OnPropertyChanged("DetailsVisibility");
                this.OnPropertyChanged("DetailsBoolVisibility");
            }
        }
#endif

    }
}
