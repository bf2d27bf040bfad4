/*
 * A graphic property that holds an ordered list of tag/value pairs, serialized by data contract,
 * and reports edits through the base container's SetChanging/SetChanged. SetChanging is skipped
 * while InUndoRedo is set. SetNotificationChanges must be called to hook the collection and its
 * current items; items added later are hooked in Items_CollectionChanged. ValidateEmptyItem keeps
 * a blank last row for editing. UpdateItems, SetValue, CloneItems and Clone copy pairs into new
 * TagToSet objects rather than sharing them. CompareTo only returns 0 for the same set of pairs
 * and 1 otherwise.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
	[DataContract(Name = "GSetTags", Namespace = "Graphics.Objects.Properties")]
	[KnownType(typeof(LogicalExpr))]
	public class GSetTags : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
	{
		#region Properties


		[Browsable(false)]
		[DataMember(Name = "TagsAndValues")]
		private PHIObservableCollectionWpf<TagToSet> _tagsAndValues;
		/// <summary>
		/// Assigning a new collection does not move the item or collection handlers to it, so
		/// SetNotificationChanges has to run again afterwards. SetChanged is raised even during
		/// undo/redo.
		/// </summary>
		public PHIObservableCollectionWpf<TagToSet> TagsAndValues
		{
			get
			{
				return this._tagsAndValues;
			}
			set
			{
				if (_tagsAndValues != value)
				{
					if (!InUndoRedo)
						SetChanging("TagsAndValues");
					_tagsAndValues = value;
					SetChanged("TagsAndValues");
				}
			}
		}


		#endregion

		#region Construction
		public GSetTags()
		{
			_tagsAndValues = new PHIObservableCollectionWpf<TagToSet>();
			m_bIsCommonPropertyEqual = true;

			if (TagsAndValues == null)
			{
				TagsAndValues = new PHIObservableCollectionWpf<TagToSet>();
			}
				SetChanged("TagsAndValues");

		}

		/// <summary>
		/// Changes to the returned copy or its items do not touch this instance.
		/// </summary>
		public PHIObservableCollectionWpf<TagToSet> CloneItems()
		{
			//A deep copy is needed here, the list itself and the items
			PHIObservableCollectionWpf<TagToSet> mItems = new PHIObservableCollectionWpf<TagToSet>();
			foreach (TagToSet item in TagsAndValues)
				mItems.Add(new TagToSet(item.Tag, item.Value));

			return mItems;
		}

		public void UpdateItems(PHIObservableCollectionWpf<TagToSet> newItems)
		{
			// The clear happens before InUndoRedo is raised, so removing the old items still goes
			// through the normal change path; only the additions below skip SetChanging.
			TagsAndValues.Clear();

			// The prior flag is restored afterwards so a caller already inside undo/redo keeps its
			// state.
			bool bChange = this.InUndoRedo;

			//Creates no undo register
			this.InUndoRedo = true;

			foreach (TagToSet item in newItems)
			{
				TagsAndValues.Add(new TagToSet(item.Tag, item.Value));
			}

			this.InUndoRedo = bChange;
		}

		public void ValidateEmptyItem()
		{
			if (this._tagsAndValues == null)
				return;

			bool bChange = this.InUndoRedo;
			// Stops Items_CollectionChanged from raising SetChanged for the blank row added below.
			isValidating = true;

			//Creates no undo register
			this.InUndoRedo = true;

			// A row is added when the list is empty or when the last row has a Tag or a Value. For
			// example, a last row of ("T1", "") gets a blank row after it, but a last row of ("",
			// "") does not, so only one blank row stays at the end.
			bool addItem;
			if (_tagsAndValues.Count == 0)
				addItem = true;
			else
			{
				if (!String.IsNullOrEmpty(this._tagsAndValues.Last().Tag))
					addItem = true;
				else
					addItem = !String.IsNullOrEmpty(this._tagsAndValues.Last().Value);
			}

			if (addItem)
				this._tagsAndValues.Add(new TagToSet());

			isValidating = false;
			this.InUndoRedo = bChange;
		}

		#endregion

		#region INotifyChange Members

		/// <summary>
		/// Edits inside an item are reported under "Items", not "TagsAndValues".
		/// </summary>
		void Items_PropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (!this.InUndoRedo)
			{
				SetChanging("Items");
			}
		}
		void Items_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SetChanged("Items");
		}

		void Items_CollectionChanging(object sender, PropertyChangingEventArgs e)
		{
			if (!this.InUndoRedo)
				this.SetChanging("TagsAndValues");
		}

		bool isValidating = false;
		void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!isValidating)
				this.SetChanged("TagsAndValues");

			//Register property changing and changed for new items
			if (e.Action.Equals(NotifyCollectionChangedAction.Add))
			{
				// Only NewItems[0] gets the item handlers.
				if (e.NewItems.Count > 0)
				{
					TagToSet item = e.NewItems[0] as TagToSet;
					if (item != null)
					{
						item.RegisterOnPropertyChanged(Items_PropertyChanged);
						item.RegisterOnPropertyChanging(Items_PropertyChanging);
					}
				}
			}
		}
		/// <summary>
		/// Given a GAlarmItem, only that item is hooked. Otherwise every current TagToSet is
		/// hooked, but unlike SetNotificationChanges the collection events are not.
		/// </summary>
		public void SetItemsNotificationChanges(GAlarmItem item = null)
		{
			if (item != null)
			{
				item.RegisterOnPropertyChanging(Items_PropertyChanging);
				item.RegisterOnPropertyChanged(Items_PropertyChanged);
			}
			else
			{
				foreach (TagToSet obj in this.TagsAndValues)
				{
					obj.RegisterOnPropertyChanged(Items_PropertyChanged);
					obj.RegisterOnPropertyChanging(Items_PropertyChanging);
				}
			}
		}
		public void SetNotificationChanges()
		{
			foreach (TagToSet obj in this.TagsAndValues)
			{
				obj.RegisterOnPropertyChanged(Items_PropertyChanged);
				obj.RegisterOnPropertyChanging(Items_PropertyChanging);
			}

			this.TagsAndValues.RegisterOnCollectionChanged(Items_CollectionChanged);
			this.TagsAndValues.RegisterOnPropertyChanging(Items_CollectionChanging);
		}
		#endregion INotifyChange Members

		#region ICloneable Members

		/// <summary>
		/// The clone's IsCommonPropertyEqual comes from its constructor, and the clone has no
		/// handlers until SetNotificationChanges is called on it.
		/// </summary>
		public object Clone()
		{
			//Class cloning
			var oNewProperty = new GSetTags();

			//Collection of parameters cloning
			var obsParams = new PHIObservableCollectionWpf<TagToSet>();
			foreach (TagToSet obj in this.TagsAndValues)
				obsParams.Add(new TagToSet(obj.Tag, obj.Value));

			// Assigns the container to the new property
			oNewProperty.TagsAndValues = obsParams;

			return oNewProperty;
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// Pairs are matched as Tag + Value strings, so ("AB","C") equals ("A","BC"). Duplicates
		/// are not counted: this [x, y] against other [x, x] gives 0. Null or non-GSetTags input
		/// gives 1.
		/// </summary>
		public int CompareTo(Object obj)
		{
			var oElement = obj as GSetTags;
			if (oElement != null)
			{
				if (this.TagsAndValues.Count == oElement.TagsAndValues.Count)
				{
					bool bEqual = true;

					List<string> li = new List<string>();
					foreach (TagToSet item in this.TagsAndValues)
					{
						li.Add(item.Tag + item.Value);
					}

					foreach (TagToSet toFind in oElement.TagsAndValues)
					{
						if (!li.Contains(toFind.Tag + toFind.Value))
						{
							bEqual = false;
							break;
						}
					}
					if (bEqual)
					{
						return 0;
					}
				}
			}
			return 1;
		}

		#endregion


		#region IGraphicProperty Members

		/// <summary>
		/// propertyName is ignored, and values that are not GSetTags change nothing.
		/// </summary>
		public void SetValue(Object newValue, string propertyName)
		{
			var obsParams = newValue as GSetTags;
			if (obsParams != null)
			{
				UpdateItems(obsParams.TagsAndValues);
				SetChanged("TagsAndValues");
			}
		}

		#endregion

		#region Class implementation

		[Browsable(false)]
		public bool IsCommonPropertyEqual
		{
			get { return m_bIsCommonPropertyEqual; }
			set
			{
				if (m_bIsCommonPropertyEqual != value)
				{
					m_bIsCommonPropertyEqual = value;
					this.SetChanged("IsCommonPropertyEqual");
				}
			}
		}

		public virtual void CloneValidationEvents(object oTargetObject)
		{
		}

		private bool m_bIsCommonPropertyEqual = true;

		#endregion

		#region IValidator Members

		[Browsable(false)]
		public bool HasError { get { return false; } }
		/// <summary>
		/// No checks are made; every value passes and HasError is always false.
		/// </summary>
		public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
		{
			return true;
		}

		#endregion

		#region ITooltip Members

		public string TooltipGSetTags
		{
			get
			{
				// Returns null when the project settings turn tooltips off, so no tooltip is
				// shown.
				if (!ProjectSettings.ProjectSettingsHandler.ShowTooltip)
				{
					return null;
				}
				return StringTable.PropertyGrid_SetTags;
			}
		}
		public void UpdateTooltip()
		{
			SetChanged("TooltipName");
		}
		#endregion
	}
}
