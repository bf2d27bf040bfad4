using System;
using System.Windows;
using Suite;
using Kernel.Helpers;
using ImagesEditor.DockableWindows;

namespace ImageViewing
{
    /// <summary>
    /// Opens the images editor for an image inside the images folder and selects that image; it
    /// does nothing on any failure.
    /// </summary>
    internal abstract class ImageEditorLauncher
    {
        public static void OpenImage(string image)
        {
            Main main;
            string path, folder, file;
            Editors.IView imagesEditor;
            ImagesDock imageEditorDock;

            //make sure there is something passed, otherwise just do nothing
            if (image.IsNullOrWhiteSpace())
                return;

            //get the main window
            main = Application.Current?.MainWindow as Main;

            //if there is no main; do nothing
            if (main == null)
                return;

            //get the path and folder
            path = GetFullImagePath(image);
            // A null path (rejected or unresolvable) or a missing file leaves folder null.
            folder = System.IO.File.Exists(path) ? System.IO.Path.GetDirectoryName(path) : null;

            //if the file does not exist, do nothing more
            if (folder.IsNullOrEmpty())
                return;

            //check if the images editor is open, if so make sure that is active and just update the images, otherwise open editor
            imagesEditor = main.IsViewOpened(file = System.IO.Path.Combine(folder, "Images.img"));
            if (imagesEditor != null)
            {
                main.Activate(imagesEditor);

                imageEditorDock = imagesEditor as ImagesDock;
                // A view that is not an ImagesDock stays active, but no image is selected.
                if (imageEditorDock == null)
                    return;

                imageEditorDock.ActivateWindowsMode();

                // Refreshing before selecting lets the list include the file being selected.
                imageEditorDock.RefreshImages();
                imageEditorDock.SelectImage(path);
                return;
            }

            //if the images editor is not open, open it
            imagesEditor = main.OpenView(folder, new ImagesEditor.ImagesEditor());
            if (imagesEditor == null)
                return;

            main.Activate(imagesEditor);

            imageEditorDock = imagesEditor as ImagesDock;
            if (imageEditorDock == null)
                return;

            imageEditorDock.ActivateWindowsMode();

            imageEditorDock.RefreshImages();
            imageEditorDock.SelectImage(path);
        }

        /// <summary>
        /// Relative names resolve against ImagesPath, so "sub\a.png" becomes ImagesPath\sub\a.png.
        /// Invalid input, or a path that leaves the folder, such as "..\x.png", returns null.
        /// </summary>
        private static string GetFullImagePath(string image)
        {
            try
            {
                string path = image;

                //a relative path is combined with the Images Folder
                if (!System.IO.Path.IsPathRooted(path))
                    path = System.IO.Path.Combine(Paths.ImagesPath, image);

                //Use the full path file
                path = System.IO.Path.GetFullPath(path);

                //the fullpath must contain images folder or it can not be valid
                return IsUnderAllowedRoot(path) ? path : null;
            }
            catch { /*supress errors*/ }

            //the full path can not be determined
            return null;
        }

        private static bool IsUnderAllowedRoot(string fullPath)
        {
            string allowedRoot;

            if (fullPath.IsNullOrEmpty() || Kernel.Helpers.Paths.ImagesPath.IsNullOrEmpty())
                return false;

            // Trailing separators are trimmed and exactly one is added back. This way "C:\Images"
            // does not match "C:\ImagesOld\a.png", and the root itself never matches.
            allowedRoot = System.IO.Path.GetFullPath(Kernel.Helpers.Paths.ImagesPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

            return System.IO.Path.GetFullPath(fullPath).StartsWith(allowedRoot + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
