using System.IO;
using System.Linq;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// Graphics copies the images of a system template into the project's images (the user objects
    /// library, saving a system template in the project) and tells the image lists and the studio about
    /// them here, as the picker does for an image it adds.
    /// </summary>
    public partial class ImagesBrowser
    {
        /// <summary>
        /// Announces every image of a folder (and its subfolders) added to the project's images.
        /// </summary>
        public static void NotifyImagesAdded(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories))
            {
                if (imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                    AddNewImage?.Invoke(file);
            }
            updateItems?.Invoke();
        }
    }
}
