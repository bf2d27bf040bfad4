/*
 * Holds a display name and a path for one recently used file; both are set at construction and can
 * change later.
 */
using Suite.ViewModels;

namespace Suite
{
    public class MostRecentFile
    {
        public MostRecentFile(string name, string path)
        {
            Name = name;
            Path = path;
        }


        public string Name { get { return name; } set { name = value; } }
        public string Path { get { return path; } set { path = value; } }
        private string name;
        private string path;
    }
}
