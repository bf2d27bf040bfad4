/*
 * Describes a database location for an editor: a display text returned by GetReferenceInfo, plus
 * an optional column, length and tag name that are read-only once constructed.
 */
#region Using Directives

using System.Runtime.Serialization;
using System.Xml.Serialization;

#endregion

namespace Kernel.Messages
{
    [DataContract(Name="DatabaseEditorReference",Namespace="Kernel.Messages")]

    public class DataBaseEditorReference: EditorReference
    {		
		string m_sInfo;

		public   DataBaseEditorReference()
		{
			// Column and Length start at -1, so a reference built without a position reports -1
			// for both; the tag name stays null unless given.
			m_Column=-1;
			m_Length=-1;
			m_sInfo="";
		}

		public   DataBaseEditorReference(string info)
		{
			m_Column=-1;
			m_Length=-1;
			m_sInfo="";
			m_sInfo=info;
		}

		public   DataBaseEditorReference(string info, string tagName)
		{
			m_Column=-1;
			m_Length=-1;
			m_sInfo="";
			m_sInfo=info;
			m_TagName=tagName;
		}

		public   DataBaseEditorReference(string info, int column, int length)
		{
			m_Column=-1;
			m_Length=-1;
			m_sInfo="";
			m_Column=column;
			m_Length=length;
			m_sInfo=info;
		}

		public DataBaseEditorReference(string info, int column, int length, string tagName)
		{
			m_Column=-1;
			m_Length=-1;
			m_sInfo="";
			m_sInfo=info;
			m_Column=column;
			m_Length=length;
			m_TagName=tagName;
		}

		[DataMember(Name="Column")]
		int m_Column;

		[DataMember(Name="Length")]
		int m_Length;

		[DataMember(Name="TagName")]
		string m_TagName;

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

		public string TagName
		{
			get
			{
				return m_TagName;
			}
		}

		/// <summary>
		/// m_sInfo has no DataMember, so data contract deserialization does not restore it and this
		/// returns null afterwards.
		/// </summary>
		public override string GetReferenceInfo()
		{
			return m_sInfo;
		}
	}

}
