using System;
using System.ComponentModel;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using Kernel.Tag;

namespace Editors.Controls.Driver
{
	public class TagsGridABItem : IDriverItem, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable
	{
		protected string _tag;

		protected string _address;

		protected int _tagTypeIndex;

		protected int _simulationTypeIndex;

		protected string _item;

		/// <summary>
		/// Stores the 1 level older tag name when the renaming of a group of tags occours.
		/// 
		/// Warn the connections after that the tags changed names. The validation of the logical
		/// block is made based in that.
		/// </summary>
		private string _oldTag;

		protected bool _inUndoRedo;

		protected bool _isABLegacy;

		protected string _quantity;

		public event PropertyChangingEventHandler PropertyChanging;

		protected void SetChanging(string prop)
		{
			if (this.PropertyChanging == null)
			{
				return;
			}
			PropertyChanging(this, new PropertyChangingEventArgs(prop));
		}

		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			// Here we can't allow the validation process to register. This only has to happen
			// when runtime
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			else
			{
				// Handlers with the same method are removed first, so repeated registration leaves
				// the handler attached only once. Matching is by method alone, so a handler with
				// the same method on another target is removed too.
				this.UnregisterOnPropertyChanging(handler);
				this.PropertyChanging += handler;
			}
		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (this.PropertyChanging != null)
			{
				foreach (Delegate d in this.PropertyChanging.GetInvocationList())
				{
					if (d.Method == handler.Method)
					{
						this.PropertyChanging -= (PropertyChangingEventHandler) d;
					}
				}
			}
		}

		/// <summary>
		/// Stores the 1 level older tag name when the renaming of a group of tags occours.
		/// 
		/// Warn the connections after that the tags changed names. The validation of the logical
		/// block is made based in that.
		/// </summary>
		public string OldTag
		{
			get { return _oldTag; }
			set { _oldTag = value; }
		}

		public bool InUndoRedo
		{
			get
			{
				return _inUndoRedo;
			}
			set
			{
				_inUndoRedo = value;
			}
		}

		public TagsGridABItem()
		{
		}

		public TagsGridABItem(string commURI, string tagName)
		{
			// Fields are filled directly rather than through the setters, so building a row from a
			// stored connection raises no change events.
			IDriverABURI uri = new DriverABURI(commURI);
			_simulationTypeIndex = uri.SimulationTypeIndex;
			_tag = tagName;
			_item = uri.Item;
			_address = uri.Address;
			_tagTypeIndex = uri.TagTypeIndex;
			_isABLegacy = uri.IsABLegacy;
			_quantity = uri.Quantity;
		}

		public string Tag
		{
			get
			{
				if (_tag == null)
				{
					return "";
				}
				return _tag;
			}
			set
			{
				// A leading "@" is dropped before comparing, so setting "@Pump1" on a tag named
				// "Pump1" counts as no change and raises no events.
				if (value.StartsWith("@"))
					value = value.Substring(1);
				if (_tag != value)
				{
					// During undo or redo no Changing event is raised, so replaying a step is not
					// recorded again as a new undo step. Changed still fires so the grid
					// refreshes.
					if (!_inUndoRedo)
					{
						this.SetChanging("Tag");
						// Only the first rename keeps the previous name. After renaming A to B and
						// then to C, OldTag stays A until something clears it.
						if (string.IsNullOrEmpty(this._oldTag))
						{
							_oldTag = _tag;
						}
					}
					this._tag = value;
					this.SetChanged("Tag");
				}
			}
		}

		public string Address
		{
			get
			{
				if (_address == null)
				{
					return "";
				}
				return _address;
			}
			set
			{
				if (_address != value)
				{
					if (!_inUndoRedo)
					{
						this.SetChanging("Address");
					}
					_address = value;
					this.SetChanged("Address");
				}
			}
		}

		public int TagTypeIndex
		{
			get
			{
				return _tagTypeIndex;
			}
			set
			{
				if (_tagTypeIndex != value)
				{
					if (!_inUndoRedo)
					{
						this.SetChanging("TagTypeIndex");
					}
					_tagTypeIndex = value;
					this.SetChanged("TagTypeIndex");
				}
			}
		}

		public bool IsArray
		{
			get
			{
				// An address whose trimmed end is "]" counts as an array, e.g. "Data[10] " gives
				// true.
				return this.Address.TrimEnd().EndsWith("]");
			}
		}

		public int SimulationTypeIndex
		{
			get
			{
				return _simulationTypeIndex;
			}
			set
			{
				if (_simulationTypeIndex != value)
				{
					if (!_inUndoRedo)
					{
						this.SetChanging("SimulationTypeIndex");
					}
					_simulationTypeIndex = value;
					this.SetChanged("SimulationTypeIndex");
				}
			}
		}
		public bool IsABLegacy
		{
			get
			{
				return this._isABLegacy;
			}
			set
			{
				if (this._isABLegacy == value)
				{
					return;
				}
				this._isABLegacy = value;
			}
		}

