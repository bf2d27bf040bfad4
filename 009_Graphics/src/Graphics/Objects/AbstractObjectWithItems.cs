using System.Runtime.Serialization;

namespace Graphics.Objects
{
    /// <summary>
    /// A graphic object made of items (the multi-tag viewer's rows and cells, the matrix grid's cells, the
    /// menu's entries).
    /// </summary>
    [DataContract(Name = "AbstractObjectWithItems", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractObjectWithItems : AbstractGObjectWithoutAction
    {
    }
}
