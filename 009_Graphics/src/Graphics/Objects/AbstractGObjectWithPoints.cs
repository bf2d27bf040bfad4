using System.Runtime.Serialization;

namespace Graphics.Objects
{
    /// <summary>
    /// A graphic object drawn through points (GPolygon, GLine, GPolyLine): its Points, in the object's own
    /// coordinates, edited one by one with the point thumbs in the designer.
    /// </summary>
    [DataContract(Name = "AbstractGObjectWithPoints", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObjectWithPoints : AbstractGObjectWithActionRotatable
    {
    }
}
