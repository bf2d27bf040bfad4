// Stands in for IWshRuntimeLibrary (Windows Script Host Object Model): WshShell, of which the
// program calls CreateShortcut only.
namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        /// <summary>
        /// A shortcut to be written at pathLink; nothing is written until its Save().
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }
}
