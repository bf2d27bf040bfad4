using System.Collections.Generic;
using System.Linq;

namespace Kernel.Tag
{
    public partial class TagManager
    {
        /// <summary>
        /// The names of every tag (system tags too), which the web trend's add-pen box offers as the
        /// user types (009 GTrendScottPlot).
        /// </summary>
        public static List<string> GetWebAutoCompleteList()
        {
            return RetrieveAllTags(true).Where(tag => tag != null && tag.Name != null).Select(tag => tag.Name.ValueString).ToList();
        }
    }
}
