using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// A tag that carries a communication address.
    /// </summary>
    public interface ITagComm
    {
        ITagProperty Comm { get; }

        ICommURI CommUri { get; }
    }
}
