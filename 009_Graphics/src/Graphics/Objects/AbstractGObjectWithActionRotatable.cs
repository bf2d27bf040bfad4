using System.Runtime.Serialization;

namespace Graphics.Objects
{
    /// <summary>
    /// A graphic object with actions that can also be turned: its GAngle (angle, centre of rotation,
    /// offsets), shown by the rotate thumb and the centre marker in the designer and applied to the
    /// component as a RotateTransform.
    /// </summary>
    [DataContract(Name = "AbstractGObjectWithActionRotatable", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObjectWithActionRotatable : AbstractGObjectWithAction
    {
    }
}
