/*
 * Presents a group of tags held by a TagManager as a property-grid object with a read-only tag
 * name, a communication sub-object and a member selector. SelectedMember turns the currently
 * chosen member into a nested property through TView and caches it together with the name it was
 * built for. Change events from the name, from the member list and from the cached member property
 * are re-raised as changes of this object. Dispose detaches those handlers and disposes the
 * sub-objects this class created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Editors;
using Editors.PropertyObjects;
using Kernel.Messages;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyTagManager : TProperty, ITPropertyWithMembers, ITagsSettings
    {
        protected PropReadOnly m_sTagName;
        protected TCombo m_Member;
        /// <summary>
        /// Passed to TView.getPropertyForTagObject both when building the selected member's
        /// property and when copying data, so it also applies to tags copied in from another
        /// instance.
        /// </summary>
        readonly bool isUDT;
        protected PropComm m_Comm;
        private TagViewModel items;
        /// <summary>
        /// Together with m_oldProp this forms a one-entry cache keyed by display name; it starts as
        /// "" in the constructor.
        /// </summary>
        protected string m_nOldSelectedItem;
        /// <summary>
        /// Owned by this object: it is unsubscribed and disposed in Dispose.
        /// </summary>
        protected TProperty m_oldProp;
        protected TagManager m_TagManager;

        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Name")]
        [AttributeHelper.AttributeDisplayName("DisplayName_TagName")]
        [AttributeHelper.AttributeCategory("Category_Tag")]
        [AttributeHelper.AttributeDescription("Description_TagName")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Tag)]
        [AttributeHelper.OrderAttribute(0)]
        public virtual PropReadOnly TagName
        {
            get { return m_sTagName; }
            set
            {
                m_sTagName = value;
                SetChanged("TagName");
            }
        }

        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_SelectedMember")]
        [AttributeHelper.AttributeDescription("Description_SelectedMember")]
        [AttributeHelper.AttributeDisplayName("DisplayName_SelectedMember")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Tag)]
        [AttributeHelper.AttributeCategory("Category_Tag")]
        [AttributeHelper.OrderAttribute(1)]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        public TProperty SelectedMember
        {
            // Without a selection in Members, a TagViewModel built from the tag name is used, so
            // the lookup then targets the tag itself.
            get
            {
                TagViewModel selectedMember = Members.SelectedItem;
                if (selectedMember == null)
                    selectedMember = new TagViewModel(TagName.Text);
                object tag = GetSelectedItem(selectedMember.DisplayName, TagObject);

                // A cache hit returns the same instance, so the handlers attached to it are not
                // registered twice.
                if (m_oldProp != null && m_nOldSelectedItem == selectedMember.DisplayName)
                    return m_oldProp;
                // Nothing is cached and no tag matches the name, so there is nothing to show.
                if (m_oldProp == null && tag == null)
                    return null;

                // The previous property is detached before it is replaced, so its later edits no
                // longer reach this object's change events.
                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnMemberPropertyChanged));
                    m_oldProp.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnPropertyChanging));
                    m_oldProp.UnregisterOnUpdateProperty(OnMemberUpdateProperty);
                }

                TProperty property = TView.getPropertyForTagObject(tag, isUDT);
                if (property != null)
                {
                    property.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnMemberPropertyChanged));
                    property.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnPropertyChanging));
                    property.RegisterOnUpdateProperty(OnMemberUpdateProperty);
                }

                // The cache is updated even when property is null; with m_oldProp null, the next
                // call checks the tag again instead of returning the cached value.
                m_oldProp = property;
                m_nOldSelectedItem = selectedMember.DisplayName;
                return property;
            }
        }

        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Communication")]
        [AttributeHelper.AttributeDescription("Description_Communication")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Communication")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Tag)]
        [AttributeHelper.AttributeCategory("Category_Tag")]
        [AttributeHelper.OrderAttribute(3)]
        public PropComm Comm
        {
            get { return m_Comm; }
            set
            {
                m_Comm = value;
                SetChanged("Comm");
            }
        }

        #region ITPropertyWithMembers Members

        /// <summary>
        /// Hidden from the grid. Built once in the constructor and disposed in Dispose.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TagViewModel Members
        {
            get { return items; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsDataType
        {
            // Walks up to the root manager, the one with no parent. For a chain member → A → R,
            // the loop stops at R. A manager with no parent yields false. A root with Version 0
            // reports its IsCreatingUdt flag. Any other root counts as a data type only if its
            // upper-cased name is a key of the static TagManager.UDTs dictionary.
            get
            {
                if (m_TagManager == null)
                    return false;
                TagManager parent = m_TagManager.GetParent();
                while (parent != null && parent.GetParent() != null)
                    parent = parent.GetParent();
                if (parent == null)
                    return false;
                if (parent.Version == 0)
                    return parent.IsCreatingUdt;
                if (parent.Name == null)
                    return false;
                if (TagManager.UDTs == null)
                    return false;
                return TagManager.UDTs.ContainsKey(parent.Name.ToUpper());
            }
        }

        #endregion

        #region ITagsSettings Members

        public void SelectAlarmsSettings()
        {
            SetChanged("AlarmsSettings");
        }

        #endregion

        /// <summary>
        /// A nested member's update marks this object as changed and passes the update up as its
        /// own.
        /// </summary>
        private void OnMemberUpdateProperty(TProperty prop)
        {
            Changed = true;
            OnUpdateProperty(this);
        }

        /// <summary>
        /// tagManager must not be null: its Tags are read here, and TagObject, used at the end,
        /// returns it.
        /// </summary>
        public TPropertyTagManager(string sTagName, TagManager tagManager, bool IsUDT)
            : base()
        {
            m_nOldSelectedItem = "";
            m_TagManager = tagManager;
            m_sTagName = new PropReadOnly();
            m_sTagName.Text = sTagName;
            isUDT = IsUDT;

            m_Member = new TCombo();
            List<string> cbValues = new List<string>();

            // Combo entries use AtomicName for tags implementing ITypeString and ToString() for
            // all others.
            foreach (var i in m_TagManager.Tags)
            {
                if (i is ITypeString)
                {
                    cbValues.Add(((ITypeString)i).AtomicName);
                }
                else
                    cbValues.Add(i.ToString());
            }

            m_Member.Options = cbValues;
            m_Member.SelectedIndex = 0;

            m_sTagName.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnPropertyChanging));
            m_sTagName.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged));
            m_Member.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged));

            m_Comm = new PropComm(m_TagManager);
            // This runs last because UpdateComboViewItems reads TagObject, which depends on
            // m_TagManager set above.
            items = UpdateComboViewItems(TagObject, OnPropertyChanged);
        }

        /// <summary>
        /// Raises SelectedMember so the nested view refreshes, and also raises the member's own
        /// property name.
        /// </summary>
        void OnMemberPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs ev)
        {
            SetChanged("SelectedMember");
            SetChanged(ev.PropertyName);
        }

        /// <summary>
        /// Tag-name edits only re-raise TagName. Senders outside Members are ignored. A change from
        /// the member list marks this object changed, fires the update and refreshes
        /// SelectedMember.
        /// </summary>
        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs ev)
        {
            if (sender == m_sTagName)
            {
                SetChanged("TagName");
                return;
            }
            if (!Members.Contains(sender))
                return;

            Changed = true;
            OnUpdateProperty(this);
            SetChanged("SelectedMember");
        }

        void OnPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs ev)
        {
            SetChanging(ev.PropertyName);
        }

        /// <summary>
        /// Copies tag by tag at matching indexes, up to the shorter of the two lists. If this
        /// manager has 3 tags and the source has 2, indexes 0 and 1 are copied and the loop stops
        /// at 2. Each tag pair is wrapped by TView, and the copy runs through those properties.
        /// Sources of any other type are ignored.
        /// </summary>
        public override void copiaDados(TProperty tProp)
        {
            if (tProp is TPropertyTagManager)
            {
                TPropertyTagManager statisticsManager = (TPropertyTagManager)tProp;

                for (int i = 0; i < m_TagManager.Count; i++)
                {
                    if (i >= statisticsManager.m_TagManager.Count)
                        break;

                    object tag = m_TagManager.Tags[i];
                    object tag2 = statisticsManager.m_TagManager.Tags[i];
                    TProperty prop = TView.getPropertyForTagObject(tag, isUDT);
                    TProperty prop2 = TView.getPropertyForTagObject(tag2, isUDT);

                    prop.copiaDados(prop2);
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override object TagObject
        {
            get
            {
                return m_TagManager;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string LayoutValue
        {
            // Always returns null, and the setter discards its value.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Takes the name of the first flat tag and, if it contains '/', keeps only the second
        /// segment: "Group/Alarm/X" becomes "Alarm". Returns null when there is no manager or no
        /// flat tags.
        /// </summary>
        public string GetAlarmsSettingsName()
        {
            string temp;
            if (m_TagManager != null)
            {
                IList<ITag> list = m_TagManager.FlatTags;
                if (list.Count > 0)
                {
                    temp = list[0].Name.ValueString;
                    if (temp.Contains('/'))
                        temp = temp.Split('/')[1];
                }
                else return null;
            }
            else return null;
            return temp;
        }

        public override EditorReference GetEditorReference()
        {
            string parentName;
            // A top-level manager has no parent, so an empty parent name is used.
            if (m_TagManager.GetParent() != null)
                parentName = m_TagManager.GetParent().Name;
            else
                parentName = "";

            return new TagEditorReference(parentName, m_TagManager.AtomicName, false);
        }

        /// <summary>
        /// Every instance reports the same fixed index, "DataType".
        /// </summary>
        public override string getIndex()
        {
            return "DataType";
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true. Handlers are removed before each
        /// sub-object is disposed, and the fields are set to null afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (m_sTagName != null)
                    {
                        m_sTagName.UnregisterOnPropertyChanging(OnPropertyChanging);
                        m_sTagName.UnregisterOnPropertyChanged(OnPropertyChanged);
                        m_sTagName.Dispose();
                    }
                    m_sTagName = null;

                    if (m_Member != null)
                    {
                        m_Member.UnregisterOnPropertyChanged(OnPropertyChanged);
                        m_Member.Dispose();
                    }
                    m_Member = null;

                    if (m_oldProp != null)
                    {
                        m_oldProp.UnregisterOnPropertyChanged(OnMemberPropertyChanged);
                        m_oldProp.UnregisterOnPropertyChanging(OnPropertyChanging);
                        m_oldProp.UnregisterOnUpdateProperty(OnMemberUpdateProperty);
                        m_oldProp.Dispose();
                    }
                    m_oldProp = null;

                    if (items != null)
                        items.Dispose();
                    items = null;

                    if (m_Comm != null)
                        m_Comm.Dispose();
                    m_Comm = null;
                }
                base.Dispose(disposing);
            }
        }
    }
}
