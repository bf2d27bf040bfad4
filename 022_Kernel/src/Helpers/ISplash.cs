namespace Kernel.Helpers
{
    /// <summary>
    /// A splash window that tells what a long start-up step is doing (the viewer's SplashHelper).
    /// </summary>
    public interface ISplash
    {
        bool IsRunning { get; }

        void Start(string description);

        void UpdateDescription(string description);

        void Close();
    }
}
