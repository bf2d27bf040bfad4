/*
 * Defines the tag browser window, which loads its XAML layout, applies a shared window image, and
 * exposes a static instance slot through two accessors.
 */
using System.Windows;
using System.Windows.Markup;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows.Controls;
using WPFHelpers;

namespace TagsEditor
{
    /// <summary>
    /// TagBrowser
    /// </summary>
    public partial class TagBrowser : System.Windows.Window
    {
        /// <summary>
        /// Shared slot read by both static accessors below.
        /// </summary>
        private static TagBrowser tagBrowser;

        public TagBrowser()
        {
            InitializeComponent();
            // Set window image from shared resource
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        internal static bool IsInstanceNull()
        {
            return tagBrowser == null;
        }

        /// <summary>
        /// Returns the field as stored, which may be null; callers can check IsInstanceNull first.
        /// </summary>
        internal static TagBrowser GetInstance()
        {
            return tagBrowser;
        }
    }
}
