/*
 * Plain holder for a data source, column paths, last index, and ConfigUseCount with its start
 * index and count.
 */
namespace WebAppServerApi.Models
{
    public class MtvRowModel
    {
        public string dataSource { get; set; } = "";
        public string columnsPaths { get; set; } = "";
        public int lastIndex { get; set; } = 0;
        public bool ConfigUseCount { get; set; } = false;
        public int ConfigStartIndex { get; set; } = 0;
        public int ConfigCount { get; set; } = 0;
    }
}
