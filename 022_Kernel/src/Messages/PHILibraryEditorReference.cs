/*
 * Holds an editor reference identified by a signature string and a code string. Both are
 * serialized as data members named Signature and Code. Equals treats two such references as equal
 * when both strings compare equal.
 */
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    [DataContract(Name= "PHILibraryEditorReference", Namespace = "Kernel.Messages")]
    public class PHILibraryEditorReference:EditorReference
    {
        [DataMember(Name="Signature")]
        public string m_sSignature;
        [DataMember(Name="Code")]
        public string m_sCode;

        public PHILibraryEditorReference(string signature, string code)
        {
            this.m_sSignature = signature;
            this.m_sCode = code;
        }

        /// <summary>
        /// Another EditorReference subtype is never equal; a null signature or code on this
        /// instance throws NullReferenceException.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is PHILibraryEditorReference))
                return false;
            // CompareTo uses culture-sensitive comparison. A null signature on the other object
            // compares as greater than a non-null one here, so the two are simply unequal rather
            // than throwing.
            if (this.m_sSignature.CompareTo(((PHILibraryEditorReference)obj).m_sSignature) != 0)
                return false;
            if (this.m_sCode.CompareTo(((PHILibraryEditorReference)obj).m_sCode) != 0)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
