using System;
using System.Runtime.Serialization;
using Kernel.Alarm;
using Kernel.Messages;

namespace AlarmsEditor
{
    /// <summary>
    /// One tag of an alarms document: the tag whose alarms are recorded, the alarm kinds recorded
    /// (Fields) and how long their history is kept. Saved with the document (ADocument.Alarms);
    /// Group, AlarmType and DatabaseConnection are not saved: the alarms engine sets them from the
    /// document when it loads the item.
    /// </summary>
    [DataContract(Namespace = "AlarmsEditor", Name = "AlarmItem")]
    public class AlarmItem : ICloneable, IDisposable
    {
        [DataMember(Name = "Id")]
        private Guid m_id;
        [DataMember(Name = "Tag")]
        private string m_sTag;
        [DataMember(Name = "TagDescription")]
        private string m_sTagDescription;
        [DataMember(Name = "Fields")]
        private AlarmFields m_fields;
        [DataMember(Name = "Days")]
        private int m_nDays;
        [DataMember(Name = "NeverDeleteHistory")]
        private bool m_bNeverDeleteHistory;

        public AlarmItem()
        {
            m_id = Guid.NewGuid();
        }

        public Guid Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string Tag
        {
            get { return m_sTag; }
            set { m_sTag = value; }
        }

        public string TagDescription
        {
            get { return m_sTagDescription; }
            set { m_sTagDescription = value; }
        }

        public AlarmFields Fields
        {
            get { return m_fields; }
            set { m_fields = value; }
        }

        /// <summary>
        /// Days the alarm history of the tag is kept, unless NeverDeleteHistory is set.
        /// </summary>
        public int Days
        {
            get { return m_nDays; }
            set { m_nDays = value; }
        }

        public bool NeverDeleteHistory
        {
            get { return m_bNeverDeleteHistory; }
            set { m_bNeverDeleteHistory = value; }
        }

        /// <summary>
        /// The document's name with its folders (the alarm group of the engine).
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// The document's storage of the history: 0 files, 1 database.
        /// </summary>
        public int AlarmType { get; set; }

        public string DatabaseConnection { get; set; }

        /// <summary>
        /// The reference a message about this alarm carries, so the studio can select it.
        /// </summary>
        public EditorReference GetEditorReference(string docName)
        {
            return new AlarmEditorReference(docName, Id);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public void Dispose()
        {
        }
    }
}
