/*
 * Wraps a three-dimensional tag array for display in a property grid. It exposes the array's name
 * as a read-only property and a member list from which one member is chosen for editing. The
 * constructor creates the name wrapper and the member list and subscribes to their change events.
 * SelectedMember builds a property object for the chosen member and caches it, moving its event
 * subscriptions from the previous object to the new one. Changes from the name, the list and the
 * selected member are passed on as this object's own change and update events, and Dispose removes
 * those subscriptions.
 */
using System;
using ConfigSuite;
using System.ComponentModel;
using System.Collections.Generic;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using ConfigSuite.AttributeHelper;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyTagArray3Dim : TProperty, ITPropertyWithMembers, ITagsSettings
    {
        protected PropReadOnly m_sTagName;

        private Boolean m_isUdt;

        protected Kernel.Tag.Vector3Dim m_TagArray;

        [AttributeCategory("Category_Tag")]
        [OrderCategory(CategoryIndex.Left)]
        [OrderAttribute(0)]
        [AttributeDisplayName("DisplayName_TagName")]
        [AttributeDescription("Description_TagName")]
        [AttributeTooltip("PropertyGrid_Tag_Name")]
        public virtual PropReadOnly TagName
        {
            get { return m_sTagName; }
            set
            {
                m_sTagName = value;
                SetChanged("TagName");
            }
        }

        private TagViewModel m_members = null;
        [Browsable(false)]
        public TagViewModel Members
        {
            get { return m_members; }
        }

        /// <summary>
        /// Display name that m_oldProp was built for; SelectedMember uses the two fields together
        /// as a one-entry cache.
        /// </summary>
        protected string m_nOldSelectedItem = "";
        protected TProperty m_oldProp = null;

        [AttributeCategory("Category_Tag")]
        [OrderCategory(CategoryIndex.Left)]
        [AttributeDisplayName("DisplayName_SelectedMember")]
        [AttributeDescription("Description_SelectedMember")]
        [AttributeTooltip("PropertyGrid_Tag_SelectedMember")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        public TProperty SelectedMember
        {
            get
            {
                TagViewModel selectedItem = Members.SelectedItem;

                // When nothing is selected, a view model named after the tag itself is used, so
                // the lookup targets the whole array.
                if (selectedItem == null)
                    selectedItem = new TagViewModel(TagName.Text);

                // The lookup runs on every call, even when the cached property is about to be
                // returned.
                Object o = GetSelectedItem(selectedItem.DisplayName, TagObject);

                // A cache hit returns the same instance, so the grid keeps one object and no
                // second set of handlers is registered; the match is by display name only.
                if (m_oldProp != null && m_nOldSelectedItem == selectedItem.DisplayName)
                    return m_oldProp;

                // An unknown name returns null but leaves the previous cached property and its
                // subscriptions in place.
                if (o == null)
                    return null;

                // Handlers are removed from the outgoing property before it is replaced, so it no
                // longer raises change or update events into this object.
                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSelectedMemberPropertyChanged));
                    m_oldProp.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnChildPropertyChanging));
                    m_oldProp.UnregisterOnUpdateProperty(new TProperty.UpdatePropertyDelegate(OnMemberUpdateProperty));
                }

                TProperty prop = TView.getPropertyForTagObject(o, m_isUdt);

                if (prop != null)
                {
                    prop.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSelectedMemberPropertyChanged));
                    prop.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnChildPropertyChanging));
                    prop.RegisterOnUpdateProperty(new TProperty.UpdatePropertyDelegate(OnMemberUpdateProperty));
                }

                // prop may be null here; m_oldProp then holds null, so the next call with the same
                // name misses the cache and builds the property again.
                m_oldProp = prop;

                m_nOldSelectedItem = selectedItem.DisplayName; // Must be after getPropertyForTagObject for the case trying to input cobol array

                return m_oldProp;
            }
        }

        [Browsable(false)]
        public Boolean IsDataType
        {
            get
            {
                // Walks up from the array's parent to the root TagManager, then decides from the
                // root alone.
                if (m_TagArray == null)
                    return false;

                Kernel.Tag.TagManager parent = m_TagArray.GetParent();

                while (parent != null && parent.GetParent() != null)
                    parent = parent.GetParent();

                if (parent == null)
                    return false;

                // A root whose Version is zero is answered by its IsCreatingUdt flag instead of
                // the UDTs lookup.
                if (parent.Version == 0)
                    return parent.IsCreatingUdt;

                if (parent.Name == null || Kernel.Tag.TagManager.UDTs == null)
                    return false;

                // The root name is upper-cased before it is looked up in the UDTs dictionary.
                return Kernel.Tag.TagManager.UDTs.ContainsKey(parent.Name.ToUpper());
            }
        }

        public void SelectAlarmsSettings()
        {
            SetChanged("AlarmsSettings");
        }

        private void OnMemberUpdateProperty(TProperty a)
        {
            // A member update marks this object changed and is raised again with this object as
            // the source.
            Changed = true;
            
            OnUpdateProperty(this);
        }

        [Browsable(false)]
        public Kernel.Tag.ITypeString SampleTag
        {
            get
            {
                return m_TagArray.getSample();
            }
        }

        public TPropertyTagArray3Dim(
            string sTagName,
            Kernel.Tag.Vector3Dim tagArray,
            Boolean IsUDT
            )
        {
            m_nOldSelectedItem = "";

            m_TagArray = tagArray;

            m_sTagName = new PropReadOnly();

            m_sTagName.Text = sTagName;

            m_sTagName.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnChildPropertyChanged));
            m_sTagName.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnChildPropertyChanging));

            m_isUdt = IsUDT;

            // The member list is built from the array with OnChildPropertyChanged as its handler,
            // so its item changes go through the branch that refreshes SelectedMember.
            m_members = UpdateComboViewItems(TagObject, new PropertyChangedEventHandler(OnChildPropertyChanged));
        }

        private void OnSelectedMemberPropertyChanged(Object a, PropertyChangedEventArgs c)
        {
            // "AlarmSettings" is passed on alone; any other name raises both "SelectedMember" and
            // the member's own property name.
            if (c.PropertyName == "AlarmSettings")
                SetChanged("AlarmSettings");
            else
            {
                SetChanged("SelectedMember");
                SetChanged(c.PropertyName);
            }
        }

        private void OnChildPropertyChanged(Object a, PropertyChangedEventArgs c)
        {
            // Reference comparison, so only this object's own name wrapper counts.
            if (a == m_sTagName)
                SetChanged("TagName");

            else if (a is TagViewModel member && Members.Contains(member))
            {
                // A change from an item in the member list, such as a new selection, marks this
                // object changed and raises "SelectedMember" so the grid reads the property again.
                Changed = true;
                OnUpdateProperty(this);
                SetChanged("SelectedMember");
            }
        }

        private void OnChildPropertyChanging(Object a, PropertyChangingEventArgs c)
        {
            SetChanging(c.PropertyName);
        }

        [Browsable(false)]
        public override object TagObject
        {
            get { return m_TagArray; }
        }

        [Browsable(false)]
        public string LayoutValue
        {
            get
            {
                // Always null, and the setter discards any value.
                return null;
            }
            set 
            { 
            }
        }

        public string GetAlarmsSettingsName()
        {
            // The name comes from the array's sample element, and only when the array holds at
            // least one element.
            if (m_TagArray != null && m_TagArray.Count > 0)
            {
                Object o = m_TagArray.getSample();

                Kernel.Tag.ITag tag = o as Kernel.Tag.ITag;

                if (tag != null)
                    return tag.AtomicName;

                Kernel.Tag.TagManager tagManager = o as Kernel.Tag.TagManager;

                if (tagManager != null)
                {
                    // For a structured element the first flat tag's name is used; an empty flat
                    // list gives null.
                    System.Collections.Generic.IList<Kernel.Tag.ITag> flatTags = tagManager.FlatTags;

                    if (flatTags.Count > 0)
                    {
                        String s = flatTags[0].Name.ValueString;

                        // A path such as "A/B/C" is cut to its second segment, "B"; a name without
                        // '/' is returned whole.
                        if(s.Contains('/'))
                            s = s.Split('/')[1];

                        return s;
                    }
                }
            }

            return null;
        }

        public override EditorReference GetEditorReference()
        {
            // A top-level array has no parent, so the reference gets an empty parent name.
            String parentUdtInstanceName = "";

            if (m_TagArray.GetParent() != null)
                parentUdtInstanceName = m_TagArray.GetParent().Name;

            return new TagEditorReference(parentUdtInstanceName , m_TagArray.AtomicName, false);
        }

        public override string getIndex()
        {
            return "TagDimension.htm";
        }

        protected override void Dispose(bool disposing)
        {
            // Repeat calls return at once.
            if (_disposed)
                return;

            if (disposing)
            {
                if (m_sTagName != null)
                {
                    // The name wrapper's handlers are removed before it is disposed, and the field
                    // is cleared.
                    m_sTagName.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnChildPropertyChanged));
                    m_sTagName.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnChildPropertyChanging));
                    m_sTagName.Dispose();
                    m_sTagName = null;
                }

                if (m_oldProp != null)
              {
                    m_oldProp.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSelectedMemberPropertyChanged));
                    m_oldProp.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnChildPropertyChanging));
                    m_oldProp.UnregisterOnUpdateProperty(new TProperty.UpdatePropertyDelegate(OnMemberUpdateProperty));
                    m_oldProp.Dispose();
                    m_oldProp = null;
                }

                // The member list is skipped when it is the same object as root.
                if (m_members != null && m_members != root)
                {
                    m_members.Dispose();
                    m_members = null;
                }
            }

            // The base is called on both the disposing and the finalizer path.
            base.Dispose(disposing);
        }
    }
}
