using System.Windows;
using ConfigSuite.Internationalization;

namespace Suite.Controls.GridProperty
{
    public partial class ExpressionHelpDialog
    {
        /// <summary>The window's frame before its view is loaded (written from the constructor's call).</summary>
        private void InitializeDialog()
        {
            Title = StringTable.Expression;
            Width = 520;
            Height = 360;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }
    }
}
