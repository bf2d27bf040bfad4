using System.Collections.Generic;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// The members GAbstractGraph's pieces use and none declares: the methods its versions call
    /// under other names (the screen-tag getter, the unsubscription of a tag and of a vector's
    /// members), the scatter sub type the legend reads, and the web export's low-quality wrapper.
    /// </summary>
    public partial class GAbstractGraph
    {
        /// <summary>
        /// The scatter chart's sub types (the configuration's SubType index) the legend tells apart.
        /// </summary>
        protected enum ScatterSubTypes
        {
            XY = 2,
        }

        /// <summary>
        /// The "Title" and "TitleFormat" data members, which .16 holds as TitleEdit and titleFormat.
        /// </summary>
        private ref Graphics.Objects.Properties.GPropEdit titleEdit => ref TitleEdit;
        private ref Graphics.Objects.Properties.GFont titleFont => ref titleFormat;

        private Dictionary<string, string> Config_GetScreenTagEvent()
        {
            return GetScreenTags();
        }

        private void SubscribeArrayMember(string tagName)
        {
            ProcessTagMembers(tagName);
        }

        /// <summary>
        /// A tag value in the web export that reads 0 while the tag's quality is low.
        /// </summary>
        protected static string ReplaceZeroOnLowQuality(string code)
        {
            return string.Concat("ReplaceZeroOnLowQuality(", code, ")");
        }
    }
}
