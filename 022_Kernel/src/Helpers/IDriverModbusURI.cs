namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a Modbus tag: register address, I/O area, length and data type (the tag grids of the driver editors read it).
    /// </summary>
    public interface IDriverModbusURI : ICommURI
    {
        string Address { get; set; }

        int IOIndex { get; set; }

        int Length { get; set; }

        int TypeIndex { get; set; }
    }
}
