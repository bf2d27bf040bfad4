/*
 * Wraps a language name as an editor reference whose only serialized member is that name, and
 * whose description text is the name itself.
 */
using System.Runtime.Serialization;

namespace Kernel.Messages {
	[DataContract(Name = "AlarmEditorReference", Namespace = "Kernel.Messages")]
	public class LanguageEditorReference : EditorReference
	{
        #region Miembros
        [DataMember(Name = "Language")]
        private string m_sLanguage;
        #endregion	// Miembros

        public LanguageEditorReference(string language)
		{
            m_sLanguage = "";
            m_sLanguage = language;
        }

		public override string GetReferenceInfo()
		{
            return m_sLanguage;
        }
    }
}
