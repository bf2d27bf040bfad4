/*
 * Holds an editor reference made of display info plus an optional column span, tag name and flag.
 * The constructors chain, so each longer overload sets its extra fields on top of what the shorter
 * one set. Fields that no constructor argument covers keep their defaults: column and length -1,
 * tag name null, flag true. The flag is the only value that can change after construction.
 */
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    [DataContract(Name = "PIEditorReference", Namespace = "Kernel.Messages")]
    public class PIEditorReference : EditorReference
    {
        /// <summary>
        /// This field has no DataMember attribute, so data contract serialization does not write
        /// it. A deserialized instance does not come back with the info text.
        /// </summary>
        private string m_sInfo = "";
        /// <summary>
        /// A value of -1 means no column was given. That is the case for every constructor overload
        /// without column and length parameters.
        /// </summary>
        [DataMember(Name = "Column")]
        private int m_iColumn = -1;
        [DataMember(Name = "Length")]
        private int m_iLength = -1;
        [DataMember(Name = "TagName")]
        private string m_sTagName = null;
        [DataMember(Name = "Flag")]
        private bool m_bFlag = true;
        
        public PIEditorReference() { }
        public PIEditorReference(string info) 
        {
            this.m_sInfo = info;
        }

        public PIEditorReference(string info, string tagName) : this(info)
        {
            this.m_sTagName = tagName;
        }

        public PIEditorReference(string info, int column, int length) : this(info)
        {
            this.m_iColumn = column;
            this.m_iLength = length;
        }

        public PIEditorReference(string info, int column, int length, string tagName) : this(info, column, length)
        {
            this.m_sTagName = tagName;
        }

        public PIEditorReference(string info, int column, int length, string tagName, bool flag) : this(info, column, length, tagName)
        {
            this.m_bFlag = flag;
        }

        public bool Flag
        {
            get { return m_bFlag; }
            set { m_bFlag = value; }
        }

        public int Column
        {
            get { return this.m_iColumn; }
        }

        public int Length
        {
            get { return this.m_iLength; }
        }

        public string TagName
        {
            get { return this.m_sTagName; }
        }

        /// <summary>
        /// Returns only the info text. Column, length, tag name and flag do not affect it.
        /// </summary>
        public override string GetReferenceInfo()
        {
            return this.m_sInfo;
        }
    }
}
