namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a GE SRTP tag: tag name, data format and simulation type (the tag grids of the driver editors read it).
    /// </summary>
    public interface IDriverGESrtpURI : ICommURI
    {
        int DataFormatIndex { get; set; }

        int SimulationTypeIndex { get; set; }

        string TagName { get; set; }
    }
}
