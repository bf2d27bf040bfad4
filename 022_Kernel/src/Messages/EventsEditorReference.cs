using System;
using System.Runtime.Serialization;

namespace Kernel.Messages
{
	/// <summary>
	/// Holds data to send to the events editor control.
	/// </summary>
	[DataContract( Name = nameof( EventsEditorReference ), Namespace = "Kernel.Messages" )]
	public class EventsEditorReference : EditorReference
	{
		/// <summary>
		/// The DataMember names are the serialized contract, so the fields can be renamed freely
		/// but changing a Name breaks reading of previously serialized messages.
		/// </summary>
		[DataMember( Name = "EventId" )]
		public Guid m_oEventId;
		[DataMember( Name = "Type" )]
		public string m_sType;
		[DataMember( Name = "ActionType" )]
		public string m_sActionType;
		/// <summary>
		/// A value of -1 in any of these four fields means no position is known.
		/// </summary>
		[DataMember( Name = "Line" )]
		private int m_iLine = -1;
		[DataMember( Name = "Column" )]
		private int m_iColumn = -1;
		[DataMember( Name = "Length" )]
		private int m_iLength = -1;
		[DataMember( Name = "ItemIndex" )]
		private int m_iItemIndex = -1;
		[DataMember( Name = "LogicalUnitId" )]
		private string m_sLogicalUnitId;

		/// <summary>
		/// Default initialzing empty constructor for XML serialization.
		/// </summary>
		public EventsEditorReference()
		{
			// This constructor is the one intended for serialization, and it spells out the "no
			// position" state explicitly.
			m_iLine = m_iColumn = m_iLength = m_iItemIndex = -1;
		}

		/// <summary>
		/// Initializes the class with just type, meaning that we don't know which
		/// one is the event file, it's for Runtime Configuration.
		/// </summary>
		/// <param name="type">Empty event type pseudo name to initiate the object.</param>
		public EventsEditorReference( string type )
		{
			// With only a type given, the event id stays Guid.Empty and the position fields keep
			// -1.
			m_sType = type;
		}

		/// <summary>
		/// Initializes the class with just type and GUID for Runtime Configuration event
		/// editor to find it when it is opened.
		/// </summary>
		/// <param name="oEventId">GUID event id referene to be used.</param>
		/// <param name="type">Empty event type pseudo name to initiate the object.</param>
		public EventsEditorReference( Guid oEventId, string type )
		{
			m_oEventId = oEventId;
			m_sType = type;
		}

		/// <summary>
		///  Overload to bo able to target another event library in the runtime using
		///  logic unit Id entered in the XMLs and their Impex.
		/// </summary>
		/// <param name="type">Empty event type pseudo name to initiate the object.</param>
		/// <param name="logicalUnitId">Logical unit id if it is empty string it will use that unit id
		/// for the running library.</param>
		public EventsEditorReference( string type, string logicalUnitId )
		{
			m_sType = type;
			// An empty logicalUnitId selects the unit id of the running library, as the summary
			// above describes.
			m_sLogicalUnitId = logicalUnitId;
		}

		/// <summary>
		///  Overload initializes all the base data members but with the XML parsing
		///  from static analysis.
		/// </summary>
		/// <param name="oEventId">GUID event id reference to be used.</param>
		/// <param name="type">Empty event type pseudo name to initiate the object.</param>
		/// <param name="line">Where is the selection beginning.</param>
		/// <param name="column">Where is the selection beginning.</param>
		/// <param name="length">The length from the start line and column to the
		/// condition character distance in number of characters, i.e. "conditions.
		/// እUnitBgEntering[1].Applies" length is this string length in characters
		/// number.</param>
		public EventsEditorReference( Guid oEventId, string type, int line,
			int column, int length )
		{
			m_oEventId = oEventId;
			m_sType = type;
			m_iLine = line;
			m_iColumn = column;
			m_iLength = length;
		}

		public Guid Id
		{
			get { return m_oEventId; }
			set { m_oEventId = value; }
		}

		/// <summary>
		/// Event code type - Condition, Response, Custom 
		/// </summary>
		public string Type
		{
			get { return m_sType; }
		}

		/// <summary>
		/// Response action type.
		/// </summary>
		public string ActionType
		{
			get { return m_sActionType; }
			set { m_sActionType = value; }
		}

		/// <summary>
		/// The reference line in the reference item.
		/// </summary>
		public int Line
		{
			get { return m_iLine; }
		}

		/// <summary>
		/// The reference column in the reference item.
		/// </summary>
		public int Column
		{
			get { return m_iColumn; }
		}

		/// <summary>
		/// The reference length from the start line and column to the
		/// condition character distance in number of characters, i.e. "conditions.
		/// እUnitBgEntering[1].Applies" length is this string length in characters
		/// number.
		/// </summary>
		public int Length
		{
			get { return m_iLength; }
		}

		/// <summary>
		/// Event item true index in the file representing the event or condition.
		/// </summary>
		public int ItemIndex
		{
			get { return m_iItemIndex; }
			set { m_iItemIndex = value; }
		}

		public string LogicalUnitId
		{
			get { return m_sLogicalUnitId; }
		}

		public override bool Equals( object obj )
		{
			if( obj == null )
				return false;

			EventsEditorReference other = obj as EventsEditorReference;
			if( other == null )
				return false;

			// Equality depends on the event id alone; type, action and position are ignored. Two
			// references with no id both hold Guid.Empty and therefore compare equal.
			if( m_oEventId.CompareTo( other.m_oEventId ) == 0 )
				return true;

			return false;
		}

		public override string GetReferenceInfo()
		{
			// A line above -1 means a position was supplied, and only then is the item index worth
			// showing. For example, item 3, action "Set", type "Response" gives "Item 3 - Action:
			// Set - Response".
			if( m_iLine > -1 )
			{
				if( !string.IsNullOrEmpty( m_sActionType ) )
					return string.Format( "Item {0} - Action: {1} - {2}", m_iItemIndex,
						m_sActionType, m_sType );
				else
					return string.Format( "Item {0} - {1}", m_iItemIndex, m_sType );
			}
			// Without a position, this gives "Set - Response", or just the type when there is no
			// action.
			if( !string.IsNullOrEmpty( m_sActionType ) )
				return string.Format( "{0} - {1}", m_sActionType, m_sType );

			return m_sType;
		}

		public override int GetHashCode()
		{
			return m_oEventId.GetHashCode();
		}
	}
}
