/*
 * Identifies a tag for the editor by its tag manager and name, with a flag recorded for UDT tags,
 * and serializes all three as public data members.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Kernel.Messages
{

#region TagEditorReference
[DataContract(Name = "TagEditorReference", Namespace = "Kernel.Messages")]
public class TagEditorReference : EditorReference
{

	#region Fields	
	[DataMember(Name = "TagManager")]
    public string m_sTagManager;

	[DataMember(Name = "Name")]
    public string m_sName;

	[DataMember(Name = "IsUDT")]
	public bool m_isUDT;
	#endregion

	#region Constructor

    public TagEditorReference() : base(){
    }

    public TagEditorReference(string sTagManager, string sName, bool isUDT) : base()
    {
        m_sTagManager = sTagManager;
        m_sName = sName;
        m_isUDT = isUDT;
    }
	#endregion

	#region Public Functions
	/// <summary>
	/// Two references match when both name and tag manager compare equal through string CompareTo.
	/// m_isUDT is not compared, so references that differ only in that flag are equal.
	/// </summary>
	public override bool Equals(object obj)
	{
		TagEditorReference other = obj as TagEditorReference;
		if(other == null)
			return false;

		if(m_sName.CompareTo(other.m_sName)!=0)
			return false;

		if(m_sTagManager.CompareTo(other.m_sTagManager)==0)
			return true;
		else
			return false;
	}
	
	public override string GetReferenceInfo()
	{
		return m_sTagManager;
	}

	public override int GetHashCode()
	{		
		return base.GetHashCode();
	}

    #endregion
}
#endregion
}
