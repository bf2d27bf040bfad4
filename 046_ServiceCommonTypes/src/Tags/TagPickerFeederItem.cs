#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace ServiceCommonTypes.Tags
{
    /// <summary>
    /// This class representanso a Tag ready for Pick
    /// Type may be one simple Sewvice Type Data Type information
    /// Document if not null, must be the plc revision  
    /// </summary>
    [DataContract(Name = "TagPickerFeederItem", Namespace = "ServiceCommonTypes.Tags")]
    [Serializable()]
    public class TagPickerFeederItem
    {
        #region Public Contructors
        /// <summary>
        /// Void constructor
        /// </summary>
        public TagPickerFeederItem() { }
        /// <summary>
        /// Document, when set, must hold the plc revision, as the class summary states.
        /// </summary>
        public TagPickerFeederItem(string name, string type, string document)
        {
            m_sName = name;
            m_sType = type;
            m_sDocument = document;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The data member is placed on the field, so the contract stays the same if the property
        /// is changed. The name and order fix the wire layout.
        /// </summary>
        [DataMember(Name = "Name", Order = 1)]
        private string m_sName;
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        [DataMember(Name = "Type", Order = 2)]
        private string m_sType;
        public string Type
        {
            get { return m_sType; }
            set { m_sType = value; }
        }

        [DataMember(Name = "Document", Order = 3)]
        private string m_sDocument;
        public string Document
        {
            get { return m_sDocument; }
            set { m_sDocument = value; }
        }

        #endregion
    }
}
