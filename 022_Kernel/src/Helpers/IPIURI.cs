namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a PI historian tag (<see cref="PIURI"/> packs its request fields
    /// into the item).
    /// </summary>
    public interface IPIURI : ICommURI
    {
    }
}
