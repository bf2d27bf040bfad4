namespace Kernel.ProjectInfo
{
    /// <summary>
    /// The project identity (name, id and version) that ProjectInfo keeps.
    /// </summary>
    public interface IProjectInfo
    {
    }
}
