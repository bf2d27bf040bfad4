using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// The alarm and alarm-history settings of a tag asked of the runtime from the viewer, as the
    /// script functions call them (057 SVTags.GetAlarmConfig, SetAlarmConfig, GetSaveHist,
    /// SetSaveHist); the tags client answers them.
    /// </summary>
    public partial class ViewerTagManager
    {
        public static List<string> GetAlarmConfig(string docName)
        {
            return m_oTagClient?.GetAlarmConfig(docName);
        }

        public static bool SetAlarmConfig(string docName, int saveType, string connItem)
        {
            return m_oTagClient != null && m_oTagClient.SetAlarmConfig(docName, saveType, connItem);
        }

        public static List<string> GetSaveHist(string tagName)
        {
            return m_oTagClient?.GetSaveHist(tagName);
        }

        public static bool SetSaveHist(string tagName, bool saveAlarmHist, int daysToKeep)
        {
            return m_oTagClient != null && m_oTagClient.SetSaveHist(tagName, saveAlarmHist, daysToKeep);
        }
    }
}
