using Editors;

namespace Graphics.Objects.Properties;

public class GValidatedPropSizeDouble : GValidatedPropEditDouble
{
    private bool disposedValue;

    /// <summary>
    /// A new size value with no bounds (GButtonThickness's sides; written from that caller).
    /// </summary>
    public static GValidatedPropSizeDouble Unlimited
    {
        get { return new GValidatedPropSizeDouble(); }
    }

    /// <summary>
    /// The guard keeps a repeated Dispose call from reaching the base again.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            base.Dispose(disposing);
            disposedValue = true;
        }
    }
}
