namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a BACnet tag: object type, instance and property (the tag grids of the driver editors read it).
    /// </summary>
    public interface IDriverBacnetURI : ICommURI
    {
        string Instance { get; set; }

        int ObjectIndex { get; set; }

        int PropertyIndex { get; set; }
    }
}
