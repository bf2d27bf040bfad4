/*
 * Presents a tag manager in a property grid as a read-only tag name, a communication block and a
 * "selected member" whose own property object is built on demand through
 * TView.getPropertyForTagObject. The constructor lists the manager's tags as member options and
 * routes change events from the name and member view models into OnPropertiesChanged, which
 * re-raises them as TagName or SelectedMember changes. SelectedMember caches the last property it
 * built by display name and moves its event handlers from the old property to the new one. Edits
 * inside that member propagate back through OnPropertyChanged and OnMemberUpdateProperty, which
 * mark this object changed. Dispose unhooks every handler it registered before disposing the owned
 * objects.
 */
using Controls.Utils;
using Controls.Utils.Bindings;
using Editors;
using Editors.Events;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using ConfigSuite;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using OPCHDAClientEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TagsEditor.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyTagManager : TProperty, ITPropertyWithMembers, ITagsSettings
    {
        //Nomes dos tags
        protected PropReadOnly m_sTagName;

        //membro de uma udt

        protected TCombo m_Member;

        /// <summary>
        /// Passed to TView.getPropertyForTagObject both when building the selected member and when
        /// copying data, so members are built the same way in both paths.
        /// </summary>
        private bool isUdt;

        protected PropComm m_Comm;

        /// <summary>
        /// Created once in the constructor from TagObject and released in Dispose; SelectedMember
        /// reads its SelectedItem.
        /// </summary>
        private TagViewModel _selectedMemberWrapped = null;
        [System.ComponentModel.Browsable(false)]
        public TagViewModel Members
        {
            get { return _selectedMemberWrapped; }
        }

        [AttributeHelper.AttributeCategory("Category_Tag")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.TagName)]
        [AttributeHelper.OrderAttribute(0)]
        [AttributeHelper.AttributeDisplayName("DisplayName_TagName")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Name")]
        [AttributeHelper.AttributeDescription("Description_TagName")]
        virtual public PropReadOnly TagName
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

        /// <summary>
        /// Display name that m_oldProp was built for; together they form a one-entry cache for
        /// SelectedMember.
        /// </summary>
        protected string m_nOldSelectedItem;

        protected TProperty m_oldProp = null;
        [ExpandableObject]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.TagName)]
        [AttributeHelper.OrderAttribute(1)]
        [AttributeHelper.AttributeDisplayName("DisplayName_SelectedMember")]
        [AttributeHelper.AttributeDescription("Description_SelectedMember")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_SelectedMember")]
        [System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
        [AttributeHelper.AttributeCategory("Category_Tag")]
        public TProperty SelectedMember
        {
            get
            {
                // With nothing selected, the lookup falls back to a view model named after the tag
                // itself.
                TagViewModel item = Members.SelectedItem;

                if (item == null)
                {
                    item = new TagViewModel(TagName.Text);
                }

                object obj = GetSelectedItem(item.DisplayName, TagObject);

                // On a cache hit the same object is returned, so the grid keeps one instance and
                // handlers are not registered a second time.
                if (m_oldProp != null && m_nOldSelectedItem == item.DisplayName)
                    return m_oldProp;

                if (obj == null)
                {
                    return null;
                }

                // The previous member's events are detached before it is replaced, so edits to it
                // no longer raise changes on this object.
                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanged(OnPropertyChanged);
                    m_oldProp.UnregisterOnPropertyChanging(OnPropertyChanging);
                    m_oldProp.UnregisterOnUpdateProperty(OnMemberUpdateProperty);
                }

                TProperty p = TView.getPropertyForTagObject(obj, isUdt);

                if (p != null)
                {
                    p.RegisterOnPropertyChanged(OnPropertyChanged);
                    p.RegisterOnPropertyChanging(OnPropertyChanging);
                    p.RegisterOnUpdateProperty(OnMemberUpdateProperty);
                }
                else
                {
                    return null;
                }

                // The cache is updated only after a property was built; returning null above
                // leaves both cache fields as they were.
                m_oldProp = p;

                m_nOldSelectedItem = item.DisplayName;

                return p;
            }
        }
        [AttributeHelper.AttributeCategory("Category_Tag")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.TagName)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Communication")]
        [AttributeHelper.AttributeDescription("Description_Communication")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Communication")]
        [AttributeHelper.OrderAttribute(3)]
        public PropComm Comm
        {
            get
            {
                return m_Comm;
            }
            set
            {
                m_Comm = value;
                SetChanged("Comm");
            }
        }

        //se e uma udt
        [System.ComponentModel.Browsable(false)]
        public bool IsDataType
        {
            get
            {
                // Walks up to the root manager: for member → A → R, s ends at R, and only R's
                // state decides the answer.
                if (m_TagManager == null)
                    return false;
                Kernel.Tag.TagManager s = m_TagManager.GetParent();

                while (s != null && s.GetParent() != null)
                    s = s.GetParent();

                if (s == null)
                    return false;

                // When the root's Version is 0, the answer comes from its IsCreatingUdt flag
                // instead of the UDT dictionary.
                if (s.Version == 0)
                    return s.IsCreatingUdt;

                if (s.Name == null)
                    return false;
                if (Kernel.Tag.TagManager.UDTs == null)
                    return false;
                // The root name is upper-cased before the lookup, so "Motor" and "MOTOR" look up
                // the same key.
                return Kernel.Tag.TagManager.UDTs.ContainsKey(s.Name.ToUpper());
            }
        }

        public void SelectAlarmsSettings()
        {
            SetChanged("AlarmsSettings");
        }
        //Tag manager
        protected Kernel.Tag.TagManager m_TagManager;
        /// <summary>
        /// Any update inside the selected member marks this whole object changed and raises its own
        /// update event.
        /// </summary>
        void OnMemberUpdateProperty(TProperty a)
        {
            Changed = true;
            OnUpdateProperty(this);
        }

        public TPropertyTagManager(string sTagName, Kernel.Tag.TagManager tagManager, bool IsUDT)
        {
            m_nOldSelectedItem = "";

            m_TagManager = tagManager;

            m_Comm = new PropComm(m_TagManager);
            m_sTagName = new PropReadOnly();
            m_sTagName.Text = sTagName;

            isUdt = IsUDT;

            // Options come from AtomicName when a tag implements ITypeString, otherwise from
            // ToString, in the order of m_TagManager.Tags.
            List<String> newList = new List<String>();
            foreach (object ob in m_TagManager.Tags)
            {
                if (ob is ITypeString)
                    newList.Add(((ITypeString)ob).AtomicName);
                else
                    newList.Add(ob.ToString());
            }

            m_Member = new TCombo();
            m_Member.Options = newList;
            m_Member.SelectedIndex = 0;
            // The name's "changing" event is passed through unchanged, while its "changed" event
            // goes through the sender dispatch in OnPropertiesChanged.
            m_sTagName.RegisterOnPropertyChanging(OnPropertyChanging);
            m_sTagName.RegisterOnPropertyChanged(OnPropertiesChanged);
            m_Member.RegisterOnPropertyChanged(OnPropertiesChanged);
            _selectedMemberWrapped = UpdateComboViewItems(TagObject, OnPropertiesChanged);
        }

        /// <summary>
        /// Raised by the selected member's property: the grid is told SelectedMember changed, then
        /// the member's own property name is re-raised on this object.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged("SelectedMember");
            SetChanged(e.PropertyName);
        }
        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging(e.PropertyName);
        }
        /// <summary>
        /// Dispatches on the sender. Events from the tag name become a TagName change, and events
        /// from an item in Members mark this object changed and refresh SelectedMember. Events from
        /// any other sender are ignored.
        /// </summary>
        void OnPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == m_sTagName)
            {
                SetChanged("TagName");
            }
            else if (Members.Contains(sender))
            {
                Changed = true;
                OnUpdateProperty(this);
                SetChanged("SelectedMember");
            }
        }

        /// <summary>
        /// Copies from tProp into this object, pairing tags by index. If tProp has 5 tags and this
        /// has 3, only indices 0–2 are copied. Any other TProperty type leaves this object
        /// unchanged.
        /// </summary>
        public override void copiaDados(TProperty tProp)
        {
            if (tProp is TPropertyTagManager)
            {
                TPropertyTagManager t = (TPropertyTagManager)tProp;

                for (int i = 0; i < t.m_TagManager.Count; ++i)
                {
                    if (i < m_TagManager.Count)
                    {
                        object f = m_TagManager.Tags[i];
                        object tf = t.m_TagManager.Tags[i];
                        TProperty p1 = TView.getPropertyForTagObject(f, isUdt);
                        TProperty p2 = TView.getPropertyForTagObject(tf, isUdt);
                        // p1 wraps this object's tag and p2 the source's, so the data flows from
                        // tProp into this object.
                        p1.copiaDados(p2);
                    }
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override object TagObject
        {
            get { return m_TagManager; }
        }

        /// <summary>
        /// The getter always returns null and the setter discards its value.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string LayoutValue
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        //nome da estrutura que define os alarmes da tag que e udt, nulo caso nao seja udt
        public string GetAlarmsSettingsName()
        {
            IList<ITag> flatTags;
            string sof;

            if (m_TagManager == null)
                return null;

            // Only the first flattened tag decides the name; an empty list gives null.
            flatTags = m_TagManager.FlatTags;

            if (flatTags.Count == 0)
                return null;

            sof = flatTags[0].Name.ValueString;
            
            // For "Root/Alarms/X", Split gives ["Root", "Alarms", "X"] and "Alarms" is returned; a
            // name without '/' is returned whole.
            if (sof.Contains('/'))
                return sof.Split('/')[1];
            return sof;
        }

        public override Kernel.Messages.EditorReference GetEditorReference()
        {
            string parentName;

            // A manager with no parent is referenced with an empty parent name.
            if (m_TagManager.GetParent() == null)
                parentName = "";
            else
                parentName = m_TagManager.GetParent().Name;

            return new TagEditorReference(parentName, m_TagManager.AtomicName, false);
        }


        /// <summary>
        /// Every instance returns the same constant index, whatever tag it wraps.
        /// </summary>
        public override string getIndex()
        {
            return "DataType";
        }

       

        /// <summary>
        /// The _disposed guard makes repeated calls harmless. Handlers are unregistered before each
        /// object is disposed, so a disposed object cannot call back into this one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (m_sTagName != null)
                    {
                        m_sTagName.UnregisterOnPropertyChanged(OnPropertiesChanged);
                        m_sTagName.UnregisterOnPropertyChanging(OnPropertyChanging);
                        m_sTagName.Dispose();
                        
                    }

                    m_sTagName = null;

                    if (m_Member != null)
                    {
                        m_Member.UnregisterOnPropertyChanged(OnPropertiesChanged);
                        m_Member.Dispose();
                        
                    }

                    m_Member = null;

                    if (m_oldProp != null)
                    {
                        m_oldProp.UnregisterOnPropertyChanged(OnPropertyChanged);
                        m_oldProp.UnregisterOnPropertyChanging(OnPropertyChanging);
                        m_oldProp.UnregisterOnUpdateProperty(OnMemberUpdateProperty);
                        m_oldProp.Dispose();
                        
                    }

                    m_oldProp = null;

                    // The member view model is disposed, but its item handlers are not
                    // unregistered here.
                    if (_selectedMemberWrapped != null)
                    {
                        _selectedMemberWrapped.Dispose();
                        _selectedMemberWrapped = null;
                    }

                    if (m_Comm != null)
                    {
                        m_Comm.Dispose();
                        
                    }

                    m_Comm = null;
                }
                // The base dispose runs in both the disposing and the finalizer path, but only on
                // the first call.
                base.Dispose(disposing);
            }
            
        }
    }
}
