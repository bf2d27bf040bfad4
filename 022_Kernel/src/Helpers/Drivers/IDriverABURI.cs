using Kernel.Helpers;

namespace Kernel.Helpers.Drivers
{
    /// <summary>
    /// Communication address of an Allen-Bradley tag: address, quantity, tag type, legacy protocol and simulation type (the tag grids of the driver editors read it).
    /// </summary>
    public interface IDriverABURI : ICommURI
    {
        string Address { get; set; }

        bool IsABLegacy { get; set; }

        string Quantity { get; set; }

        int SimulationTypeIndex { get; set; }

        int TagTypeIndex { get; set; }
    }
}
