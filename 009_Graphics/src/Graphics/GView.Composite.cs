namespace Graphics
{
    /// <summary>
    /// GView members that the composite slice's files call (the user objects library) and no piece
    /// declares, written from those callers (issue 26).
    /// </summary>
    public partial class GView
    {
        /// <summary>
        /// The images of a folder were copied into the project's images (a system template's images,
        /// taken into the project): the image lists and the studio are told.
        /// </summary>
        public static void UpdateImageFolder(string folder)
        {
            WPFHelpers.Controls.ImagesBrowser.NotifyImagesAdded(folder);
        }
    }
}
