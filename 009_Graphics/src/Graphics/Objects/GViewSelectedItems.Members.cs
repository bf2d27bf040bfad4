using System.Collections.Generic;
using System.Reflection;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    /// <summary>
    /// Fields of GViewSelectedItems that GViewSelectedItems.2.2 and 3.2 name otherwise, as ref names of
    /// the ones GViewSelectedItems.11 declares.
    /// </summary>
    public partial class GViewSelectedItems
    {
        private ref PHIObservableCollectionWpf<object> RsuxAG9GVh => ref selectedItems;
        private ref Dictionary<string, Dictionary<object, PropertyInfo>> wg0FooAmfA => ref subProperties;
        private ref EndPropertiesChangedHandler o1IxleBYJG => ref endChangedHandler;
    }
}
