namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a Siemens tag: address, data type and simulation type (the tag grids of the driver editors read it).
    /// </summary>
    public interface IDriverSiemensURI : ICommURI
    {
        string Address { get; set; }

        int DataTypeIndex { get; set; }

        int SimulationTypeIndex { get; set; }
    }
}
