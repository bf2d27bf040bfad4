/*
 * Represents one alarm list entry naming either a single tag or a tag group, and persists its
 * name, description, acknowledgment commentary, alarm fields and keyed property lists through
 * data-contract serialization. Tag type and description are fetched lazily through TagManager and
 * cached in fields. Renaming through TagName clears those caches and raises change events for the
 * dependent display properties. For groups, the saved group id is the stable key: it is resolved
 * from the name on construction and on rename, and after deserialization the display name is
 * restored from it.
 */
namespace Graphics.Objects.Properties {
	[System.Runtime.Serialization.DataContract(Name = "GAlarmItem", Namespace = "Graphics.Objects.Properties")]
	public partial class GAlarmItem : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, System.ICloneable, System.IComparable, System.IDisposable, Kernel.Helpers.ScreenTagDic {
		[System.Runtime.Serialization.DataMember(Name = "Tag")]
		private string tagName;
		[System.Runtime.Serialization.DataMember(Name = "TagDescription")]
		private string tagDescription;
		[System.Runtime.Serialization.DataMember(Name = "AckCommentary")]
		private string ackCommentary;
		[System.Runtime.Serialization.DataMember(Name = "TagFullName")]
		private string tagFullName;
		[System.Runtime.Serialization.DataMember(Name = "Fields")]
		private Kernel.Alarm.AlarmFields alarmFields;
		[System.Runtime.Serialization.DataMember(Name = "AlarmProperties")]
		private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<GAlarmTagProperty>> alarmProperties;
		[System.Runtime.Serialization.DataMember(Name = "IsGroup")]
		private bool isGroup;
		[System.Runtime.Serialization.DataMember(Name = "GroupId")]
		private string groupId;
		/// <summary>
		/// Not a data member, so it is null after deserialization; the TagName setter also resets
		/// it so data from the old tag is not reused.
		/// </summary>
		private Kernel.Tag.ITag tagInstance;
		private bool isUpdating;
		private System.Collections.Generic.Dictionary<Kernel.Tag.ITagProperty, Kernel.Tag.IEvent> eventsByTagProperty;
		private bool isActive;
		private string tagValue;
		private System.Collections.Generic.Dictionary<string, string> memberLookup;
		private string originalTagName;
		private string tagType;
		[System.Runtime.Serialization.DataMember(Name = "HasError")]
		private bool hasError;
		[System.Runtime.Serialization.DataMember(Name = "ShowTagPicker")]
		private System.Windows.Visibility showTagPicker;
		private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		private bool inUndoRedo;
		private System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;
		private System.Nullable<bool> alarmState;
		private bool disposed;
		/// <summary>
		/// Sets only display defaults; tagName, groupId and alarmProperties stay null.
		/// </summary>
		public GAlarmItem() {
			tagValue = "";
			tagType = "";
			showTagPicker = System.Windows.Visibility.Collapsed;
		}
		public GAlarmItem(string tagName) : this(tagName, false) {
		}
		public GAlarmItem(string tagName, bool isGroup) {
			tagValue = "";
			tagType = "";
			showTagPicker = System.Windows.Visibility.Collapsed;
			this.tagName = tagName;
			tagFullName = tagName;
			this.isGroup = isGroup;
			// If the group name is unknown, groupId stays null, and RestoreTagNames then has no id
			// to restore a name from.
			if (isGroup) {
				string text = Kernel.Tag.TagManager.GetTagsGroupId(tagName);
				if (!string.IsNullOrEmpty(text)) {
					groupId = text;
				}
			}
			alarmProperties = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<GAlarmTagProperty>>();
		}
		[System.Runtime.Serialization.OnDeserialized]
		private void RestoreTagNames(System.Runtime.Serialization.StreamingContext context) {
			if (isGroup && !string.IsNullOrEmpty(groupId)) {
				string text = Kernel.Tag.TagManager.GetTagsGroupName(groupId);
				if (!string.IsNullOrEmpty(text)) {
					tagName = text;
				}
			}
		}
		public System.Collections.Generic.Dictionary<string, string> ScreenTagDic {
			get {
				return memberLookup;
			}
			set {
				memberLookup = value;
			}
		}
		public string OriginalName {
			get {
				// Gives the name from before the first UpdateScreenTag call, or the current name
				// if it was never swapped.
				return (!string.IsNullOrEmpty(originalTagName)) ? originalTagName : tagName;
			}
		}
		public string TagName {
			get {
				return tagName;
			}
			set {
				// Null, empty and unchanged names are ignored, so no events fire for them.
				if (string.IsNullOrEmpty(value) || value == tagName) {
					return;
				}
				// PropertyChanging is skipped while InUndoRedo is set; the PropertyChanged events
				// below are still raised.
				if (!InUndoRedo) {
					RaisePropertyChanging("TagName");
				}
				tagName = value;
				// Clears data tied to the old tag so the TagType and TagDescription getters look
				// it up again on their next read.
				tagInstance = null;
				tagType = "";
				tagDescription = null;
				alarmFields = default(Kernel.Alarm.AlarmFields);
				if (IsGroup) {
					groupId = Kernel.Tag.TagManager.GetTagsGroupId(tagName);
				}
				// Every display property that derives from the tag or its alarm limits is
				// notified, because each may now read differently.
				RaisePropertyChanged("TagName");
				RaisePropertyChanged("DetailsVisibility");
				RaisePropertyChanged("DetailsBoolVisibility");
				RaisePropertyChanged("HiHi");
				RaisePropertyChanged("Hi");
				RaisePropertyChanged("Lo");
				RaisePropertyChanged("LoLo");
				RaisePropertyChanged("Deviation");
				RaisePropertyChanged("Freeze");
				RaisePropertyChanged("WatchDog");
				RaisePropertyChanged("True");
				RaisePropertyChanged("False");
				RaisePropertyChanged("ValidTag");
			}
		}
		public bool IsGroup {
			get {
				return isGroup;
			}
			set {
				if (isGroup == value) {
					return;
				}
				isGroup = value;
				RaisePropertyChanged("IsGroup");
				RaisePropertyChanged("IsGroupVisibility");
				RaisePropertyChanged("IsTagVisibility");
			}
		}
		public string GroupId {
			get {
				return groupId;
			}
		}
		public System.Windows.Visibility IsGroupVisibility {
			get {
				return isGroup ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			}
		}
		public System.Windows.Visibility IsTagVisibility {
			get {
				return isGroup ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			}
		}
		public string TagType {
			get {
				// An empty cache triggers a lookup; if the tag is not found, the value stays empty
				// and the lookup repeats on the next read.
				if (string.IsNullOrEmpty(tagType) && TagName != null) {
					Kernel.Tag.ITag tag = Kernel.Tag.TagManager.GetITag(TagName);
					if (tag != null) {
						tagType = tag.Type.ToString();
					}
				}
				// tagType is not serialized, and constructors do not run during data-contract
				// deserialization, so it can be null here.
				return tagType ?? "";
			}
			set {
				tagType = value;
			}
		}
		public string TagFullName {
			get {
				return tagFullName;
			}
			set {
				tagFullName = value;
			}
		}
		/// <summary>
		/// Swaps the tag silently, without change events and without clearing tagInstance. Only the
		/// first swapped-out name is kept: A→B, then B→C, leaves OriginalName as A.
		/// </summary>
		public void UpdateScreenTag(string newTag) {
			if (originalTagName == null) {
				originalTagName = tagName;
			}
			tagName = newTag;
			tagFullName = newTag;
			tagType = "";
			tagDescription = null;
		}
		public string Name {
			get {
				return (TagName != null) ? TagName : "*null*";
			}
		}
		public string TagDescription {
			get {
				// An empty cached description counts as missing, so a tag with no description is
				// looked up again on every read.
				if (!string.IsNullOrEmpty(tagDescription)) {
					return tagDescription;
				}
				// Prefers the Tag property, then falls back to a lookup by name; with no name at
				// all, the description becomes empty.
				if (Tag != null) {
					tagDescription = (Tag.Description != null) ? Tag.Description.Value.ToString() : "";
				}
				else if (TagName != null) {
					Kernel.Tag.ITag tag = Kernel.Tag.TagManager.GetITag(TagName);
					if (tag != null) {
						tagDescription = (tag.Description != null) ? tag.Description.Value.ToString() : "";
					}
				}
				else {
					tagDescription = "";
				}
				return tagDescription;
			}
			set {
				// Writes through to the tag's own description when one exists, and caches the
				// value locally either way.
				if (Tag != null && Tag.Description != null) {
					Tag.Description.Value = value;
				}
				tagDescription = value;
			}
		}
		public string AckCommentary {
			get {
				return ackCommentary;
			}
			set {
				ackCommentary = value;
			}
		}
		public string TagValue {
			get {
				return tagValue;
			}
			set {
				tagValue = value;
			}
		}
		public bool HasError {
			get {
				return hasError;
			}
			set {
				// Only the details visibility properties are notified, since they depend on the
				// error flag.
				hasError = value;
				RaisePropertyChanged("DetailsVisibility");
				RaisePropertyChanged("DetailsBoolVisibility");
			}
		}
	}
}
