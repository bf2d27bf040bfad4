/*
 * Adds three string fields to the base tag record, and the constructor sets them together with the
 * inherited name and type.
 */
namespace Kernel.Helpers.Drivers
{
    public class TagIntegrationOpcUaItem : TagIntegrationItem
    {
        public string Item { get; set; }
        public string VariableType { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// Comm is not assigned here, so it stays null after construction.
        /// </summary>
        public TagIntegrationOpcUaItem(string tag, string tagType, string item, string variableType, string path)
        {
            TagName = tag;
            TagType = tagType;
            Item = item;
            VariableType = variableType;
            Path = path;
        }
    }
}
