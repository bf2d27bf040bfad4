/*
 * Shows a preview of the picture held in a GPropBrush, lets the user pick a new one from a dialog,
 * and lets them change how it is stretched. SelectedColor is the shared state. When it changes,
 * the preview and the stretch box are refilled from its ImageBrush, with the loading flag set so
 * that the refill does not write back. Picking a file stores its name in the target, then builds
 * an ImageBrush from the target's PathPicture. Changing the stretch replaces the brush with a copy
 * that carries the new mode.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace Graphics.Objects.Properties.BrushControl
{
    /// <summary>
    /// The Image tab of the brush dialog: a picture of the project's images folder (chosen with
    /// ImagesBrowser) and how it is stretched. The choice is written at once into SelectedColor:
    /// UriToPicture takes the picture's name and SelectedBrush an ImageBrush of it (PathPicture).
    /// With AcceptsGif false an animated GIF is refused.
    /// </summary>
    public class ImagePicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(GPropBrush), typeof(ImagePicker), new PropertyMetadata(null, OnSelectedColorChanged));

        private readonly Image preview = new Image { Stretch = Stretch.Uniform, Width = 200, Height = 150, Margin = new Thickness(4) };
        private readonly ComboBox stretch = new ComboBox { Margin = new Thickness(4), MinWidth = 100 };
        /// <summary>
        /// Set while OnSelectedColorChanged fills the controls, so that setting the combo box's
        /// item does not run ApplyStretch and replace the brush that is being loaded.
        /// </summary>
        private bool loading;

        public ImagePicker()
        {
            var browse = new Button { Content = "...", MinWidth = 30, Margin = new Thickness(4) };
            browse.Click += (sender, e) => Browse();
            // Every Stretch value is listed and Fill is preselected; Fill is also the fallback
            // when there is no brush or no selection.
            foreach (Stretch mode in Enum.GetValues(typeof(Stretch)))
                stretch.Items.Add(mode);
            stretch.SelectedItem = Stretch.Fill;
            stretch.SelectionChanged += (sender, e) => ApplyStretch();

            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(browse);
            row.Children.Add(stretch);
            var panel = new StackPanel();
            panel.Children.Add(preview);
            panel.Children.Add(row);
            Content = panel;
        }

        /// <summary>False refuses GIF pictures (objects that cannot animate them).</summary>
        public bool AcceptsGif { get; set; } = true;

        public GPropBrush SelectedColor
        {
            get => (GPropBrush)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ImagePicker)d;
            // A null value, or a brush that is not an ImageBrush, clears the preview and resets
            // the stretch box to Fill.
            var image = (e.NewValue as GPropBrush)?.SelectedBrush as ImageBrush;
            picker.loading = true;
            try
            {
                picker.preview.Source = image?.ImageSource;
                picker.stretch.SelectedItem = image?.Stretch ?? Stretch.Fill;
            }
            finally
            {
                picker.loading = false;
            }
        }

        private void Browse()
        {
            GPropBrush target = SelectedColor;
            // With no target the button does nothing, since the picked name would have nowhere to
            // go.
            if (target == null)
                return;
            var browser = new ImagesBrowser(target.UriToPicture, true) { Owner = Window.GetWindow(this) };
            if (browser.ShowDialog() != true || string.IsNullOrEmpty(browser.FilePath))
                return;
            // The extension is compared ignoring case, so "photo.GIF" is refused as well, and the
            // target is left untouched.
            if (!AcceptsGif && string.Equals(Path.GetExtension(browser.FilePath), ".gif", StringComparison.OrdinalIgnoreCase))
            {
                CustomMessageBox.Show(Window.GetWindow(this), StringTable.No_Support_For_Img_And_Gif, StringTable.Warning, MessageBoxButton.OK);
                return;
            }
            // The name is stored before the bitmap is loaded, and the bitmap is read from
            // PathPicture rather than from the dialog's path. If loading throws, the name stays
            // changed while the brush and the preview keep the old picture.
            target.UriToPicture = browser.FilePath;
            BitmapImage picture;
            try
            {
                picture = new BitmapImage(new Uri(target.PathPicture));
            }
            catch (Exception)
            {
                return;
            }
            target.SelectedBrush = new ImageBrush(picture) { Stretch = (Stretch)(stretch.SelectedItem ?? Stretch.Fill) };
            preview.Source = picture;
        }

        private void ApplyStretch()
        {
            if (loading || SelectedColor?.SelectedBrush is not ImageBrush image || stretch.SelectedItem is not Stretch mode)
                return;
            // CloneCurrentValue gives a modifiable copy even when the current brush is frozen, and
            // assigning it back replaces the brush as a whole.
            var copy = image.CloneCurrentValue();
            copy.Stretch = mode;
            SelectedColor.SelectedBrush = copy;
        }
    }
}
