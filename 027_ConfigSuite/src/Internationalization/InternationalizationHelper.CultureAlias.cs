using System.Globalization;

namespace ConfigSuite.Internationalization
{
    public partial class InternationalizationHelper
    {
        /// <summary>
        /// The culture of the configured language; see <see cref="GetCulture"/>.
        /// </summary>
        public static CultureInfo getCulture()
        {
            return GetCulture();
        }
    }
}
