using System.Runtime.Serialization;
using Graphics.Objects.Properties;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// The dynamic image of a multi-tag viewer image cell: a GGenericDynamicImage saved under its own
    /// contract (GGenericDynamicImage names it as a KnownType); declared nowhere in the first commit. Its
    /// expression is an item expression, run for each row (the viewer casts it to GItemExpr).
    /// </summary>
    [DataContract(Name = "GDynamicItemImage", Namespace = "Graphics.Objects.ItemObjects")]
    public class GDynamicItemImage : GGenericDynamicImage
    {
        public GDynamicItemImage()
        {
            DynamicExpression = new GItemExpr(false) { PropertyName = "Dynamic Source" };
        }

        [OnDeserialized]
        private void OnItemDeserialized(StreamingContext context)
        {
            if (!(DynamicExpression is GItemExpr))
                DynamicExpression = new GItemExpr(false) { PropertyName = "Dynamic Source", Expression = DynamicExpression?.Expression };
        }
    }
}
