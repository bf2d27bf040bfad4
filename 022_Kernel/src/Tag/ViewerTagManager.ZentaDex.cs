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
            return hGVJz3qZMs?.GetAlarmConfig(docName);
        }

        public static bool SetAlarmConfig(string docName, int saveType, string connItem)
        {
            return hGVJz3qZMs != null && hGVJz3qZMs.SetAlarmConfig(docName, saveType, connItem);
        }

        public static List<string> GetSaveHist(string tagName)
        {
            return hGVJz3qZMs?.GetSaveHist(tagName);
        }

        public static bool SetSaveHist(string tagName, bool saveAlarmHist, int daysToKeep)
        {
            return hGVJz3qZMs != null && hGVJz3qZMs.SetSaveHist(tagName, saveAlarmHist, daysToKeep);
        }
    }
}
