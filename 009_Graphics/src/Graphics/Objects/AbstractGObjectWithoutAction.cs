using System.Runtime.Serialization;

namespace Graphics.Objects
{
    /// <summary>
    /// A graphic object that runs no actions of its own (alarm viewer, trends, charts, grids, tabs, group
    /// screens, video, browser, dashboard): what it shows is driven by its properties and its script wrapper.
    /// </summary>
    [DataContract(Name = "AbstractGObjectWithoutAction", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObjectWithoutAction : AbstractGObject
    {
    }
}
