#region Using Directives

using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

#endregion

namespace Kernel.Messages
{
    /// <summary>
    /// Only AlarmId is a data member, so the display text in m_sInfo is lost when an instance is
    /// serialized and read back.
    /// </summary>
    [DataContract(Name="AlarmEditorReference",Namespace="Kernel.Messages")]

    public class AlarmEditorReference: EditorReference
    {		

		[DataMember(Name="AlarmId")]
		public System.Guid m_sAlarmId;
		string m_sInfo;


    #region public  constructor

		public   AlarmEditorReference(System.Guid id)
		{
			m_sInfo="";
			m_sAlarmId=id;
		}

		/// <summary>
		/// The alarm id stays Guid.Empty, so all references built this way compare equal to each
		/// other.
		/// </summary>
		public   AlarmEditorReference(string docName)
		{
			m_sInfo="";
			m_sInfo=docName;
		}

		public   AlarmEditorReference(string  docName,  System.Guid id)
		{
			m_sInfo="";
			m_sAlarmId=id;
			m_sInfo=docName;
		}

    #endregion

    #region public  methods
		/// <summary>
		/// Two references are equal when their alarm ids match; an argument of another type
		/// is never equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			AlarmEditorReference other = obj as AlarmEditorReference;
			if (other != null)
			{
				if ((m_sAlarmId.CompareTo(other.m_sAlarmId) == 0) )
				{
					return true;
				}
			}
    		return false;
    	}

    	/// <summary>
    	/// Hashes the alarm id, so two equal references hash alike and match
    	/// as dictionary or hash set keys.
    	/// </summary>
    	public override int GetHashCode()
    	{
    		return m_sAlarmId.GetHashCode();
    	}
		public override string GetReferenceInfo()
		{
			return m_sInfo;
		}

    #endregion

    }
	#region AlarmNotificationReference

    [DataContract(Name="AlarmNotificationReference",Namespace="Kernel.Messages")]
	public class AlarmNotificationReference: EditorReference
	{
		string m_sInfo;
    #region public  constructor

		public AlarmNotificationReference(string docName)
		{
			m_sInfo="";
			m_sInfo=docName;
		}

		public override string GetReferenceInfo()
		{
			return m_sInfo;
		}
	}

    #endregion
    #endregion

}
