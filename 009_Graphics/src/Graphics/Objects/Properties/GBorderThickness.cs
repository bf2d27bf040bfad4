/*
 * Thickness subtype whose Clone returns a GBorderThickness with the same Thickness.
 */
namespace Graphics.Objects.Properties
{
    public class GBorderThickness : GThickness
    {
        public object Clone()
        {
            return new GBorderThickness() { Thickness = this.Thickness };
        }
    }
}
