namespace Kernel.Helpers
{
    /// <summary>
    /// An object whose extra properties are shown expanded only in some states.
    /// </summary>
    public interface IExpandProperty
    {
        bool ExpandProperty { get; }
    }
}
