using System.Drawing;
using System.Reflection;

namespace WPFHelpers.Properties
{
    /// <summary>
    /// The resources of WPFHelpers: the program icon (Quamelin.ico beside this file, a blank
    /// placeholder), embedded in the assembly.
    /// </summary>
    public static class Resources
    {
        private static Icon quamelin;

        public static Icon Quamelin
        {
            get
            {
                if (quamelin == null)
                {
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("WPFHelpers.Properties.Quamelin.ico"))
                        quamelin = new Icon(stream);
                }
                return quamelin;
            }
        }
    }
}
