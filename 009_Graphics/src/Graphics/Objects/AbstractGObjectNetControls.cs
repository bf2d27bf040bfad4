using System.Runtime.Serialization;

namespace Graphics.Objects
{
    /// <summary>
    /// A graphic object that hosts a .NET control loaded from an assembly (GNetControl).
    /// </summary>
    [DataContract(Name = "AbstractGObjectNetControls", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObjectNetControls : AbstractGObjectWithAction
    {
    }
}
