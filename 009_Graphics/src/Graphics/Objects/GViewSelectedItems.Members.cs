using System.Collections.Generic;
using System.Reflection;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    /// <summary>
    /// Fields of GViewSelectedItems that GViewSelectedItems.2.2 and 3.2 name otherwise, as ref names of
    /// the ones GViewSelectedItems.11 declares (issue 23).
    /// </summary>
    public partial class GViewSelectedItems
    {
    }
}
