/*
 * Describes one serializable data grid column: its name, tag, header, width, alignment, visibility
 * and date settings. Each setter reports its change to the base container, and it skips that
 * report when the new value equals the old one. The column does not store its grid type, screen
 * tag map or graphics-editor flag. It asks host callbacks, attached through three events, for them
 * each time, and falls back to 0, null and false when no callback is attached. The Register
 * methods first remove a subscription with the same target and method, so registering again does
 * not stack duplicates.
 */
using ConfigSuite.RuntimeConfiguration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using Kernel.Tag;
namespace Editors.PropertyObjects
{
	[DataContract(Name = "DataGridColumn", Namespace = "Editors.PropertyObjects")]
	public partial class DataGridColumn : AbstractPropertyContainer, ICloneable, IComparable, IDisposable
	{
		[DataMember(Name = "Name")]
		private string name;

		[DataMember(Name = "Tag")]
		private string tag = string.Empty;

		[DataMember(Name = "Header")]
		private string header;

		[DataMember(Name = "Width")]
		private int width;

		[DataMember(Name = "IsDateTime")]
		private bool isDateTime;

		[DataMember(Name = "HideColumn")]
		private bool hideColumn;

		[DataMember(Name = "TypeColumn")]
		private int typeColumn;

		[DataMember(Name = "CellAlign")]
		private int cellAlign;

		/// <summary>
		/// Field initializers like this one and the tag default apply only to instances built in
		/// code, because DataContractSerializer does not run constructors or initializers when it
		/// deserializes.
		/// </summary>
		[DataMember(Name = "HeaderAlign")]
		private int headerAlign = 1;

		[DataMember(Name = "DateColumn")]
		private string dateColumn;

		/// <summary>
		/// This field and the callback fields below have no DataMember attribute, so a deserialized
		/// column starts with them null and its callbacks must be registered again.
		/// </summary>
		private string originalHeader;

		private string tagType;

		private GetDatagridType getDatagridType;

		private GetScreenTags getScreenTagsEvent;

		private CheckIsGraphicsEditor checkIsGraphicsEditor;

