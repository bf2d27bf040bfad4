namespace Kernel.Helpers
{
    /// <summary>
    /// A driver document (002's DriverDocument): the kind of driver it configures.
    /// </summary>
    public interface IDriverDocument
    {
        DriverTypes Type { get; }
    }
}
