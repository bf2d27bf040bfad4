namespace Kernel.Helpers
{
    /// <summary>
    /// An object shown in the property grid (screen objects, tag properties, a document's
    /// properties): the name the grid and the screen's HTML export know it by.
    /// </summary>
    public interface IPropertyGridHelper
    {
        string PGName { get; }
    }
}
