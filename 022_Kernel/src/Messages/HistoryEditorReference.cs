/*
 * Identifies a history entry by a Guid for the editors, together with a document name, an info
 * text and a line number. Each constructor first sets empty strings and line -1, then copies the
 * arguments it received. Equality uses the id alone, and the reference text is the document name
 * alone.
 */
using System;
using System.Runtime.Serialization;

namespace Kernel.Messages{
	[DataContract(Name = "HistoryEditorReference", Namespace = "Kernel.Messages")]
	public class HistoryEditorReference: EditorReference
	{
		#region Miembros
		/// <summary>
		/// Only this field carries a DataMember attribute, so under the data contract the document
		/// name, info and line are not serialized.
		/// </summary>
		[DataMember(Name = "HistoryId")]
        public Guid m_sHistoryId;
        private string   m_sDocName;	// Nombre del fichero
        private string   m_sInfo;
        private int      m_iLine;	// Línea
		#endregion	// Miembros

        public HistoryEditorReference(string docName, string info)
		{
            m_sDocName = "";
            m_sInfo = "";
            Line = -1;

            m_sDocName = docName;
            m_sInfo = info;
		}

        public HistoryEditorReference(string docName)
        {
            m_sDocName = "";
            m_sInfo = "";
            Line = -1;

            m_sDocName = docName;
		}

        public HistoryEditorReference(Guid id)
		{
            m_sDocName = "";
            m_sInfo = "";
            Line = -1;

            m_sHistoryId = id;
		}

        public HistoryEditorReference()
		{
            m_sDocName = "";
            m_sInfo = "";
            Line = -1;
		}

        /// <summary>
        /// Línea
        /// </summary>
        public int Line
        {
            get { return m_iLine; }
            set { m_iLine = value; }
        }
		
        public Guid Id
        {
			get { return m_sHistoryId; }
            set { m_sHistoryId = value; }
		}

        public string Info
        {
			get { return m_sInfo; }
            set { m_sInfo = value; }
		}

		/// <summary>
		/// References built from a Guid alone or with no arguments yield an empty string here.
		/// </summary>
		public override string GetReferenceInfo()
		{
			return m_sDocName;
        }

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Document name, info and line play no part in this comparison.
		/// </summary>
		public override bool Equals(object obj)
		{
            if (!(obj is HistoryEditorReference))
				return false;

            if (m_sHistoryId.CompareTo(((HistoryEditorReference)obj).m_sHistoryId) == 0)
				return true;

			return false;
		}
	}
}