		/// <summary>
		/// Assigns the fields directly, so building a column raises no SetChanging or SetChanged
		/// notifications.
		/// </summary>
		public DataGridColumn(string name, string header, string tag, int width, bool isDateTime = false, bool hideColumn = false, int typeColumn = 0, string dateColumn = "", int headerAlign = 1, int cellAlign = 0)
		{
			this.name = name;
			this.header = header;
			this.tag = tag;
			this.width = width;
			this.isDateTime = isDateTime;
			this.hideColumn = hideColumn;
			this.typeColumn = typeColumn;
			this.dateColumn = dateColumn;
			this.headerAlign = headerAlign;
			this.cellAlign = cellAlign;
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// Equal values return at once, so no notification is raised. SetChanging runs only
				// outside undo/redo replay, while SetChanged runs in both cases; the setters below
				// follow the same pattern.
				if (name != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("Name");
					}
					name = value;
					SetChanged("Name");
				}
			}
		}

		public string Tag
		{
			get
			{
				return tag;
			}
			set
			{
				if (tag != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("Tag");
					}
					tag = value;
					SetChanged("Tag");
				}
			}
		}

		public string Header
		{
			get
			{
				return header;
			}
			set
			{
				if (header != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("Header");
					}
					header = value;
					SetChanged("Header");
				}
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				if (width != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("Width");
					}
					width = value;
					SetChanged("Width");
				}
			}
		}

		public bool IsDateTime
		{
			get
			{
				return isDateTime;
			}
			set
			{
				// Unlike the other setters, this one has no equality check and never calls
				// SetChanging, so assigning the same value still raises SetChanged.
				isDateTime = value;
				SetChanged("IsDateTime");
			}
		}

		[Browsable(false)]
		public string HistoryTagType
		{
			get
			{
				// Date-time columns never report a tag type.
				if (isDateTime)
				{
					return null;
				}
				// An empty tag returns whatever is cached, which is null unless a lookup already
				// ran. The first TagManager result is cached and reused, and nothing in this class
				// clears it, even if Tag changes later.
				if (string.IsNullOrEmpty(Tag) || tagType != null)
				{
					return tagType;
				}
				tagType = TagManager.GetTagType(Tag, false);
				return tagType;
			}
		}

		public bool HideColumn
		{
			get
			{
				return hideColumn;
			}
			set
			{
				if (hideColumn != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("HideColumn");
					}
					hideColumn = value;
					SetChanged("HideColumn");
				}
			}
		}

		public string HideRow
		{
			get
			{
				// Types 0 and 4 both give "4", and every other type gives "3". With no grid-type
				// callback, Type is 0, so the result is "4".
				if (Type == 0)
				{
					return "4";
				}
				if (Type == 4)
				{
					return "4";
				}
				return "3";
			}
		}

		public int TypeColumn
		{
			get
			{
				// The stored value is returned only for grid type 4 or at runtime. For example, at
				// design time with no callback Type is 0, so this returns -1 even if typeColumn
				// holds 2.
				if (Type != 4)
				{
					if (!Program.IsRuntime)
					{
						return -1;
					}
					return typeColumn;
				}
				return typeColumn;
			}
			set
			{
				if (typeColumn != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("TypeColumn");
					}
					typeColumn = value;
					SetChanged("TypeColumn");
				}
			}
		}

		public string DateColumn
		{
			get
			{
				return dateColumn;
			}
			set
			{
				if (dateColumn != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("DateColumn");
					}
					dateColumn = value;
					SetChanged("DateColumn");
				}
			}
		}

		public int Type
		{
			get
			{
				// With several subscribers, invoking the multicast delegate returns the last
				// handler's result.
				if (getDatagridType != null)
				{
					return getDatagridType();
				}
				return 0;
			}
		}

		public string OriginalHeader
		{
			get
			{
				// Falls back to the live header until a value is assigned. The value is not
				// serialized, so after deserialization it reads as the header again.
				if (originalHeader != null)
				{
					return originalHeader;
				}
				return header;
			}
			set
			{
				originalHeader = value;
			}
		}

		public int CellAlign
		{
			get
			{
				return cellAlign;
			}
			set
			{
				if (cellAlign != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("CellAlign");
					}
					cellAlign = value;
					SetChanged("CellAlign");
				}
			}
		}

		public int HeaderAlign
		{
			get
			{
				return headerAlign;
			}
			set
			{
				if (headerAlign != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("HeaderAlign");
					}
					headerAlign = value;
					SetChanged("HeaderAlign");
				}
			}
		}

		public bool IsGraphicsEditor
		{
			get
			{
				if (checkIsGraphicsEditor != null)
				{
					return checkIsGraphicsEditor();
				}
				return false;
			}
		}

		public event GetDatagridType GetDatagridTypeEvent
		{
			add
			{
				// A lock-free add. It combines the delegate read last with the new handler and
				// retries the compare-exchange if another thread replaced the field in between.
				// The remove accessor and the other two events use the same loop.
				GetDatagridType getDatagridType = this.getDatagridType;
				GetDatagridType getDatagridType2;
				do
				{
					getDatagridType2 = getDatagridType;
					getDatagridType = Interlocked.CompareExchange(ref this.getDatagridType, (GetDatagridType)Delegate.Combine(getDatagridType2, value), getDatagridType2);
				}
				while ((object)getDatagridType != getDatagridType2);
			}
			remove
			{
				GetDatagridType getDatagridType = this.getDatagridType;
				GetDatagridType getDatagridType2;
				do
				{
					getDatagridType2 = getDatagridType;
					getDatagridType = Interlocked.CompareExchange(ref this.getDatagridType, (GetDatagridType)Delegate.Remove(getDatagridType2, value), getDatagridType2);
				}
				while ((object)getDatagridType != getDatagridType2);
			}
		}

		public void RegisterGetDatagridTypeEvent(GetDatagridType handler)
		{
			// Removing a matching handler first means repeated registration leaves at most one
			// copy of the same target and method.
			if (getDatagridType != null)
			{
				UnregisterGetDatagridTypeEvent(handler);
			}
			GetDatagridTypeEvent += handler;
		}

		public void UnregisterGetDatagridTypeEvent(GetDatagridType handler)
		{
			if (getDatagridType == null)
			{
				return;
			}
			// Matches by Target and Method instead of delegate identity, so a newly created
			// delegate for the same instance method still removes the stored one. Every matching
			// entry is removed, not just the first.
			Delegate[] invocationList = getDatagridType.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				Delegate @delegate = invocationList[i];
				if (@delegate.Target == handler.Target && @delegate.Method == handler.Method)
				{
					GetDatagridTypeEvent -= (GetDatagridType)@delegate;
				}
			}
		}

		public event GetScreenTags GetScreenTagsEvent
		{
			add
			{
				GetScreenTags getScreenTags = getScreenTagsEvent;
				GetScreenTags getScreenTags2;
				do
				{
					getScreenTags2 = getScreenTags;
					getScreenTags = Interlocked.CompareExchange(ref getScreenTagsEvent, (GetScreenTags)Delegate.Combine(getScreenTags2, value), getScreenTags2);
				}
				while ((object)getScreenTags != getScreenTags2);
			}
			remove
			{
				GetScreenTags getScreenTags = getScreenTagsEvent;
				GetScreenTags getScreenTags2;
				do
				{
					getScreenTags2 = getScreenTags;
					getScreenTags = Interlocked.CompareExchange(ref getScreenTagsEvent, (GetScreenTags)Delegate.Remove(getScreenTags2, value), getScreenTags2);
				}
				while ((object)getScreenTags != getScreenTags2);
			}
		}

		public void RegisterGetScreenTagsEvent(GetScreenTags handler)
		{
			if (getScreenTagsEvent != null)
			{
				UnregisterGetScreenTagsEvent(handler);
			}
			GetScreenTagsEvent += handler;
		}

		public void UnregisterGetScreenTagsEvent(GetScreenTags handler)
		{
			Delegate[] invocationList;
			if (this.getScreenTagsEvent != null)
			{
				invocationList = this.getScreenTagsEvent.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate @delegate = invocationList[i];
					if (@delegate.Target == handler.Target && @delegate.Method == handler.Method)
					{
						GetScreenTagsEvent -= (GetScreenTags)@delegate;
					}
				}
			}
		}

		/// <summary>
		/// Returns null when no provider is attached. Callers must handle that case as distinct
		/// from an empty dictionary.
		/// </summary>
		public Dictionary<string, string> GetScreenTagDictionary()
		{
			if (getScreenTagsEvent != null)
			{
				// With several providers, only the dictionary from the last one in the invocation
				// list is returned.
				return getScreenTagsEvent();
			}
			return null;
		}

		public event CheckIsGraphicsEditor CheckIsGraphicsEditorEvent
		{
			add
			{
				CheckIsGraphicsEditor checkIsGraphicsEditor = this.checkIsGraphicsEditor;
				CheckIsGraphicsEditor checkIsGraphicsEditor2;
				do
				{
					checkIsGraphicsEditor2 = checkIsGraphicsEditor;
					checkIsGraphicsEditor = Interlocked.CompareExchange(ref this.checkIsGraphicsEditor, (CheckIsGraphicsEditor)Delegate.Combine(checkIsGraphicsEditor2, value), checkIsGraphicsEditor2);
				}
				while ((object)checkIsGraphicsEditor != checkIsGraphicsEditor2);
			}
			remove
			{
				CheckIsGraphicsEditor checkIsGraphicsEditor = this.checkIsGraphicsEditor;
				CheckIsGraphicsEditor checkIsGraphicsEditor2;
				do
				{
					checkIsGraphicsEditor2 = checkIsGraphicsEditor;
					checkIsGraphicsEditor = Interlocked.CompareExchange(ref this.checkIsGraphicsEditor, (CheckIsGraphicsEditor)Delegate.Remove(checkIsGraphicsEditor2, value), checkIsGraphicsEditor2);
				}
				while ((object)checkIsGraphicsEditor != checkIsGraphicsEditor2);
			}
		}

		/// <summary>
		/// Same replace-then-add rule as the other Register methods. A static method handler has a
		/// null Target and matches any other static registration of the same method.
		/// </summary>
		public void RegisterCheckIsGraphicsEditor(CheckIsGraphicsEditor handler)
		{
			if (checkIsGraphicsEditor != null)
			{
				UnregisterCheckIsGraphicsEditor(handler);
			}
			CheckIsGraphicsEditorEvent += handler;
		}

		public void UnregisterCheckIsGraphicsEditor(CheckIsGraphicsEditor handler)
		{
			if (checkIsGraphicsEditor == null)
			{
				return;
			}
			Delegate[] invocationList = checkIsGraphicsEditor.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				Delegate @delegate = invocationList[i];
				if (@delegate.Target == handler.Target && @delegate.Method == handler.Method)
				{
					CheckIsGraphicsEditorEvent -= (CheckIsGraphicsEditor)@delegate;
				}
			}
		}

		public object Clone()
		{
			// Copies through the getters, so at design time a non-type-4 column clones with
			// TypeColumn -1. Registered callbacks and OriginalHeader are not copied.
			return new DataGridColumn(Name, Header, Tag, Width, IsDateTime, HideColumn, TypeColumn, DateColumn, HeaderAlign, CellAlign);
		}

		/// <summary>
		/// Works only as an equality test: it returns 0 when the fields below match and 1
		/// otherwise, never a negative value. TypeColumn and DateColumn are not compared.
		/// </summary>
		public int CompareTo(object obj)
		{
			DataGridColumn obj2 = obj as DataGridColumn;
			if (obj2 == null)
			{
				return 1;
			}
			// Object.Equals boxes the int and bool values and compares them by value, and it
			// treats two null strings as equal.
			if (Object.Equals(obj2.Name, Name) && Object.Equals(obj2.Tag, Tag) && Object.Equals(obj2.Header, Header) && Object.Equals(obj2.Width, Width) && Object.Equals(obj2.IsDateTime, IsDateTime) && Object.Equals(obj2.HideColumn, HideColumn) && Object.Equals(obj2.CellAlign, CellAlign) && Object.Equals(obj2.HeaderAlign, HeaderAlign))
			{
				return 0;
			}
			return 1;
		}

		protected override void Dispose(bool disposing)
		{
			// Repeated calls do nothing once _disposed is set. Only name and header are cleared,
			// and only on an explicit dispose. The base cleanup runs before the flag is set.
			if (!_disposed)
			{
				if (disposing)
				{
					name = null;
					header = null;
				}
				base.Dispose(disposing);
				_disposed = true;
			}
		}
	}
}
