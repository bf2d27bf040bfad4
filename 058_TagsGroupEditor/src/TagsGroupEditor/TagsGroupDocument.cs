/*
 * Holds a tag group as a serializable document: a persisted list of tag items, an alarm
 * notification and an id. Editing goes through a lazily built view collection, which Save copies
 * back into the list before persisting and registering the id with TagManager. Tag searches walk
 * the list, can rename matching tags, and then save again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using Editors;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.Collections;

namespace TagsGroupEditor
{

    [DataContract(Namespace = "TagsGroupEditor", Name = "TagsGroupDocument")]
    public class TagsGroupDocument : AbstractDocument, IReferencedObject
    {
        [DataMember(Name = "AlarmNotification")]
        private AlarmNotification _alarmNotification;
        /// <summary>
        /// Empty until the first Save, which assigns a new GUID string.
        /// </summary>
        [DataMember(Name = "Id")]
        private string _id;
        [DataMember(Name = "RecipeItems")]
        private List<TagsGroupItem> _tags;

        /// <summary>
        /// Not a data member; it is created on the first read of ViewTags from the current Tags,
        /// and only then does Save copy it back.
        /// </summary>
        private PHIObservableCollectionWpf<TagsGroupItem> _viewTags;

        public List<TagsGroupItem> Tags
        {
            get
            {
                // Deserialization does not run the constructor, so a list missing from the data
                // would otherwise stay null.
                if (_tags == null)
                    _tags = new List<TagsGroupItem>();
                return _tags;
            }
            set => _tags = value;
        }
        public AlarmNotification AlarmNotification
        {
            get => _alarmNotification;

            set => _alarmNotification = value;
        }

        public string Id => _id;

        public PHIObservableCollectionWpf<TagsGroupItem> ViewTags
        {
            get
            {
                if (_viewTags == null)
                {
                    _viewTags = new PHIObservableCollectionWpf<TagsGroupItem>(Tags);
                }

                return _viewTags;
            }
        }

        public override void Save()
        {
            // The id is assigned only when empty, so repeated saves keep the same id.
            if (string.IsNullOrEmpty(_id))
                _id = Guid.NewGuid().ToString();
            // The copy runs before base.Save so that what gets saved includes edits made through
            // the view; without a view, Tags is already current.
            if (_viewTags != null)
            {
                Tags = new List<TagsGroupItem>(ViewTags);
            }

            base.Save();
            // Runs after the save, passing the id with the document's full name.
            TagManager.UpdateTagsGroupDic(_id, FullNameDocument);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // DataContract deserialization skips the constructor, so data without a notification
            // gets a default one here.
            if (_alarmNotification == null)
                _alarmNotification = new AlarmNotification();
        }

        public override List<MessageData> GetTagReferences(
            string searchEntry,
            bool isCaseSensitive,
            bool isMatchWholeWord,
            bool replace,
            string newName)
        {
            List<MessageData> reference = new List<MessageData>();
            bool replaced = false;
            foreach (TagsGroupItem tag in Tags)
            {
                // SearchTags gets a new reference for each tag, and growth of the list is how a
                // match is detected.
                int count3 = reference.Count;
                SearchTags(searchEntry, tag.TagName, reference, new TagsGroupEditorReference(Name, tag.TagName), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
                if (reference.Count > count3)
                {
                    if (replace)
                    {
                        replaced = true;
                        tag.TagName = newName;
                    }

                    ((TagsGroupEditorReference)reference[reference.Count - 1].m_Reference).Line = Tags.IndexOf(tag);
                }
            }

            // Saves once after all renames, through the current thread's dispatcher.
            if (replaced)
            {
                Dispatcher.CurrentDispatcher.Invoke(() => Save());
            }

            return reference;
        }

        public override IList<object> getLogicalObjects()
        {
            List<object> logicalObjects = new List<object>();
            foreach (TagsGroupItem tag in Tags)
            {
                // Items with a null or empty name are left out.
                if (!string.IsNullOrEmpty(tag.TagName))
                {
                    logicalObjects.Add(tag);
                }
            }

            return logicalObjects;
        }

        public override string getLogicalObjectDescription(object logicalObject)
        {
            TagsGroupItem tagsGroupItem = logicalObject as TagsGroupItem;
            if (tagsGroupItem != null)
                return tagsGroupItem.TagName;
            // Objects that are not tag items get an empty description.
            return "";
        }

        /// <summary>
        /// Every object gets the same icon; the argument is not used.
        /// </summary>
        public override BitmapImage getLogicalObjectIcon(object logicalObject) =>
            Res.LoadBmpPackedImage("/Icons/Editor.ico", "TagsEditor");

        public override Uri getLogicalObjectIconUri(object logicalObject) =>
            Res.GetBmpPackedImageUri("/Icons/Editor.ico", "TagsEditor");

        public override EditorReference GetEditorReference() =>
             new TagsGroupEditorReference(Name);

        /// <summary>
        /// Starts with an empty list and a default notification; deserialized instances get their
        /// notification from OnDeserialized instead.
        /// </summary>
        public TagsGroupDocument()
        {
            _tags = new List<TagsGroupItem>();
            _alarmNotification = new AlarmNotification();
        }
    }
}
