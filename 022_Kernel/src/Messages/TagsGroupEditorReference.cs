/*
 * Points the editor at a tags group document, optionally narrowed to one tag and a line. The
 * display text prefers the tag name over the document name, and equality checks all three
 * serialized values.
 */
using System.Runtime.Serialization;

namespace Kernel.Messages
{
	[DataContract(Name = "TagsGroupEditorReference", Namespace = "Kernel.Messages")]
	public class TagsGroupEditorReference : EditorReference
	{
		/// <summary>
		/// Both fields and m_iLine carry DataMember, so under DataContract serialization they
		/// are written and restored.
		/// </summary>
		[DataMember]
		private string m_sDocName = "";

		[DataMember]
		private string m_sTagName = "";

		[DataMember]
		private int m_iLine;

		/// <summary>
		/// Only the document is set here, so the tag name keeps its empty default and Line stays 0
		/// until it is assigned.
		/// </summary>
		public TagsGroupEditorReference(string docName)
		{
			m_sDocName = docName;
		}

		public TagsGroupEditorReference(string docName, string tagName)
		{
			m_sDocName = docName;
			m_sTagName = tagName;
		}

		public int Line
		{
			get
			{
				return m_iLine;
			}
			set
			{
				m_iLine = value;
			}
		}

		public string TagName
		{
			get
			{
				return m_sTagName;
			}
			set
			{
				m_sTagName = value;
			}
		}

		/// <summary>
		/// For example, docName "Doc1" with tagName "" yields "Doc1", while tagName "Alarm" yields
		/// "Alarm". A null tag name also falls back to the document.
		/// </summary>
		public override string GetReferenceInfo()
		{
			if (string.IsNullOrEmpty(m_sTagName))
			{
				return m_sDocName;
			}
			return m_sTagName;
		}

		public override bool Equals(object obj)
		{
			TagsGroupEditorReference tagsGroupEditorReference = obj as TagsGroupEditorReference;
			if (tagsGroupEditorReference == null)
			{
				return false;
			}
			if (m_sDocName.CompareTo(tagsGroupEditorReference.m_sDocName) != 0)
			{
				return false;
			}
			if (m_sTagName.CompareTo(tagsGroupEditorReference.m_sTagName) != 0)
			{
				return false;
			}
			if (m_iLine != tagsGroupEditorReference.Line)
			{
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
