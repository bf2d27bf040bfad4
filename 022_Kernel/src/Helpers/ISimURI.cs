namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a simulated tag (<see cref="SimURI"/>: the kind of simulation,
    /// samples and frequency).
    /// </summary>
    public interface ISimURI : ICommURI
    {
    }
}
