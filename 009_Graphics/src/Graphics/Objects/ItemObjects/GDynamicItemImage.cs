using System.Runtime.Serialization;
using Graphics.Objects.Properties;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// The dynamic image of a multi-tag viewer image cell: a GGenericDynamicImage saved under its own
    /// contract (GGenericDynamicImage names it as a KnownType); declared nowhere in the first commit.
    /// </summary>
    [DataContract(Name = "GDynamicItemImage", Namespace = "Graphics.Objects.ItemObjects")]
    public class GDynamicItemImage : GGenericDynamicImage
    {
    }
}
