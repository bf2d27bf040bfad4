using System.Windows;

namespace Graphics.Objects
{
    /// <summary>
    /// The dashboard's look GOCreateTool copies while a dashboard is being placed on a screen
    /// (document share), as the other objects hand theirs: its component.
    /// </summary>
    public partial class GDashboard
    {
        public FrameworkElement GetPreviewObject()
        {
            return Component;
        }
    }
}
