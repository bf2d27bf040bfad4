using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.VideoPlayerObjects
{
	/// <summary>
	/// Interaction logic for VideoPlayerPreview.xaml
	/// </summary>
	public partial class VideoPlayerPreview : UserControl
	{
		public VideoPlayerPreview()
		{
			// Loads the XAML layout, an empty Grid; without it the control has no content.
			InitializeComponent();
		}
	}
}
