// Stands in for IWshRuntimeLibrary (Windows Script Host Object Model): IWshShortcut, the members
// the program sets on a shortcut.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }

        string Arguments { get; set; }

        string Description { get; set; }

        /// <summary>
        /// "path" or "path,index".
        /// </summary>
        string IconLocation { get; set; }

        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }
}
