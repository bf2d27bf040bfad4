namespace AlarmsEditor
{
    using System.Runtime.Serialization;

    public partial class ADocument
    {
        [DataMember(Name = "FormattedTs")]
        private int m_nFormattedTs;

        /// <summary>
        /// How the alarm history written to a database formats its timestamps, by the index of the
        /// tags editor's option: 0 not formatted, 1 GMT, 2 local time.
        /// </summary>
        public int FormattedTs
        {
            get
            {
                return m_nFormattedTs;
            }

            set
            {
                if (m_nFormattedTs == value)
                {
                    return;
                }

                SetChanging("FormattedTs");
                m_nFormattedTs = value;
                SetChanged("FormattedTs");
            }
        }
    }
}
