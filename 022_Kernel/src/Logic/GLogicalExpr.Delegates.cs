using System.Collections.Generic;
using Kernel.Tag;

namespace Kernel.Logic
{
    public partial class GLogicalExpr
    {
        /// <summary>
        /// Told when the screen tags an expression reads change: the properties subscribed before
        /// and the ones subscribed now.
        /// </summary>
        public delegate void UpdateScreenTag(List<ITagProperty> oldScreenTagProperties, List<ITagProperty> newScreenTagProperties);
    }
}
