/*
 * Presents a one-dimensional tag array (Vector1Dim) as a property-grid object: a read-only name, a
 * communication URI property for dynamic vectors and, for root tags, a member tree. SelectedMember
 * turns the member picked in that tree into its own property object, caches it and reroutes its
 * change events to this object. Child and member notifications are re-raised through SetChanged
 * under this object's property names so the grid refreshes. Dispose removes the handlers added by
 * the constructor and by SelectedMember, then disposes the objects this class created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Editors;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Kernel.Tag;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;

namespace TagsEditor.PropertyObjects
{
	public class TPropertyTagArray1Dim : TProperty, ITPropertyWithMembers, ITagsSettings
	{
		protected PropReadOnly m_sTagName;

		/// <summary>
		/// Replaced by the constructor argument; passed to TView.getPropertyForTagObject when a
		/// member property is built.
		/// </summary>
		private bool isUdt = true;

		private PropCommDynamic m_DynURI;

		private TagViewModel m_Members;

		/// <summary>
		/// Display name of the member whose property is cached in m_oldProp; together they act as
		/// SelectedMember's cache key and value.
		/// </summary>
		protected string m_nOldSelectedItem = "";

		protected TProperty m_oldProp;

		protected Vector1Dim m_TagArray;

		[AttributeTooltip("PropertyGrid_Tag_Name")]
		[OrderAttribute(0)]
		[AttributeDisplayName("DisplayName_TagName")]
		[OrderCategory(CategoryIndex.Tag)]
		[AttributeCategory("Category_Tag")]
		[AttributeDescription("Description_TagName")]
		public virtual PropReadOnly TagName
		{
			get
			{
				return m_sTagName;
			}
			set
			{
				m_sTagName = value;
				base.SetChanged(nameof(TagName));
			}
		}

		[AttributeCategory("Category_Tag")]
		[OrderCategory(CategoryIndex.Tag)]
		[OrderAttribute(1)]
		public PropCommDynamic DynURI
		{
			get
			{
				return m_DynURI;
			}
			set
			{
				m_DynURI = value;
			}
		}

		[Browsable(false)]
		public TagViewModel Members => m_Members;

		[ExpandableObject]
		[AttributeCategory("Category_Tag")]
		[AttributeDisplayName("DisplayName_SelectedMember")]
		[AttributeDescription("Description_SelectedMember")]
		[OrderCategory(CategoryIndex.Tag)]
		[AttributeTooltip("PropertyGrid_Tag_SelectedMember")]
		public TProperty SelectedMember
		{
			// Without a tree selection, a TagViewModel named after the tag stands in, so the
			// lookup resolves against the array itself. The property is rebuilt only when nothing
			// is cached or the display name changed. For example, selecting "A" builds and caches
			// A's property; selecting "B" then unhooks A's handlers before building B's, so A
			// stops raising events here. If the lookup finds nothing, null is returned and the
			// cache is left unchanged.
			get
			{
				if (Members != null)
				{
					var member = Members.SelectedItem;
					if (member == null)
					{
						member = new TagViewModel(TagName.Text);
					}
					var selectedItem = GetSelectedItem(member.DisplayName, this.TagObject);
					if (m_oldProp == null || m_nOldSelectedItem != member.DisplayName)
					{
						TProperty tProperty = null;
						if (selectedItem != null)
						{
							if (m_oldProp != null)
							{
								m_oldProp.UnregisterOnPropertyChanged(OnMemberPropertyChanged);
								m_oldProp.UnregisterOnPropertyChanging(OnMemberPropertyChanging);
								m_oldProp.UnregisterOnUpdateProperty(OnMemberUpdateProperty);
							}
							tProperty = TView.getPropertyForTagObject(selectedItem, isUdt);
							if (tProperty != null)
							{
								tProperty.RegisterOnPropertyChanged(OnMemberPropertyChanged);
								tProperty.RegisterOnPropertyChanging(OnMemberPropertyChanging);
								tProperty.RegisterOnUpdateProperty(OnMemberUpdateProperty);
							}
							m_oldProp = tProperty;
							m_nOldSelectedItem = member.DisplayName;
						}
						return tProperty;
					}
					return m_oldProp;
				}
				return null;
			}
		}

		[Browsable(false)]
		public bool IsDataType
		{
			// Climbs GetParent to the topmost ancestor. With Version 0 the answer comes from
			// IsCreatingUdt; otherwise the ancestor counts as a data type when its upper-cased
			// name is a key in TagManager.UDTs.
			get
			{
				if (m_TagArray == null)
				{
					return false;
				}
				var atomicParent = m_TagArray.GetParent();
				while (atomicParent != null && atomicParent.GetParent() != null)
				{
					atomicParent = atomicParent.GetParent();
				}
				if (atomicParent == null)
				{
					return false;
				}
				if (atomicParent.Version == 0)
				{
					return atomicParent.IsCreatingUdt;
				}
				if (atomicParent.Name == null || TagManager.UDTs == null)
				{
					return false;
				}
				return TagManager.UDTs.ContainsKey(atomicParent.Name.ToUpper());
			}
		}

		public void SelectAlarmsSettings()
		{
			SetChanged("AlarmsSettings");
		}

		/// <summary>
		/// Forwards a member's pending change under the member's own property name.
		/// </summary>
		private void OnMemberPropertyChanging(object a, PropertyChangingEventArgs c)
		{
			SetChanging(c.PropertyName);
		}

		/// <summary>
		/// Any update inside the member marks this array as changed and reports this object, not
		/// the member, as updated.
		/// </summary>
		private void OnMemberUpdateProperty(TProperty a)
		{
			Changed = true;
			OnUpdateProperty(this);
		}

		[Browsable(false)]
		public ITypeString SampleTag => m_TagArray.getSample();

		/// <summary>
		/// The URI property is shown only for a non-UDT DynamicVector whose CommUri exists and
		/// names a server other than native. Members is built only for root tags; otherwise it
		/// stays null and SelectedMember returns null.
		/// </summary>
		public TPropertyTagArray1Dim(string sTagName, Vector1Dim tagArray, bool isUDT, bool isRootTag = true)
		{
			isUdt = isUDT;
			
			m_TagArray = tagArray;
			m_sTagName = new PropReadOnly();
			m_sTagName.Text = sTagName;

			m_DynURI = new PropCommDynamic(tagArray as DynamicVector);
			if (tagArray is DynamicVector
			    && !isUDT
			    && (((DynamicVector)tagArray).CommUri != null
			        && ((DynamicVector)tagArray).CommUri.Server != ServerType.native.ToString()))
			{
				this.m_DynURI.IsVisible = Visibility.Visible;
			}
			else
			{
				this.m_DynURI.IsVisible = Visibility.Collapsed;
			}
			
			if (this.m_DynURI.Tag != null)
			{
				this.m_DynURI.Tag.CommUri?.RegisterOnPropertyChanged(OnChildPropertyChanged);
				this.m_DynURI.Tag.RegisterOnPropertyChanged(OnChildPropertyChanged);
			}
			this.m_sTagName.RegisterOnPropertyChanged(OnChildPropertyChanged);
            m_DynURI.RegisterOnPropertyChanged(OnChildPropertyChanged);
			if(isRootTag) m_Members = this.UpdateComboViewItems(this.TagObject, OnChildPropertyChanged);
		}

		private void OnMemberPropertyChanged(object a, PropertyChangedEventArgs c)
		{
			// Alarm settings changes are re-raised alone; other names also refresh SelectedMember
			// so the expanded member redraws.
			if (c.PropertyName == "AlarmSettings")
			{
				SetChanged("AlarmSettings");
				return;
			}
			SetChanged("SelectedMember");
			SetChanged(c.PropertyName);
		}

		/// <summary>
		/// The sender decides the notification: the name object, a node of this member tree (which
		/// also marks the array changed), or the dynamic tag behind the URI.
		/// </summary>
		private void OnChildPropertyChanged(object a, PropertyChangedEventArgs c)
		{
			if (a == m_sTagName)
			{
				SetChanged("TagName");
				return;
			}
			if (a is TagViewModel && Members.Contains(a))
			{
				Changed = true;
				OnUpdateProperty(this);
				SetChanged("SelectedMember");
				return;
			}
			if (a == m_DynURI.Tag)
			{
				SetChanged("CommDynamic");
			}
		}

		[Browsable(false)]
		public override object TagObject => m_TagArray;

		[Browsable(false)]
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

		/// <summary>
		/// Returns null for an empty array. An ITag sample gives its AtomicName; a TagManager
		/// sample gives its first flat tag's name, trimmed to the second '/' segment, e.g.
		/// "Pool/Temp/x" becomes "Temp".
		/// </summary>
		public string GetAlarmsSettingsName()
		{
			if (this.m_TagArray != null && this.m_TagArray.Count > 0)
			{
				object sample = this.m_TagArray.getSample();
				ITag itag = sample as ITag;
				if (itag != null)
				{
					return itag.AtomicName;
				}
				TagManager tagManager = sample as TagManager;
				if (tagManager != null)
				{
					IList<ITag> flatTags = tagManager.FlatTags;
					if (flatTags.Count > 0)
					{
						string valueString = flatTags[0].Name.ValueString;
						if (valueString.Contains('/'))
						{
							valueString = valueString.Split('/', StringSplitOptions.None)[1];
						}
						return valueString;
					}
				}
			}
			return null;
		}

		public override Kernel.Messages.EditorReference GetEditorReference()
		{
			string poolName;
			// A parentless array is referenced with an empty pool name.
			if (this.m_TagArray.GetParent() != null)
			{
				poolName = this.m_TagArray.GetParent().Name;
			}
			else
			{
				poolName = "";
			}
			return new Kernel.Messages.TagEditorReference(poolName, this.m_TagArray.AtomicName, false);
		}

		/// <summary>
		/// Help page opened for this property object.
		/// </summary>
		public override string getIndex()
		{
			return "TagDimension.htm";
		}

		protected override void Dispose(bool disposing)
		{
			// Unhooks before disposing so the disposed children can no longer call back into this
			// object.
			if (!this._disposed && disposing)
			{
				if (this.m_sTagName != null)
				{
					this.m_sTagName.UnregisterOnPropertyChanging(OnMemberPropertyChanging);
					this.m_sTagName.UnregisterOnPropertyChanged(OnChildPropertyChanged);
					this.m_sTagName.Dispose();
					this.m_sTagName = null;
				}
				if (this.m_DynURI != null)
				{
					if (this.m_DynURI.Tag != null)
					{
						this.m_DynURI.Tag.CommUri?.UnregisterOnPropertyChanged(OnChildPropertyChanged);
						this.m_DynURI.Tag.UnregisterOnPropertyChanged(OnChildPropertyChanged);
					}
                    m_DynURI.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                    m_DynURI.Dispose();
					this.m_DynURI = null;
				}
				if (this.m_oldProp != null)
				{
					this.m_oldProp.UnregisterOnPropertyChanged(OnMemberPropertyChanged);
					this.m_oldProp.UnregisterOnPropertyChanging(OnMemberPropertyChanging);
					this.m_oldProp.UnregisterOnUpdateProperty(OnMemberUpdateProperty);
					this.m_oldProp.Dispose();
					this.m_oldProp = null;
				}
				// A member tree that is also the root is left undisposed here.
				if (this.m_Members != null && this.m_Members != this.root)
				{
					this.m_Members.Dispose();
					this.m_Members = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
