using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using System.Xml.Linq;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using SYROZA.SymbolFactory.API;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using WPFHelpers;
using Image = System.Windows.Controls.Image;
using System.Text;

namespace Graphics.Objects
{
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        /// <summary>
        /// Both brushes also forward changes from their expressions, so a change in an expression
        /// value raises the same notifications as the brush itself.
        /// </summary>
        public override bool SetNotificationChange()
        {
            symbolConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
            symbolConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
            
            fillBrush.SetNotificationChanges(IsSubscribed);
            fillBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
            fillBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
            fillBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            fillBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
            backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
            backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

            colorMode.RegisterOnPropertyChanging(ProcessPropertyChanging);
            colorMode.RegisterOnPropertyChanged(ProcessPropertyChanged);

            flipCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
            flipCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
            
            stretchSymbolCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
            stretchSymbolCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);

            base.SetNotificationChange();
            return true;
        }

        public override Size getDefaultSize()
        {
            return new Size(100, 100);
        }

#if false // repeat of GSymbol.2.2.cs
        public override object Clone()
        {
            // Each property object is cloned rather than shared with the original.
            var clone = (GSymbol)base.Clone();
            clone.Config = Config.Clone() as GSymbolConfig;
            clone.ColorMode = ColorMode.Clone() as GPropCombo;
            clone.Flip = Flip.Clone() as GPropCombo;
            clone.BackgroundColor = BackgroundColor.Clone() as GPropBrush;
            clone.FillColor = FillColor.Clone() as GPropBrush;
            clone.Stretch = Stretch.Clone() as GPropCombo;
            return clone;
        }

        public override string getIndex()
        {
            return "symbols.html";
        }

        public FrameworkElement GetPreviewObject()
        {
            return Component;
        }
        
        public FrameworkElement generateComponent()
        {
            Viewbox container = new Viewbox();
            bool noReference = false;
            if (!string.IsNullOrEmpty(symbolConfig.SelectedSymbolPath))
            {
                // Only the file name of the stored path is used. The file is looked up under the
                // library folder and the selected category.
                string path = Paths.SymbolLibraryPath + symbolConfig.SelectedSymbolCategory + "\\" + Path.GetFileName(symbolConfig.SelectedSymbolPath);
                if (!File.Exists(path))
                {
                    path = Paths.FormPath(Paths.FormPath(Paths.SymbolLibraryPath, symbolConfig.SelectedSymbolCategory), Path.GetFileName(path));
                    if (!File.Exists(path))
                    {
                        string documentName = ParentDocument != null ? ParentDocument.Name : "";
                        MessageData data = new MessageData(
                            string.Format(StringTable.Symbol_NotExist, Name.Text),
                            documentName,
                            new GraphicEditorReference(Name.Text, null));
                        Logger.Log(LogLevel.MessageSeverity.Error, data);
                        noReference = true;
                    }
                }
            }

            FrameworkElement child = null;
            // With a missing file, the editor shows the placeholder. At runtime or when
            // subscribed, the Viewbox stays empty.
            if (!noReference && !string.IsNullOrEmpty(symbolConfig.SelectedSymbolPath))
            {
                child = getChild();
            }
            else if (!IsSubscribed && !Program.IsRuntime)
            {
                child = CreateNoSymbolImage();
            }

            if (child != null)
            {
                container.Child = child;
            }

            container.Stretch = GetStretchFromIndex(stretchSymbolCombo.SelectedIndex);
            return container;
        }
        
        private Image CreateNoSymbolImage()
        {
            Image image = new Image();
            BitmapImage imageSource = new BitmapImage();
            imageSource.BeginInit();
            // The placeholder is loaded from the viewer's resources when the viewer is running,
            // and from the suite's resources otherwise.
            if (ViewerTagManager.IsRunning)
            {
                imageSource.UriSource = Res.GetBmpPackedImageUri("/images/nosymbol.png", "Viewer");
            }
            else
            {
                imageSource.UriSource = Res.GetBmpPackedImageUri("/images/nosymbol.png", "Suite");
            }
            imageSource.EndInit();
            image.Stretch = GetStretchFromIndex(stretchSymbolCombo.SelectedIndex);
            image.Source = imageSource;
            return image;
        }
        
        public FrameworkElement getChild()
        {
            if (string.IsNullOrEmpty(symbolConfig.SelectedSymbolPath))
            {
                return CreateNoSymbolImage();
            }

            string sourceFile = Paths.SymbolLibraryPath + symbolConfig.SelectedSymbolCategory + "\\" + Path.GetFileName(symbolConfig.SelectedSymbolPath);
            try
            {
                if (!File.Exists(sourceFile))
                {
                    return CreateNoSymbolImage();
                }
            }
            catch (Exception ex)
            {
                MessageData data = new MessageData(
                    string.Format(StringTable.Symbol_NotExist, ex.Message),
                    "GSymbol");
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, data);
            }

            try
            {
                using (XmlReader r = XmlReader.Create(sourceFile))
                {
                    XElement xe = null;

                    // MoveToContent leaves the reader on the root, so the first Read moves below
                    // it and the root element itself is never taken as the symbol.
                    r.MoveToContent();

                    r.Read();
                    while (!r.EOF)
                    {
                        if (r.NodeType != XmlNodeType.Element)
                        {
                            r.Read();
                            continue;
                        }

                        xe = XNode.ReadFrom(r) as XElement;

                        if (xe == null) continue;

                        // The first element with attributes is kept. An element without attributes
                        // is consumed whole by ReadFrom, so its children are never examined. If no
                        // element has attributes, xe holds the last element read, or null when
                        // there is none.
                        if (xe.HasAttributes) break;
                    }

                    SymbolExtraction se = new SymbolExtraction();
                    string primaryColor = fillBrush.SelectedBrush.ToString();
                    // When subscribed, a dynamic brush is evaluated from its expression, so the
                    // symbol shows the current value rather than the design-time selection.
                    if (IsSubscribed && fillBrush.IsDynamic)
                    {
                        primaryColor = fillBrush.ConvertToBrush(true).ToString();
                    }

                    CopyNodeSkippingLayoutTransform(GetFlipTransformAttribute(), xe);

                    bool recolorFailed = false;
                    if (colorMode.SelectedIndex > 0)
                    {
                        // A zero result from the recoloring means failure, and the placeholder is
                        // shown instead of an uncolored symbol. Index 0 means the symbol is not
                        // recolored.
                        recolorFailed = se.GetRecoloredXamlElement(primaryColor, colorMode.SelectedIndex, ref xe) == 0;
                    }

                    if (recolorFailed)
                    {
                        return CreateNoSymbolImage();
                    }

                    StringBuilder result = new StringBuilder();
                    using (StringWriter stringWriter = new StringWriter(result))
                    {
                        xe.Save(stringWriter, SaveOptions.None);

                        string xamlS = result.ToString();
                        // Any Tag set to the x:Null markup extension becomes an empty string
                        // before the markup is parsed.
                        if (xamlS.Contains("Tag=\"{x:Null}\"")) xamlS = xamlS.Replace("Tag=\"{x:Null}\"", "Tag=\"\"");
                        XmlReader xamlReader = XmlReader.Create(new StringReader(xamlS));

                        FrameworkElement fe = XamlReader.Load(xamlReader) as FrameworkElement;
                        // The background brush is applied only when the symbol is recolored and
                        // its root is a Canvas. Otherwise the background setting has no effect.
                        if (fe is Canvas && colorMode.SelectedIndex > 0)
                        {
                            Brush background = backgroundBrush.SelectedBrush;
                            if (IsSubscribed && backgroundBrush.IsDynamic)
                            {
                                background = backgroundBrush.ConvertToBrush(true);
                            }
                            (fe as Canvas).Background = background;
                        }
                        return fe;
                    }
                }
            }
            catch
            {
                return CreateNoSymbolImage();
            }
        }
#endif
    }
}
