namespace Kernel.Helpers
{
    /// <summary>
    /// Query mode of a PI historian request (PIURI.Mode, 1 and up); PIURI.ModeIndex converts the
    /// number through it. No mode is named by the code.
    /// </summary>
    public enum QueryMode
    {
    }
}
