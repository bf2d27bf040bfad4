using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Kernel.Tag;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The names GAlarmItem.cs and its pieces give the fields of GAlarmItem.10.cs: each value is kept
    /// once, and saved once under its DataMember name.
    /// </summary>
    public partial class GAlarmItem
    {
        private ref string m_ackCommentary => ref ackCommentary;
        private ref string m_tagFullName => ref tagFullName;
        private ref Dictionary<int, List<GAlarmTagProperty>> m_alarmTagProperties => ref alarmProperties;
        private ref ITag resolvedTag => ref tagInstance;
        private ref Dictionary<ITagProperty, IEvent> propertySubscriptions => ref eventsByTagProperty;
        private ref bool isInitialized => ref isActive;
        private ref Dictionary<string, string> propertyMap => ref memberLookup;
        private ref string originalName => ref originalTagName;
        private ref Visibility showTagPickerValue => ref showTagPicker;
        private ref PropertyChangedEventHandler propertyChanged => ref propertyChangedHandler;
    }
}
