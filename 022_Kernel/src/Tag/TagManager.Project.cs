using System.IO;
using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// Loading the tag documents and data types of the open project.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// Loads the data types (the ".dt" files under Paths.UDTPath) when asked, then every tag
        /// document (the ".tg" files under the tags folder, RemoteTagsPath for a remote program),
        /// each named by its path below the folder; then tells the reload handlers.
        /// </summary>
        public static void Init(bool remote, bool loadDataTypesFiles)
        {
            if (loadDataTypesFiles && Directory.Exists(Paths.UDTPath))
            {
                foreach (string file in Directory.GetFiles(Paths.UDTPath, "*.dt", SearchOption.AllDirectories))
                {
                    TagManager udt = LoadFromFile(file, true);
                    udt.SetName(null, NameInFolder(Paths.UDTPath, file));
                    AddManager(udt);
                }
            }

            string folder = remote ? Paths.RemoteTagsPath : Paths.TagsPath;
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.tg", SearchOption.AllDirectories))
                {
                    TagManager doc = LoadFromFile(file, false);
                    doc.SetName(null, NameInFolder(folder, file));
                    AddManager(doc);
                }
            }

            OnTagManagerReloaded("");
        }

        private static string NameInFolder(string folder, string file)
        {
            string name = Path.GetRelativePath(folder, file);
            return Path.ChangeExtension(name, null).Replace('\\', '/');
        }
    }
}
