/*
 * Carries an info string for the editor together with an optional line, column, length and flag.
 * Each constructor fills a different subset of those values, and GetReferenceInfo returns the info
 * string as given.
 */
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    [DataContract(Name = "TunnelingEditorReference", Namespace = "Kernel.Messages")]
	public class TunnelingEditorReference : EditorReference
	{
        /// <summary>
        /// Unlike the other fields it has no DataMember attribute, so DataContract serialization
        /// neither writes nor restores it.
        /// </summary>
        private string m_sInfo = "";
        
		/// <summary>
		/// Column, length and line keep -1 when the constructor used does not take them. Line and
		/// Flag can still be changed later through their setters, while Column and Length cannot.
		/// </summary>
		[DataMember(Name = "Column")]
        private int m_iColumn = -1;
        
		[DataMember(Name = "Length")]
        private int m_iLength = -1;
        
		[DataMember(Name = "Line")]
        private int m_iLine = -1;
        
		[DataMember(Name = "Flag")]
        private bool m_bFlag = false;
        
		public TunnelingEditorReference() : base()
		{ }

		public TunnelingEditorReference(string info)
			: base()
		{
			m_sInfo = info;
		}

		public TunnelingEditorReference(string info, int column, int length, bool flag) : base()
		{
			m_sInfo = info;
            m_iColumn = column;
            m_iLength = length;
            m_bFlag = flag;
		}

		public TunnelingEditorReference(string info, int line) : base()
		{
			m_sInfo = info;
            m_iLine = line;
		}

		public TunnelingEditorReference(string info, int column, int length, int line, bool flag) : base()
		{
			m_sInfo = info;
            m_iColumn = column;
            m_iLength = length;
            m_iLine = line;
            m_bFlag = flag;
		}

        public bool Flag
        {
            get { return m_bFlag; }
            set { m_bFlag = value; }
        }
        public int Column
        {
            get { return m_iColumn; }
        }
        public int Length
        {
            get { return m_iLength; }
        }
        public int Line
        {
            get { return m_iLine; }
            set { m_iLine = value; }
        }

		public override string GetReferenceInfo()
		{
			return m_sInfo;
		}
	}
}
