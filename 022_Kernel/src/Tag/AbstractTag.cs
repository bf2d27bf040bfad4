/*
 * Holds the common state of a tag as a set of typed properties, each stored under a fixed byte key
 * in two parallel lists: indexHelper holds the keys and properties holds the property at the same
 * position. Init builds these properties or reuses ones read from data, and both the constructors
 * and the Deserialized hook call it, so a tag is usable after creation or after loading. Named
 * fields point at the same property objects, and the getters, Clone, CopyProperties and Dispose
 * work through them. GetParams and SetParams turn the editable settings into a delimited row and
 * back. A cached CommURI splits the comm string into server, group and item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ComponentModel;

using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Internationalization;

using Kernel.Helpers;
using Kernel.Alarm;
using Kernel.Messages;

using ProtoBuf;

namespace Kernel.Tag
{
	[DataContract(Name = "Tag", Namespace = "Kernel.Tag")]
	[ProtoInclude(1003, typeof(TagBool))]
	[ProtoInclude(1004, typeof(TagDateTime))]
	[ProtoInclude(1005, typeof(TagNumeric))]
	// tag da Comm5TLK
	[ProtoInclude(1006, typeof(Comm5TLK.TagTLX))]
	public abstract partial class AbstractTag : AbstractTypeString, ITag
	{
		/// <summary>
		/// Serialized property. When read from data, Init keeps it only if its Type matches the
		/// type Init expects; otherwise Init puts a fresh TagProperty in its place.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DataMember(Name = "Description", Order = 2)]
		private TagProperty description;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DataMember(Name = "RetentiveValue", Order = 3)]
		private TagProperty retentiveValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DataMember(Name = "CommURI", Order = 8)]
		private TagProperty comm;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DataMember(Name = "InitialValue", Order = 9)]
		private TagProperty initialValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DataMember(Name = "OpcAccess", Order = 10)]
		private TagProperty opcAccess;		

		[DataMember(Name = "IsAlarmEnabled", Order = 31)]
		private Boolean isAlarmEnabled;

		/// <summary>
		/// This field is stored under its own data member name, separate from isAlarmEnabled.
		/// </summary>
		[DataMember(Name = "IsViewerTag", Order = 32)]
		private Boolean isViewerTag;

		/// <summary>
		/// Byte keys of the entries in properties, kept position for position, so indexHelper[i] is
		/// the key of properties[i]. Every add and remove below changes both lists together to keep
		/// them aligned.
		/// </summary>
		private List<Byte> indexHelper = null;

		private List<ITagProperty> properties = null;

		/// <summary>
		/// Not serialized: Init builds a new TagNameProperty every time it runs fully.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TagNameProperty name;

		/// <summary>
		/// Value, timestamp and quality have no DataMember, so after loading they come only from
		/// Init and start from the initial value, the current time and quality 192.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TagProperty value;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TagProperty timestamp;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TagProperty quality;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DataMember(Name = "ValueOnBadQuality", Order = 33)]
		private TagProperty valueOnBadQuality;

		/// <summary>
		/// Parsed form of the comm string, created lazily by CommUri or by Deserialized.
		/// </summary>
		private CommURI commUri;

		/// <summary>
		/// Only stored and returned by IsPropertiesInitialized; no code here reads it.
		/// </summary>
		private bool isPropertiesInitialized = false;		
		private bool disposed = false;

		/// <summary>
		/// Decides the type of both the Value and InitialValue properties that Init creates.
		/// </summary>
		public abstract EnumTagType Type
		{ get; }
		/// <summary>
		/// Called by CheckAlarm only when the property that changed is the value property.
		/// </summary>
		protected abstract void CheckValueAlarm();

		/// <summary>
		/// Runs Init first, so the name property exists before its string is set.
		/// </summary>
		public AbstractTag(string name)
			: this(true)
		{
			this.name.ValueString = name;
		}

		/// <summary>
		/// With bInit false, only the empty key and property lists exist, and every property field
		/// stays null until Init is called.
		/// </summary>
		public AbstractTag(bool bInit)
		{
			indexHelper = new List<byte>();
			properties = new List<ITagProperty>();
			if (!bInit)
				return;
			this.Init();
		}

		public string NameInternal
        {
			get
            {
				return this._name;
            }
        }

		public TagManager Parent
        {
			get
            {
				return this._parent;
            }
        }

		public virtual bool IsAlarmEnabled
		{
			get { return isAlarmEnabled; }
			set { isAlarmEnabled = value; }
		}

		public bool IsViewerTag
		{
			get { return isViewerTag; }
			set { isViewerTag = value; }
		}

		protected override void Serializing( StreamingContext context )
		{
			base.Serializing( context );
		}		
		
		protected override void Deserialized( StreamingContext context )
		{
			base.Deserialized( context );

			// Creates the address cache from the loaded comm string before Init runs, because Init
			// may replace comm.
			if ( this.commUri == null )
			{
				this.commUri = new CommURI( "" );

				if ( this.comm != null )
					this.commUri.Uri = this.comm.ValueString;
			}

			// The lists are not serialized, so they are rebuilt and Init registers every property
			// again. Init does its full work only if value is null at this point.
			indexHelper = new List<byte>();
			properties = new List<ITagProperty>();
			Init( );
		}
		
		/// <summary>
		/// Unless forceInit is set, Init does nothing once value exists, so calling it twice never
		/// rebuilds the properties. Each line adds a property under its key and reads it back by
		/// position. For example, AddProperty(2, description, String) returns 2, IndexOf(2) gives
		/// the slot that holds key 2, and that entry is cast and stored in the field.
		/// </summary>
		protected void Init( bool forceInit = false )
		{
			if ( !forceInit && this.value != null )
				return;

			this.value = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty( 0, this.value, Type ))];
			// UpdateQuality always returns true, so this handler never stops a change to the
			// value.
			this.value.RegisterOnChanging( new PropertyChangingHandler(	this.UpdateQuality ) );

			this.name = new TagNameProperty( this );
			this.AddProperty(1, this.name);

			this.description = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(2, this.description, EnumTagType.String))];
			this.timestamp = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(3, this.timestamp, EnumTagType.DateTime))];
			this.timestamp.ValueDateTime = DateTime.Now;

			this.quality = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(4, this.quality, EnumTagType.Integer))];
			// The quality starts at 192, the same number UpdateQualityTimestamp sets back when the
			// value changes.
			this.quality.ValueInt = 192;

			this.retentiveValue = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(5, this.retentiveValue, EnumTagType.Boolean))];
			this.valueOnBadQuality = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(116, this.valueOnBadQuality, EnumTagType.Boolean))];
			this.comm = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(6, this.comm, EnumTagType.String))];
			// InitialValue uses the tag's Type, so the copy of its value into Value on the next
			// line is between properties of the same type.
			this.initialValue = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(7, this.initialValue, Type))];

			this.Value.Value = this.InitialValue.Value;

			this.opcAccess = (TagProperty)properties[indexHelper.IndexOf((byte)AddProperty(8, this.opcAccess, EnumTagType.Integer))];
		}

		protected void RemoveProperty( byte propertyKey )
		{
			if ( this.indexHelper.Contains( propertyKey ) )
			{
				this.properties.RemoveAt( this.indexHelper.IndexOf( propertyKey ) );
				this.indexHelper.Remove( propertyKey );
			}
		}

		/// <summary>
		/// prop is not used; only the key decides which entry is removed.
		/// </summary>
		protected void RemoveProperty( byte propertyKey, ITagProperty prop )
		{
			if ( !this.indexHelper.Contains( propertyKey ) )
				return;
			this.properties.RemoveAt( this.indexHelper.IndexOf( propertyKey ) );
			this.indexHelper.Remove( propertyKey );
		}

		/// <summary>
		/// Reuses prop, claiming it for this tag, only when it is non-null and has the requested
		/// type. A null prop or a type mismatch creates a fresh property under the key instead.
		/// </summary>
		protected int AddProperty( byte propertyKey, ITagProperty prop, EnumTagType type )
		{
			if ( prop != null && prop.Type == type )
			{
				prop.Tag = this;
				return AddProperty( propertyKey, prop );
			}
			else
				return AddProperty( propertyKey, type );
		}

		protected int AddProperty( byte propertyKey, EnumTagType type )
		{
			TagProperty newProperty = new TagProperty( this );

			// An existing key keeps its slot; the old property is swapped out and disposed, so the
			// key order in both lists stays the same.
			if ( indexHelper.Contains( propertyKey ) )
			{
				ITagProperty prop = properties[indexHelper.IndexOf( propertyKey)];

				properties[this.indexHelper.IndexOf( propertyKey )] = newProperty;

				if (prop != null)
				{
					prop.Dispose();
					prop = null;
				}
			}
			else
			{
				this.indexHelper.Add( propertyKey );
				this.properties.Add( newProperty );
			}

            // The new property learns its type and key only after it is in the list.
            newProperty.Init( type, propertyKey );

			return propertyKey;
		}

		protected int AddProperty( byte propertyKey, ITagProperty prop )
		{
			// A null prop means remove: the entry under the key is disposed and both lists lose
			// that key. It returns -1 whether or not the key existed.
			if ( prop == null )
			{
				if ( !this.indexHelper.Contains( propertyKey ) )
					return -1;

				if ( properties[this.indexHelper.IndexOf( propertyKey )] != null )
					properties[this.indexHelper.IndexOf( propertyKey )].Dispose();
				properties[this.indexHelper.IndexOf( propertyKey )] = null;
				this.properties.RemoveAt( this.indexHelper.IndexOf( propertyKey ) );
				this.indexHelper.Remove( propertyKey );

				return -1;
			}

			try
			{
				if ( this.indexHelper.Contains( propertyKey ) )
				{
					ITagProperty oldProp = properties[this.indexHelper.IndexOf( propertyKey )];
					// Adding the same object again leaves everything as it is and disposes
					// nothing.
					if ( oldProp == prop )
						return propertyKey;
					properties[this.indexHelper.IndexOf( propertyKey )] = prop;
					if ( oldProp != null )
						oldProp.Dispose();
					prop.Index = propertyKey;
					return propertyKey;
				}
				this.indexHelper.Add( propertyKey );
				this.properties.Add( prop );
				prop.Index = propertyKey;
				return propertyKey;
			}
			catch
			{
			}
			return propertyKey;
		}
		
		/// <summary>
		/// The current entry under the key is disposed before it is replaced, whatever prop is. A
		/// null prop removes the key. A key that is not present returns -1 and changes nothing.
		/// </summary>
		protected int UpdateProperty( ITagProperty prop, byte propertyKey )
		{
			if ( !this.indexHelper.Contains( propertyKey ) )
				return -1;

			if ( this.properties[this.indexHelper.IndexOf( propertyKey )] != null )
				this.properties[this.indexHelper.IndexOf( propertyKey )].Dispose();

			if ( prop == null )
			{
				this.properties.RemoveAt( this.indexHelper.IndexOf( propertyKey ) );
				this.indexHelper.Remove( propertyKey );
				return -1;
			}

			this.properties[this.indexHelper.IndexOf( propertyKey )] = prop;
			return propertyKey;
		}

		protected int PropCount
		{
			get
			{
				return this.properties.Count;
			}
		}

		public ITagProperty Name
		{
			get { return name; }
		}

			
		public ITagProperty Description
		{
			get { return description; }
		}

		public ITagProperty Value
		{
			get { return value; }
		}

		public ITagProperty Timestamp
		{
			get { return timestamp; }
		}

		public ITagProperty Quality
		{
			get { return quality; }
		}

		public ITagProperty RetentiveValue
		{
			get { return retentiveValue; }
		}

		public ITagProperty ValueOnBadQuality
		{
			get { return valueOnBadQuality; }
		}

		public ITagProperty Comm
		{
			get { return comm; }
		}

		public ITagProperty InitialValue
		{
			get { return initialValue; }
		}

		public ITagProperty OPCAccess
		{
			get { return opcAccess; }
		}

		/// <summary>
		/// Outside runtime the cached address is never resynced after it is created. At runtime
		/// each read copies a changed comm string into it, so edits to Comm show up in Server,
		/// Group and Item.
		/// </summary>
		public ICommURI CommUri
		{
			get
			{
				if ( this.commUri == null )
					this.commUri = new CommURI( comm.ValueString );
				else if ( ConfigSuite.RuntimeConfiguration.Program.IsRuntime )
				{
					if ( comm != null && commUri.Uri != comm.ValueString )
						commUri.Uri = comm.ValueString;
				}
				
				return this.commUri;
			}
		}

		/// <summary>
		/// Negative keys and keys that are not present give null; the key is cast to byte before
		/// the lookup.
		/// </summary>
		public ITagProperty GetProperty( int propertyKey )
		{
			if (propertyKey < 0)
				return null;

			if ( this.indexHelper.Contains( (byte) propertyKey ) )
				return this.properties[this.indexHelper.IndexOf( (byte) propertyKey )];

			return null;
		}

		/// <summary>
		/// prop must not be null. The comparison ignores case because of ToUpper, so "value" gives
		/// 0. Value-on-bad-quality uses key 116, outside the 0 to 8 range used by the other keys;
		/// subclasses override this to add their own keys.
		/// </summary>
		public virtual int GetPropertyIndex( string prop )
		{
			switch ( prop.ToUpper() )
			{
				case "VALUE":
					return 0;
				case "NAME":
					return 1;
				case "DESCRIPTION":
					return 2;
				case "TIMESTAMP":
					return 3;
				case "QUALITY":
					return 4;
				case "RETENTIVEVALUE":
					return 5;
				case "COMM":
					return 6;
				case "INITIALVALUE":
					return 7;
				case "OPCACCESS":
					return 8;
				case "VALUEONBADQUALITY":
					return 116;
				default:
					return -1;
			}
		}

		/// <summary>
		/// The reverse of GetPropertyIndex; an unknown index gives an empty string.
		/// </summary>
		public virtual string GetPropertyName( int index )
		{
			string result = "";
			switch ( index )
			{
				case 0:
					return "VALUE";
				case 1:
					return "NAME";
				case 2:
					return "DESCRIPTION";
				case 3:
					return "TIMESTAMP";
				case 4:
					return "QUALITY";
				case 5:
					return "RETENTIVEVALUE";
				case 6:
					return "COMM";
				case 7:
					return "INITIALVALUE";
				case 8:
					return "OPCACCESS";
				case 116:
					return "VALUEONBADQUALITY";
				default:
					return result;
			}
		}

		/// <summary>
		/// Does nothing before Init has run, after Dispose, or outside runtime. A value change (key
		/// 0) resets quality to 192 if it differs, then stamps the time. A quality change (key 4)
		/// only stamps the time. Any other key is ignored.
		/// </summary>
		public void UpdateQualityTimestamp(int propIndex)
		{
			if ( this.indexHelper == null || this.indexHelper.Count == 0 )
				return;
			if ( ! ConfigSuite.RuntimeConfiguration.Program.IsRuntime )
				return;

			if ( propIndex == 0 )
			{
				if ( this.Quality.ValueInt != 192 )
					this.Quality.ValueInt = 192;
				this.UpdateTimestamp();
			}
			else if ( propIndex == 4 )
				this.UpdateTimestamp();
		}

		public void UpdateTimestamp()
		{
			this.Timestamp.Value = DateTime.Now;
		}

		protected bool UpdateQuality( ITagProperty sender, int index, object newValue )
		{
			return true;
		}

		/// <summary>
		/// Equal to the number of columns that GetParams and GetHeader write.
		/// </summary>
		protected virtual byte NumParams
		{
			get{ return 9; }
		}

		/// <summary>
		/// Column order is: 0 type, 1 description, 2 retentive, 3 server, 4 group, 5 item, 6
		/// initial value, 7 OPC access, 8 value on bad quality. SetParams reads the same positions,
		/// so the two must change together.
		/// </summary>
		protected virtual	void		GetParams( StringLine sl )
		{
			sl.Add( StringType );

			sl.Add( this.Description.ValueString );

			sl.Add( this.RetentiveValue.ValueString );

			ICommURI commUri = this.CommUri;

			sl.Add(commUri.Server ?? "");

			sl.Add(commUri.Group ?? "");

			sl.Add( commUri.Item ?? "" );

			sl.Add( this.InitialValue.ValueString );

			sl.Add( this.OPCAccess.ValueString );

			sl.Add( this.ValueOnBadQuality.ValueString );
		}

		protected virtual	void		GetHeader( StringLine sl )
		{
			sl.Add( "Type" );
			sl.Add( "Description" );
			sl.Add( "Retentive Value" );
			sl.Add( "Server" );
			sl.Add( "Group" );
			sl.Add( "Item" );
			sl.Add( "Initial Value" );
			sl.Add( "OPC Access" );
			sl.Add( "Value On Bad Quality" );
		}

		/// <summary>
		/// A row whose column 0 does not match StringType, ignoring case, is logged as a warning
		/// and leaves the tag unchanged.
		/// </summary>
		protected virtual	void		SetParams( StringLine sl )
		{
			string tName = sl.GetElement( 0 );

			if ( !IsTypeCompatible( tName ) )
			{
				Logger.Log( MessageSeverity.Warning, StringTable.SetParams_ErrorMsg );
				return;
			}

			this.Description.ValueString = sl.GetElement( 1 );
			this.RetentiveValue.ValueString = sl.GetElement( 2 );

			CommURI uri = new CommURI( "" );
			string[ ] ss = sl.GetElement( 3 ).Split( '\t' );
			// Two row layouts are accepted: the address starts at column 3 when column 3 does not
			// hold a tag type name, or else at column 7. A row that matches neither updates only
			// description and retentive flag.
			if ( ss.Length != 0 && !Enum.IsDefined( typeof( EnumTagType ), ss[0] ) )
			{
				uri.Server = sl.GetElement( 3 );
				uri.Group = sl.GetElement( 4 );
				uri.Item = sl.GetElement( 5 );
				this.Comm.ValueString = uri.Uri;
				this.InitialValue.ValueString = sl.GetElement( 6 );
				this.OPCAccess.ValueString = sl.GetElement( 7 );
				this.ValueOnBadQuality.ValueString = sl.GetElement( 8 );
			}
			else if ( Enum.IsDefined( typeof( EnumTagType ), sl.GetElement( 7 ) ) )
			{
				uri.Server = sl.GetElement( 7 );
				uri.Group = sl.GetElement( 8 );
				uri.Item = sl.GetElement( 9 );
				this.Comm.ValueString = uri.Uri;
				this.InitialValue.ValueString = sl.GetElement( 10 );
				this.OPCAccess.ValueString = sl.GetElement( 11 );
				this.ValueOnBadQuality.ValueString = sl.GetElement( 12 );
			}

			uri.Dispose();
			uri = null;
		}

		protected virtual	bool		IsTypeCompatible(string s)
		{
			return String.Compare( StringType, s, true ) == 0;
		}

		public virtual string CSVParams
		{
			get 
			{
				// 0x13 is the column separator for both the row and the header, so a field that
				// contains it would shift the columns.
				StringLine sl = new StringLine( '\u0013' );
				this.GetParams( sl );
				return sl.ToString();
			}
			set 
			{
				StringLine sl = new StringLine( value, '\u0013' );
				this.SetParams( sl );
			}
		}

		public virtual string CSVHeader
		{
			get 
			{
				StringLine sl = new StringLine( '\u0013' );
				this.GetHeader( sl );
				return sl.ToString();
			}
		}

		public bool IsPropertiesInitialized
		{
			get { return isPropertiesInitialized; }
			set { isPropertiesInitialized = value; }
		}

		/// <summary>
		/// Each property is cloned with the copy as its owner. The value, timestamp and quality are
		/// then set explicitly, so the copy starts with this tag's live state.
		/// </summary>
		public override object Clone()
		{
			AbstractTag ct = base.Clone() as AbstractTag;

			ct.SetName( _parent, AtomicName );

			// props de tag
			ct.description = this.description.Clone( ct ) as TagProperty;
			ct.comm = this.comm.Clone( ct ) as TagProperty;
			ct.name = this.name.Clone( ct ) as TagNameProperty;
			ct.value = this.value.Clone( ct ) as TagProperty;
			ct.timestamp = this.timestamp.Clone( ct ) as TagProperty;
			ct.quality = this.quality.Clone( ct ) as TagProperty;
			ct.initialValue = this.initialValue.Clone( ct ) as TagProperty;
			ct.opcAccess = this.opcAccess.Clone( ct ) as TagProperty;
			ct.retentiveValue = this.retentiveValue.Clone( ct ) as TagProperty;

			ct.isViewerTag = this.isViewerTag;

			ct.valueOnBadQuality = this.valueOnBadQuality.Clone( ct ) as TagProperty;

			ct.value.Value = this.value.Value;
			ct.timestamp.Value = this.timestamp.Value;
			ct.quality.Value = this.quality.Value;

			return ct;
		}

		/// <summary>
		/// Gives an existing tag copies of this tag's properties, owned by it, as Clone does for a
		/// new tag.
		/// </summary>
		public object initClone(AbstractTag ret)
		{
			ret.description = this.description.Clone(ret) as TagProperty;
			ret.comm = this.comm.Clone(ret) as TagProperty;
			ret.value = this.value.Clone(ret) as TagProperty;
			ret.timestamp = this.timestamp.Clone(ret) as TagProperty;
			ret.quality = this.quality.Clone(ret) as TagProperty;
			ret.initialValue = this.initialValue.Clone(ret) as TagProperty;
			ret.opcAccess = this.opcAccess.Clone(ret) as TagProperty;
			ret.retentiveValue = this.retentiveValue.Clone(ret) as TagProperty;
			ret.valueOnBadQuality = this.valueOnBadQuality.Clone(ret) as TagProperty;
			ret.isViewerTag = this.isViewerTag;
			return ret;
		}

		/// <summary>
		/// Takes the event handlers of the other tag's properties first, and only then its live
		/// value, timestamp and quality, in that order.
		/// </summary>
		internal virtual void CopyProperties( AbstractTag tag )
		{
			this.description.CopyEvents( tag.description );
			this.retentiveValue.CopyEvents( tag.retentiveValue );
			this.valueOnBadQuality.CopyEvents( tag.valueOnBadQuality );
			this.comm.CopyEvents( tag.comm );
			this.name.CopyEvents( tag.name );
			this.value.CopyEvents( tag.value );
			this.timestamp.CopyEvents( tag.timestamp );
			this.quality.CopyEvents( tag.quality );
			this.initialValue.CopyEvents( tag.initialValue );
			this.opcAccess.CopyEvents( tag.opcAccess );

			this.value.Value = tag.value.Value;
			this.timestamp.Value = tag.timestamp.Value;
			this.quality.Value = tag.quality.Value;
		}

		/// <summary>
		/// A tag with no parent gets an empty parent name in its reference.
		/// </summary>
		public virtual EditorReference GetEditorReference()
		{
			if (this.GetParent() != null)
            {
				return new TagEditorReference( this.GetParent().Name, this.AtomicName, false );
            }
            else
            {
				return new TagEditorReference("", this.AtomicName, false );
			}
		}

		public virtual void CheckAlarm( ITagProperty prop )
		{
			if ( prop != this.value )
				return;
			this.CheckValueAlarm();
		}

		/// <summary>
		/// Walks up to the root TagManager and sets RetentiveValueChanged once, on the first value
		/// change. Later calls return early while the flag stays set, and a change to any property
		/// other than value leaves it alone.
		/// </summary>
		public void CheckRetentive( ITagProperty prop )
		{
			if ( Parent == null )
				return;
			TagManager tm = Parent;
			while ( tm.Parent != null )
				tm = tm.Parent;
			if ( tm.RetentiveValueChanged )
				return;
			if ( !IsValueProperty( prop ) )
				return;
			tm.RetentiveValueChanged = true;
		}

		private bool IsValueProperty( ITagProperty prop )
		{
			return ( prop == this.value );
		}

		protected virtual bool IsPropParam( ITagProperty prop )
		{
			return false;
		}

		/// <summary>
		/// Only value is queued, and only when the retentive flag is on and the tag is not a viewer
		/// tag. listParam is left untouched here.
		/// </summary>
		public override void feedRetentiveLists(List<ITagProperty> listValue, List<ITagProperty> listParam)
		{
			if ( !this.RetentiveValue.ValueBool || this.IsViewerTag )
				return;
			listValue.Add( this.Value );
		}

		/// <summary>
		/// EngineInfo is attached only for this one write and then cleared. Writes from a
		/// communication engine go through ValueComm, and all other writes, including those with no
		/// engine, go through Value.
		/// </summary>
		public void SetValueWithEngineInfo( object newValue, Kernel.Engine.EngineInfo engineInfo )
		{
			Value.EngineInfo = engineInfo;
			if ( IsCommEngine( engineInfo ) )
				Value.ValueComm = newValue;
			else
				Value.Value = newValue;
			Value.EngineInfo = null;
		}

		private bool IsCommEngine( Kernel.Engine.EngineInfo engineInfo )
		{
			if ( engineInfo != null )
			{
				if ( engineInfo.Engine != null )
					return engineInfo.Engine.IsCommEngine();
				return false;
			}
			return false;
		}
		
		/// <summary>
		/// The disposed flag makes repeated calls do nothing. The named fields are disposed and set
		/// to null first, then every remaining entry in the list is disposed. Both lists end up
		/// null, so UpdateQualityTimestamp returns early afterwards.
		/// </summary>
		public override void Dispose( bool disposing )
		{
			if ( disposed )
				return;

			if ( disposing )
			{
				if ( description != null )
				{
					description.Dispose( );
					description = null;
				}
				if ( retentiveValue != null )
				{
					retentiveValue.Dispose( );
					retentiveValue = null;
				}
				if ( valueOnBadQuality != null )
				{
					valueOnBadQuality.Dispose( );
					valueOnBadQuality = null;
				}
				if ( comm != null )
				{
					comm.Dispose( );
					comm = null;
				}
				if ( initialValue != null )
				{
					initialValue.Dispose( );
					initialValue = null;
				}
				if ( opcAccess != null )
				{
					opcAccess.Dispose( );
					opcAccess = null;
				}
				if ( this.name != null )
				{
					name.Dispose( );
					name = null;
				}
				if( this.value != null )
				{
					value.Dispose( );
					value = null;
				}
				if( this.timestamp != null )
				{
					timestamp.Dispose( );
					timestamp = null;
				}
				if( this.quality != null )
				{
					quality.Dispose( );
					quality = null;
				}

				if ( properties != null )
				{
					for ( int i = 0; i < properties.Count; i++ )
					{
						ITagProperty tprop = properties[i];
						if ( tprop != null )
						{
							tprop.Dispose();
							tprop = null;
						}
					}
					properties.Clear();
					properties = null;
				}

				if ( indexHelper != null )
				{
					indexHelper.Clear();
					indexHelper = null;
				}
			}

			base.Dispose( disposing );

			disposed = true;
		}
	}
}
