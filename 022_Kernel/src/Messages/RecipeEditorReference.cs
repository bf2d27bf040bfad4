/*
 * Holds an editor reference to a recipe document, optionally with an info string and a line
 * number. The line defaults to -1 and the info to null when the constructor does not supply them.
 * Both can be set later through their properties. GetReferenceInfo builds display text from the
 * document name. Equals compares document name, line and info.
 */
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    /// <summary>
    /// The document name, info and line are data members, so serializing this contract writes them.
    /// </summary>
    [DataContract(Name= "RecipeEditorReference", Namespace = "Kernel.Messages")]
    public class RecipeEditorReference :EditorReference
    {
        [DataMember]
        private string m_sDocName;
        [DataMember]
        private string m_sInfo;
        /// <summary>
        /// A value of -1 marks that no line was given. The name-only and name-plus-info
        /// constructors keep this value.
        /// </summary>
        [DataMember]
        private int m_iLine = -1;

        public RecipeEditorReference(string docName)
        {
            this.m_sDocName = docName;
        }

        /// <summary>
        /// The line stays -1 here. The name-plus-line constructor leaves info null.
        /// </summary>
        public RecipeEditorReference(string docName, string info)
        {
            this.m_sDocName = docName;
            this.m_sInfo = info;
        }

        public RecipeEditorReference(string docName, int line)
        {
            this.m_sDocName = docName;
            this.m_iLine = line;
        }

        public int Line
        {
            get
            {
                return this.m_iLine;
            }
            set
            {
                this.m_iLine = value;
            }
        }
        public string Info
        {
            get
            {
                return this.m_sInfo;
            }
            set
            {
                this.m_sInfo = value;
            }
        }
        public override string GetReferenceInfo()
        {
            // The info is appended only for these three exact values, compared ordinally and
            // case-sensitively. For example, a document "Main" with info "TriggerLoad" gives "Main
            // - TriggerLoad". With info "Other" or null it gives just "Main".
            if(this.m_sInfo=="TriggerLoad" ||
                this.m_sInfo== "SmartItem" ||
                this.m_sInfo== "TriggerSave"
                )
            {
                return this.m_sDocName + " - " + this.m_sInfo;
            }
            return this.m_sDocName;
        }
        /// <summary>
        /// Line and info must both match too, so the same document at line 3 and line 5 are
        /// different references; other subtypes are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is RecipeEditorReference))
                return false;
            // Uses a culture-sensitive comparison. A null document name on this instance throws
            // NullReferenceException.
            if (this.m_sDocName.CompareTo(((RecipeEditorReference)obj).m_sDocName) != 0)
                return false;
            if (this.m_iLine != ((RecipeEditorReference)obj).m_iLine)
                return false;
            // The string != operator compares by ordinal value, and two null infos count as equal.
            // Unlike the document name check, a null info does not throw here.
            if (this.m_sInfo != ((RecipeEditorReference)obj).m_sInfo)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
