using System;
using System.Windows.Media.Imaging;

namespace WPFHelpers
{
    /// <summary>
    /// Images packed into the program's assemblies as WPF resources, named by their path inside
    /// the assembly ("/Icons/Root.ico"; a path written with backslashes is taken the same way).
    /// </summary>
    public static class Res
    {
        /// <summary>The pack URI of the resource at path in the given assembly (the studio's, Suite, by default;
        /// null names the running program's own assembly).</summary>
        public static Uri GetBmpPackedImageUri(string path, string assembly = "Suite")
        {
            string resource = path.Replace('\\', '/');
            if (!resource.StartsWith("/"))
                resource = "/" + resource;
            return new Uri("pack://application:,,," + (assembly == null ? "" : "/" + assembly + ";component") + resource, UriKind.Absolute);
        }

        /// <summary>The image of the resource at path in the given assembly, loaded at once.</summary>
        public static BitmapImage LoadBmpPackedImage(string path, string assembly = "Suite")
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = GetBmpPackedImageUri(path, assembly);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }
    }
}
