using Editors;

namespace Graphics.Objects.Properties;

public class GValidatedPropSizeDouble : GValidatedPropEditDouble
{
    private bool disposedValue;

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
