using System.Windows;
using WPFHelpers;

namespace TagsEditor;

/// <summary>
///     Interaction logic for TagBrowser.xaml
/// </summary>
public partial class TagBrowser : Window
{
    public TagBrowser()
    {
        InitializeComponent();

        // Must follow InitializeComponent so the loaded window exists before setting its icon.
        ConfigurationHelper.SetWindowImage(this, "Suite");
    }
}
