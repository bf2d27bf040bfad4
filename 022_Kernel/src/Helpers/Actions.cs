namespace Kernel.Helpers
{
    /// <summary>
    /// What a document is being opened for: as it is, or as a copy of another.
    /// </summary>
    public enum Actions
    {
        Normal,
        COPY,
    }
}
