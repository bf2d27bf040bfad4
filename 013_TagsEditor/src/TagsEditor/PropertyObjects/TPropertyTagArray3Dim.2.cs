/*
 * Shows a three-dimensional tag array in a property grid as a read-only name, a members model and
 * a property object for the selected member. The SelectedMember getter builds that member property
 * on demand, caches it by display name, and moves its changed, changing and update handlers from
 * the old cached property to the new one, so edits inside the member are raised again as changes
 * of this object. The constructor wires the name's handlers and fills the members model, and
 * Dispose detaches the same handlers before releasing them. IsDataType climbs to the top-level
 * manager to decide whether the array belongs to a user data type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Tag;
using Kernel.Messages;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyTagArray3Dim : TProperty, ITPropertyWithMembers, ITagsSettings
    {
        protected PropReadOnly m_sTagName;
        private bool m_IsUDT;
        private TagViewModel m_varMembers;
        /// <summary>
        /// Display name of the member that m_oldProp was built for; the SelectedMember cache is
        /// used only when it matches the current selection and m_oldProp is not null.
        /// </summary>
        protected string m_nOldSelectedItem;
        protected TProperty m_oldProp;

        protected Vector3Dim m_TagArray;


        #region Properties

        [AttributeDescription("Description_TagName")]
        [AttributeDisplayName("DisplayName_TagName")]
        [Order(0)]
        [OrderCategory(CategoryIndex.View)]
        [AttributeCategory("Category_Tag")]
        [AttributeTooltip("PropertyGrid_Tag_Name")]
        public virtual PropReadOnly TagName
        {
            get
            {
                return m_sTagName;
            }
            set
            {
                m_sTagName = value;
                SetChanged("TagName");
            }
        }

        [Browsable(false)]
        public TagViewModel Members
        {
            get { return m_varMembers; }
        }

        [AttributeTooltip("PropertyGrid_Tag_SelectedMember")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [AttributeDisplayName("DisplayName_SelectedMember")]
        [OrderCategory(CategoryIndex.View)]
        [AttributeCategory("Category_Tag")]
        [ExpandableObject]
        [AttributeDescription("Description_SelectedMember")]
        public TProperty SelectedMember
        {
            get
            {
                // With nothing selected, a view model named after TagName.Text is used, so the
                // lookup falls back to the array's own name.
                TagViewModel tagView = Members.SelectedItem;
                object SingleTag;
                TProperty varOut;
                if (tagView == null)
                    // CREATE SAMPLE ELEMENT
                    tagView = new TagViewModel(TagName.Text);

                // GET SAMPLE ELEMENT
                SingleTag = GetSelectedItem(tagView.DisplayName, TagObject);

                // On a cache hit the stored property is returned as is, so its handlers are never
                // registered twice.
                if (m_oldProp != null && m_nOldSelectedItem == tagView.DisplayName)
                    return m_oldProp;

                varOut = null;
                // If the lookup finds nothing, null is returned and m_oldProp keeps its handlers
                // and its cached name.
                if (SingleTag == null)
                    return varOut;

                // if there is a previous property detach it
                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanged(OnSelectedPropertyChanged);
                    m_oldProp.UnregisterOnPropertyChanging(OnMemberPropertyChanging);
                    m_oldProp.UnregisterOnUpdateProperty(OnSelectedUpdateProperty);
                }

                varOut = TView.getPropertyForTagObject(SingleTag, m_IsUDT);

                if (varOut != null)
                {
                    varOut.RegisterOnPropertyChanged(OnSelectedPropertyChanged);
                    varOut.RegisterOnPropertyChanging(OnMemberPropertyChanging);
                    varOut.RegisterOnUpdateProperty(OnSelectedUpdateProperty);
                }

                // Storing the property and its name here makes later reads with the same selection
                // hit the cache.
                m_oldProp = varOut;
                m_nOldSelectedItem = tagView.DisplayName;

                return varOut;
            }
        }
        
        [Browsable(false)]
        public bool IsDataType
        {
            get
            {
                if (m_TagArray == null)
                    return false;

                TagManager typeString = m_TagArray.GetParent();

                // Climbs to the topmost manager; for a chain array → A → B, where B has no parent,
                // the loop stops at B.
                while (typeString != null && typeString.GetParent() != null)
                    typeString = typeString.GetParent();

                if (typeString != null)
                {
                    // Version 0 means the manager is still being built, so its IsCreatingUdt flag
                    // decides; otherwise the name is looked up upper-cased, so "motor" matches a
                    // "MOTOR" key.
                    if (typeString.Version == 0)
                        return typeString.IsCreatingUdt;
                    else if (typeString.Name == null || TagManager.UDTs == null)
                        return false;
                    else
                        return TagManager.UDTs.ContainsKey(typeString.Name.ToUpper());
                }
                else
                    return false;
            }
        }


        #endregion

        #region ITagsSettings Members

        public void SelectAlarmsSettings()
        {
            // Raising this name lets the grid refresh alarm settings without any field changing
            // here.
            SetChanged("AlarmsSettings");
        }

        #endregion

        #region Callback

        private void OnSelectedUpdateProperty(TProperty prop)
        {
            // A member update marks this object changed and is raised again with this object as
            // the source.
            Changed = true;
            OnUpdateProperty(this);
            return;
        }


        [Browsable(false)]
        public ITypeString SampleTag
        {
            get
            {
                return m_TagArray.getSample();
            }
        }

        public TPropertyTagArray3Dim(string sTagName, Vector3Dim tagArray, bool IsUDT)
        {
            m_nOldSelectedItem = "";

            m_sTagName = new PropReadOnly();
            m_sTagName.Text = sTagName;
            m_sTagName.RegisterOnPropertyChanging(OnMemberPropertyChanging);
            m_sTagName.RegisterOnPropertyChanged(OnTagPropertyChanged);

            m_TagArray = tagArray;
            m_IsUDT = IsUDT;

            // Must run after m_TagArray is set, because TagObject returns that field;
            // OnTagPropertyChanged receives the model's change events.
            m_varMembers = UpdateComboViewItems(TagObject, OnTagPropertyChanged);

        }
        

        #endregion

        #region Events Handler

        private void OnSelectedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "AlarmSettings" is forwarded alone; any other name raises both SelectedMember and
            // the member's own property name, so the grid redraws the expanded member and the
            // changed field.
            if (e.PropertyName == "AlarmSettings")
                SetChanged("AlarmSettings");
            else
            {
                SetChanged("SelectedMember");
                SetChanged(e.PropertyName);
            }
        }

        private void OnTagPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == m_sTagName)
                SetChanged("TagName");
            else if (sender is TagViewModel)
            {
                // Changes from view models that are not in Members are ignored.
                if (!Members.Contains(sender))
                    return;

                Changed = true;
                OnUpdateProperty(this);
                SetChanged("SelectedMember");
            }
        }

        private void OnMemberPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Changing notifications from the name and from the selected member are forwarded
            // under their own property names.
            SetChanging(e.PropertyName);
        }

        #endregion

        #region GetterSetter

        [Browsable(false)]
        public override object TagObject
        {
            get
            {
                return m_TagArray;
            }
        }

        [Browsable(false)]
        public string LayoutValue
        {
            // Always null; the setter discards its value.
            get { return null; }
            set { return; }
        }

        #endregion

        public string GetAlarmsSettingsName()
        {
            object varSettings;
            ITag SingleTag;
            IList<ITag> listTags;
            string sTagName;
            TagManager oManager;

            // A null or empty array has no sample to take a name from, so null is returned.
            if (m_TagArray != null &&
                m_TagArray.Count > 0)
                varSettings = m_TagArray.getSample();
            else
                return null;

            SingleTag = varSettings as ITag;

            // An ITag sample gives its AtomicName; a TagManager sample gives the name of its first
            // flat tag.
            if (SingleTag != null)
                sTagName = SingleTag.AtomicName;
            else if ((oManager = varSettings as TagManager) != null)
            {
                listTags = oManager.FlatTags;

                if (listTags.Count > 0)
                {
                    sTagName = listTags[0].Name.ValueString;
                    // Only the second slash-separated segment is kept: "Motor/Speed" gives
                    // "Speed", and "A/B/C" gives "B".
                    if (sTagName.Contains('/'))
                        sTagName = sTagName.Split('/')[1];
                }
                else
                    return null;
            }
            else
                return null;

            return sTagName;
        }


        public override EditorReference GetEditorReference()
        {
            string strLocalCategory;
            // The editor category is the parent's name, or an empty string when the array has no
            // parent.
            if (m_TagArray.GetParent() != null)
                strLocalCategory = m_TagArray.GetParent().Name;
            else
                strLocalCategory = "";
            return new TagEditorReference(strLocalCategory, m_TagArray.AtomicName, false);
        }

        public override string getIndex()
        {
            // Fixed help page name for this property type.
            return @"TagDimension.htm";
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // A second call does nothing.
            if (_disposed)
                return;
            if (disposing)
            {
                // Free managed resources

                if (m_sTagName != null)
                {
                    m_sTagName.UnregisterOnPropertyChanging(OnMemberPropertyChanging);
                    m_sTagName.UnregisterOnPropertyChanged(OnTagPropertyChanged);
                    m_sTagName.Dispose();
                    m_sTagName = null;
                }

                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanged(OnSelectedPropertyChanged);
                    m_oldProp.UnregisterOnPropertyChanging(OnMemberPropertyChanging);
                    m_oldProp.UnregisterOnUpdateProperty(OnSelectedUpdateProperty);
                    m_oldProp.Dispose();
                    m_oldProp = null;
                }

                // m_varMembers is not disposed when it is the same instance as root.
                if (m_varMembers != null && !ReferenceEquals(m_varMembers, root))
                {
                    m_varMembers.Dispose();
                    m_varMembers = null;
                }

            }
            // The base cleanup runs whether or not managed resources were freed.
            base.Dispose(disposing);
        }

        #endregion
    }
}
