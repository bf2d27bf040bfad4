using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Security;
using Graphics.Objects;
using Kernel.Helpers;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// GDocument members that the composite slice's files call (the user object and its library
    /// browser, the tab's web export) and no piece declares, written from those callers.
    /// </summary>
    public partial class GDocument
    {
        /// <summary>
        /// A template can be opened when the installation's licence covers it (LoadTemplateSecurityItem:
        /// the template was made with this installation's serial, or the template licences file grants it).
        /// </summary>
        public bool CanOpenTemplate()
        {
            return LoadTemplateSecurityItem() != null;
        }

        /// <summary>
        /// Saves the picture of the template that the user objects library shows: the screen's objects
        /// drawn at its size, as UserObjectsIcons\&lt;folder.name&gt;.png in the project. False when
        /// nothing could be drawn or written.
        /// </summary>
        public bool SaveObjectIcon()
        {
            try
            {
                string projectPath = Program.IsRemoteViewer ? Paths.RemoteProjectPath : Paths.ProjectPath;
                string folder = System.IO.Path.Combine(projectPath, "UserObjectsIcons");
                double width = WindowSize != null && WindowSize._Width > 0 ? WindowSize._Width : 100;
                double height = WindowSize != null && WindowSize._Height > 0 ? WindowSize._Height : 100;

                Canvas canvas = new Canvas { Width = width, Height = height, Background = Background ?? Brushes.Transparent };
                foreach (IGraphicObject graphicObject in Items)
                {
                    if (graphicObject is GViewElement)
                        continue;
                    FrameworkElement component = graphicObject.Component;
                    if (component == null || component.Parent != null)
                        continue;
                    Canvas.SetLeft(component, graphicObject.Location._Left);
                    Canvas.SetTop(component, graphicObject.Location._Top);
                    canvas.Children.Add(component);
                }
                canvas.Measure(new Size(width, height));
                canvas.Arrange(new Rect(0, 0, width, height));
                canvas.UpdateLayout();

                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(canvas);
                canvas.Children.Clear();

                Directory.CreateDirectory(folder);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (FileStream stream = File.Create(System.IO.Path.Combine(folder, FullNameDocument.Replace("\\", ".") + ".png")))
                    encoder.Save(stream);
                return true;
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, e);
                return false;
            }
        }

        /// <summary>
        /// Copies the project's images to the Images folder of the web pages (webPath, else the
        /// project's web folder), under the names the pages give them (WPFHelper.RemoveInvalidCharacters
        /// of each file name, as GPropBrush's web export writes them).
        /// </summary>
        public static void CopyAllImages(string webPath = null)
        {
            string source = Paths.ImagesPath;
            if (string.IsNullOrEmpty(source) || !Directory.Exists(source))
                return;
            string target = System.IO.Path.Combine(webPath ?? ProjectSettingsHandler.DefaultWebFolder, "Images");

            foreach (string file in Directory.GetFiles(source, "*.*", SearchOption.AllDirectories))
            {
                try
                {
                    string relativeFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetRelativePath(source, file));
                    string folder = System.IO.Path.Combine(target, relativeFolder ?? "");
                    Directory.CreateDirectory(folder);
                    File.Copy(file, System.IO.Path.Combine(folder, WPFHelper.RemoveInvalidCharacters(System.IO.Path.GetFileName(file), true)), true);
                }
                catch (Exception e)
                {
                    Logger.Log(LogLevel.MessageSeverity.Warning, e);
                }
            }
        }
    }
}
