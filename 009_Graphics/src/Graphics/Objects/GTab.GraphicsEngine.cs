using System.Collections.Generic;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GTab
    {
        /// <summary>
        /// The pages configured for the tab (020 GraphicsManager.ProcessDocumentTabs visits tabs that
        /// have one).
        /// </summary>
        public IList<GTabItem> Pages
        {
            get { return TabConfig.ColumnsFields; }
        }
    }
}
