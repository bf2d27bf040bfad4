using System.Windows;

namespace WPFHelpers
{
    /// <summary>
    /// ConfigurationHelper.SetWindowImage in the extension form its callers also use
    /// (this.SetWindowImage("Suite")).
    /// </summary>
    public static class WindowImageExtensions
    {
        public static void SetWindowImage(this Window window, string project = "Suite")
        {
            ConfigurationHelper.SetWindowImage(window, project);
        }
    }
}
