namespace Kernel.Helpers
{
    /// <summary>
    /// Kind of values a simulated tag produces; SimURI stores the name (Linear when none is set).
    /// </summary>
    public enum SimulationType
    {
        Linear,
        RandomNumbers
    }
}
