/*
 * Points an editor at a driver item through a display text, an optional name used as a prefix, a
 * tag, and a column and length that default to -1.
 */
#region Using Directives

using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;

#endregion

namespace Kernel.Messages
{
    [DataContract(Name="DriverEditorReference",Namespace="Kernel.Messages")]

    public class DriverEditorReference: EditorReference
    {		
		string m_info;
		string m_Name;

		public   DriverEditorReference(string info)
		{
			m_Column=-1;
			m_Length=-1;
			// Tag starts as an empty string, not null, in every constructor that takes no tag.
			m_Tag="";
			m_info = info;
		}

		public   DriverEditorReference(string Name, string info)
		{
			m_Column=-1;
			m_Length=-1;
			m_Tag="";
			m_info = info;
			m_Name = Name;
		}

		public   DriverEditorReference(string Name, string info, string tag)
		{
			m_Column=-1;
			m_Length=-1;
			m_Tag="";
			m_info = info;
			m_Name = Name;
			m_Tag=tag;
		}

		public   DriverEditorReference(string info, int column, int length)
		{
			m_Column=-1;
			m_Length=-1;
			m_Tag="";
			m_info = info;
			m_Column=column;
			m_Length=length;
		}

		/// <summary>
		/// Only Tag, Column and Length are data members; the info text and name are not serialized.
		/// </summary>
		[DataMember(Name="Tag")]
		string m_Tag;

		[DataMember(Name="Column")]
		int m_Column;

		[DataMember(Name="Length")]
		int m_Length;

		public string Info
		{
			get { return m_info; }
			set 
			{ 
				m_info = value; 
			}
		}

		public string Tag
		{
			get 
			{ 
				return m_Tag; 
			}
			set
			{
				m_Tag=value;
			}
		}

		public int Column
		{
			get
			{
				return m_Column;
			}
		}

		public int Length
		{
			get
			{
				return m_Length;
			}
		}

		public override string GetReferenceInfo()
		{
			// The exact text "Tags List" is returned unchanged even when a name is set. Otherwise
			// a non-empty name becomes a prefix, e.g. name "Drv1" and info "Port" give "Drv1 -
			// Port".
			if (m_info == "Tags List") return m_info;
			if (string.IsNullOrEmpty(m_Name) == false)
				return m_Name + " - "  + m_info;
			return m_info;
		}
	}

}