		public string Quantity
		{
			get
			{
				// An empty or null count reads as "1", so comparisons against the stored setup see
				// "1", not an empty string.
				if (string.IsNullOrEmpty(this._quantity)) return "1";
				return this._quantity;
			}
			set
			{
				if (this._quantity != value)
				{
					int i;
					// A quantity that does not parse as an integer is dropped silently: no events
					// are raised and the previous value stays.
					if (!Int32.TryParse(value, out i))
						return;
					if (!this._inUndoRedo)
					{
						this.SetChanging("Quantity");
					}
					this._quantity = value;
					this.SetChanged("Quantity");
				}
			}
		}

		public string Item
		{
			get
			{
				return _item;
			}
			set
			{
				if (_item != value)
				{
					if (!_inUndoRedo)
					{
						this.SetChanging("Item");
					}
					_item = value;
					this.SetChanged("Item");
				}
			}
		}

		#region ICloneable Members
		public object Clone()
		{
			// The setters run on a fresh object with no handlers, so no events are raised. The Tag
			// setter stores null as OldTag, which the OldTag assignment after it then overwrites.
			return new Editors.Controls.Driver.TagsGridABItem() { Tag = this.Tag, Address = this.Address, TagTypeIndex = this.TagTypeIndex, SimulationTypeIndex = this.SimulationTypeIndex, IsABLegacy = this.IsABLegacy, Quantity = this.Quantity, Item = this.Item, OldTag = this.OldTag };
		}
		#endregion

		#region IChangeInfo Members
		/// <summary>
		/// Returns true at the first field that differs from the stored connection string. The tag
		/// name and Item are not compared.
		/// </summary>
		public bool hasChangeConfig(ITag tag)
		{
			DriverABURI commURI = new DriverABURI(tag.Comm.ValueString);
			{
				int tagTypeIndex = commURI.SimulationTypeIndex;
				if (!tagTypeIndex.Equals(this.SimulationTypeIndex))
				{
					return true;
				}
			}
			{
				int tagTypeIndex = commURI.TagTypeIndex;
				if (!tagTypeIndex.Equals(this.TagTypeIndex))
				{
					return true;
				}
			}
			{
				if (!commURI.Address.Equals(this.Address))
				{
					return true;
				}
			}
			{
				if (!commURI.Quantity.Equals(this.Quantity))
				{
					return true;
				}
			}
			{
				bool isABLegacy = commURI.IsABLegacy;
				if (!isABLegacy.Equals(this.IsABLegacy))
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Compares to memebers of a datagrid.
		/// It verifies if the addess and the tag type are the same.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		/// <returns>true if the tags are the same, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			TagsGridABItem tag = obj as TagsGridABItem;
			if (tag == null)
			{
				return false;
			}

			int tagType = this.TagTypeIndex;
			if (!tagType.Equals(tag.TagTypeIndex))
			{
				return false;
			}

			tagType = this.SimulationTypeIndex;
			if (!tagType.Equals(tag.SimulationTypeIndex))
			{
				return false;
			}

			if (!this.Address.Equals(tag.Address))
			{
				return false;
			}

			return this.Quantity.Equals(tag.Quantity);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void SetChanged(string prop)
		{
			if (this.PropertyChanged == null)
			{
				return;
			}
			PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}

		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// Here we can't allow the validation process to register. This only has to happen
			// when runtime
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}

			if (this.PropertyChanged == null)
			{
				this.PropertyChanged += handler;
			}
			else
			{
				// Handlers with the same method are detached before adding, so a handler is
				// attached at most once. As with PropertyChanging, the match is by method only.
				this.UnregisterOnPropertyChanged(handler);
				this.PropertyChanged += handler;
			}
		}

		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (this.PropertyChanged != null)
			{
				foreach (Delegate d in this.PropertyChanged.GetInvocationList())
					if (d.Method == handler.Method)
					{
						this.PropertyChanged -= (PropertyChangedEventHandler)d;
					}
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			//SuppressFinalize to
			//take this object off the finalization queue
			//and prevent finalization code for this object
			//from executing a second time.
			GC.SuppressFinalize(this);
		}

		bool _disposed;

		protected virtual void Dispose(bool disposing)
		{
			// A second call does nothing, and the fields are cleared only when called from
			// Dispose().
			if (!_disposed)
			{
				if (disposing)
				{
					// Dispose all managed resources.
					_tag = null;
					_address = null;

					_disposed = true;
				}
			}
			// Base class has no dispose
		}

		#endregion
	}
}
