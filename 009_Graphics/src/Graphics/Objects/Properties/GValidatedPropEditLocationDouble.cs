/*
 * A double edit property whose Dispose passes cleanup to the base class only on the first call.
 */
using Editors;

namespace Graphics.Objects.Properties;

public class GValidatedPropEditLocationDouble : GValidatedPropEditDouble
{
    private bool disposedValue;

    protected override void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            base.Dispose(disposing);
            disposedValue = true;
        }
    }
}
