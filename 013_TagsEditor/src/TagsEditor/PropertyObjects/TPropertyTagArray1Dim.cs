/*
 * Presents a one-dimensional tag array in the property grid as a read-only name, a dynamic
 * communication section and a selected-member sub-property. Change events from the name, the
 * dynamic vector's tag and the member view model all go to member_PropertyChanged, which raises
 * this object's own notifications and sets Changed. SelectedMember builds a property object for
 * the member chosen in Members, caches it by display name and hooks its events to this object, so
 * edits inside a member show up as changes of the array. Dispose unhooks those handlers and
 * disposes the sub-properties this object created.
 */
using ConfigSuite;
using Editors;
using Editors.PropertyObjects;
using Kernel.Drivers.OPCHDA;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using static Kernel.Tag.TagEditUIDefs;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyTagArray1Dim : TProperty, ITPropertyWithMembers, ITagsSettings
    {
        protected PropReadOnly m_sTagName;
        private bool _isTypeString = true;
        private PropCommDynamic m_PropCommDynamic;

        private TagViewModel _viewModel;

        /// <summary>
        /// Display name of the member whose property object is cached in m_oldProp; an empty string
        /// means nothing has been cached yet.
        /// </summary>
        protected string m_nOldSelectedItem = "";
        protected TProperty m_oldProp;
        /// <summary>
        /// The array being edited; TagObject, SampleTag, IsDataType and the alarm-name lookup all
        /// read from it.
        /// </summary>
        protected Vector1Dim m_TagArray;

        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Two)]
        [AttributeHelper.Order(AttributeHelper.Index.First)]
        [AttributeHelper.AttributeDisplayName("DisplayName_TagName")]
        [AttributeHelper.AttributeDescription("Description_TagName")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Name")]
        [AttributeHelper.AttributeCategory("Category_Tag")]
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

        [AttributeHelper.AttributeCategory("Category_Tag")]
        [AttributeHelper.Order(AttributeHelper.Index.Second)]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Two)]
		public PropCommDynamic DynURI
		{
			get
			{
				return m_PropCommDynamic;
			}
			set
			{
				m_PropCommDynamic = value;
			}
		}

        #region ITPropertyWithMembers Members

        /// <summary>
        /// Only built for root tags, so it stays null otherwise and SelectedMember then returns
        /// null.
        /// </summary>
        [Browsable(false)]
        public TagViewModel Members
        {
            get
            {
                return _viewModel;
            }
        }

        [AttributeHelper.AttributeDescription("Description_SelectedMember")]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeHelper.AttributeCategory("Category_Tag")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Two)]
        [AttributeHelper.AttributeDisplayName("DisplayName_SelectedMember")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Tag_SelectedMember")]
        public TProperty SelectedMember
        {
            get
            {
                if (Members == null)
                    return null;

                // With no selection, a view model named after the tag itself is used, so the
                // lookup below resolves the array as a whole.
                TagViewModel item = Members.SelectedItem;

                if (item == null)
                    item = new TagViewModel(TagName.Text);

                object oTag = GetSelectedItem(item.DisplayName, TagObject);

                // Returns the cached property while the same member stays selected, so the grid
                // keeps one instance and its handlers are not wired twice. GetSelectedItem has
                // already run by this point.
                if (m_oldProp != null && m_nOldSelectedItem == item.DisplayName)
                    return m_oldProp;

                // If the member can't be resolved, null is returned and m_oldProp stays registered
                // as before.
                if (oTag == null)
                    return null;

                // Unhooks the previous member first so its later events no longer reach this
                // object.
                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSelectedPropertyChanged));
                    m_oldProp.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnSelectedMemberPropertyChanging));
                    m_oldProp.UnregisterOnUpdateProperty(new UpdatePropertyDelegate(OnSelectedMemberUpdateProperty));
                }

                // _isTypeString holds the isUDT flag passed to the constructor.
                TProperty newProp = TView.getPropertyForTagObject(oTag, _isTypeString);

                if (newProp != null)
                {
                    newProp.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnSelectedMemberPropertyChanging));
                    newProp.RegisterOnUpdateProperty(new UpdatePropertyDelegate(OnSelectedMemberUpdateProperty));
                    newProp.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSelectedPropertyChanged));
                }

                m_oldProp = newProp;
                m_nOldSelectedItem = item.DisplayName;

                return m_oldProp;
            }
        }

        #endregion

        [Browsable(false)]
        public bool IsDataType
        {
            get
            {
                if (m_TagArray == null)
                    return false;

                TagManager parentTag = m_TagArray.GetParent();

                // Walks up to the topmost parent; each parent is cast to AbstractTypeString, so
                // every TagManager on the chain must be of that type.
                while (parentTag != null && ((AbstractTypeString)parentTag).GetParent() != null)
                {
                    parentTag = ((AbstractTypeString)parentTag).GetParent();
                }

                if (parentTag == null)
                    return false;

                // A version of 0 defers to IsCreatingUdt instead of the registry lookup below.
                if (parentTag.Version == 0)
                    return parentTag.IsCreatingUdt;

                if (parentTag.Name == null)
                    return false;

                if (TagManager.UDTs != null)
                {
                    // UDT names are stored upper-cased, so a root named "Motor" is looked up as
                    // "MOTOR".
                    return TagManager.UDTs.ContainsKey(parentTag.Name.ToUpper());
                }
                else
                    return false;
            }
        }

        public void SelectAlarmsSettings()
        {
            // Lets other code force the grid to refresh the alarm settings without changing any
            // value.
            SetChanged("AlarmsSettings");
        }

        private void OnSelectedMemberPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging(e.PropertyName);
        }

        private void OnSelectedMemberUpdateProperty(TProperty sender)
        {
            // Marks the array dirty whenever the selected member reports an update, then passes
            // the notice on with this object as sender.
            Changed = true;
            OnUpdateProperty(this);
        }

        [Browsable(false)]
        public ITypeString SampleTag
        {
            get
            {
                // No null check here, unlike IsDataType; m_TagArray is set in the constructor and
                // never cleared.
                return m_TagArray.getSample();
            }
        }

        public TPropertyTagArray1Dim(string sTagName, Vector1Dim tagArray, bool isUDT, bool isRootTag = true)
        {
            m_TagArray = tagArray;

            m_sTagName = new PropReadOnly { Text=  sTagName };

            // For a plain Vector1Dim the cast gives null, and the section is then only hidden,
            // never filled.
            m_PropCommDynamic = new PropCommDynamic(tagArray as DynamicVector);

            _isTypeString = isUDT;

            if (tagArray is DynamicVector)
            {
                var dynamicVector = (DynamicVector)tagArray;

                // The communication section is shown only for a dynamic vector that is not a UDT
                // and has a CommUri whose server is not the internal one; every other case
                // collapses it.
                if (isUDT)
                {
                    m_PropCommDynamic.IsVisible = Visibility.Collapsed;
                }
                else if (dynamicVector.CommUri == null)
                {
                    m_PropCommDynamic.IsVisible = Visibility.Collapsed;
                }
                else if (dynamicVector.CommUri.Server == ServerType.Internal.ToString())
                {
                    m_PropCommDynamic.IsVisible = Visibility.Collapsed;
                }
                else
                {
                    m_PropCommDynamic.IsVisible = Visibility.Visible;
                }

                // The null-conditional skips this registration when the dynamic tag has no CommUri
                // yet.
                m_PropCommDynamic.Tag.CommUri?.RegisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));
                m_PropCommDynamic.Tag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));
            }

			else
			{
				m_PropCommDynamic.IsVisible = Visibility.Collapsed;
			}

            m_sTagName.RegisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));
			m_PropCommDynamic.RegisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));

            // Only a root tag builds the member list; nested arrays leave _viewModel null.
            if (isRootTag == true)
            {
                _viewModel = UpdateComboViewItems(TagObject, new System.ComponentModel.PropertyChangedEventHandler(member_PropertyChanged));
            } 
        }

        private void OnSelectedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An AlarmSettings change is passed on alone; any other member change also refreshes
            // SelectedMember so the grid redraws the nested property.
            if(e.PropertyName == "AlarmSettings")
            {
                SetChanged("AlarmSettings");
            }
            else
            {
                SetChanged("SelectedMember");
                SetChanged(e.PropertyName);
            }
        }

        private void member_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is checked in order: name, member view model, then the dynamic tag.
            // Events from any other sender raise nothing here.
            if (sender == m_sTagName)
            {
                SetChanged("TagName");
                return;
            }

            // Members is read here; it is only non-null when the constructor built the view model.
            if (sender is TagViewModel && Members.Contains(sender))
            {
                Changed = true;
                OnUpdateProperty(this);

                SetChanged("SelectedMember");
                return;
            }

            if (sender == m_PropCommDynamic.Tag)
            {
				// A change on the dynamic vector's tag marks the array dirty and refreshes both
				// the communication section and the selected member.
				SetChanged("CommDynamic");
				Changed = true;
                OnUpdateProperty(this);

                SetChanged("SelectedMember");
            }
        }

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
            get
            {
                // Arrays have no layout value; writes are ignored.
                return null;
            }
            set
            {}
        }

        public string GetAlarmsSettingsName()
        {
            if (m_TagArray == null)
                return null;

            // An empty array has no sample to name, so null is returned.
            if (m_TagArray.Count <= 0)
                return null;

            ITypeString sample = m_TagArray.getSample();

            ITag oTag = sample as ITag;

            // A simple sample tag gives its own atomic name.
            if (oTag != null)
                return sample.AtomicName;

            TagManager manager = sample as TagManager;

            if (manager == null)
                return null;

            IList<ITag> list = manager.FlatTags;

            // For a structured sample the first flattened member's name is used; if it contains a
            // slash, the second segment is returned, so "A/B/C" yields "B".
            if (list.Count > 0)
            {
				string value = list[0].Name.ValueString;
				if (value.Contains('/'))
					return value.Split('/')[1];

				return value;
			}
            else
                return null;
        }

        public override Kernel.Messages.EditorReference GetEditorReference()
        {
            // An array with no parent is reported with an empty parent name.
            string parent = (m_TagArray.GetParent() == null) ? "" : m_TagArray.GetParent().Name;
            
            return new Kernel.Messages.TagEditorReference(parent, m_TagArray.AtomicName,false);
        }

        public override string getIndex()
        {
            // Names the help page shown for this property set.
            return "TagDimension.htm";
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // Guards against a second dispose after the fields below have been cleared.
            if (_disposed)
                return;

            if (disposing)
            {
                if (m_sTagName != null)
                {
                    m_sTagName.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnSelectedMemberPropertyChanging));
                    m_sTagName.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));

                    m_sTagName.Dispose();
                    m_sTagName = null;
                }

                if (m_PropCommDynamic != null)
                {
                    if (m_PropCommDynamic.Tag != null)
                        m_PropCommDynamic.Tag.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));
                    if (m_PropCommDynamic.Tag != null && m_PropCommDynamic.Tag.CommUri != null)
                        m_PropCommDynamic.Tag.CommUri.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));
                    // Detaches the handlers in the reverse of the constructor's order before
                    // disposing the section this object created.
                    m_PropCommDynamic.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(member_PropertyChanged));
                    m_PropCommDynamic.Dispose();
                    m_PropCommDynamic = null;
                }

                // Disposes the cached member property as well, after detaching the three handlers
                // SelectedMember attached.
                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnSelectedMemberPropertyChanging));
                    m_oldProp.UnregisterOnUpdateProperty(new UpdatePropertyDelegate(OnSelectedMemberUpdateProperty));
                    m_oldProp.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSelectedPropertyChanged));

                    m_oldProp.Dispose();
                    m_oldProp = null;
                }
                // The view model is disposed only when it is a different object from root.
                if (_viewModel != null && !ReferenceEquals(_viewModel, root))
                {
                    _viewModel.Dispose();
                    _viewModel = null;
                }
            }

            base.Dispose(disposing);
         }

        #endregion
    }
}
