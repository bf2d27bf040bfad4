using System.Drawing;
using System.Windows.Forms;

namespace WPFHelpers
{
    /// <summary>
    /// Makes the picture box that shows an icon in a PhiMessageBoxHelper.
    /// </summary>
    internal static class MyImage
    {
        /// <summary>A picture box of the given size showing the icon, centred.</summary>
        public static PictureBox Set(Icon icon, int width, int height)
        {
            return new PictureBox
            {
                Image = icon.ToBitmap(),
                Size = new Size(width, height),
                SizeMode = PictureBoxSizeMode.CenterImage
            };
        }
    }
}
