/*
 * Builds the WPF visual for a symbol object: it finds the symbol's XAML file in the symbol
 * library, optionally flips and recolors it, and wraps the result in a Viewbox. generateComponent
 * checks that the file exists, logging an error if it does not, and then calls getChild. getChild
 * reads the first element that has attributes, sets a LayoutTransform from the flip combo, and
 * recolors the element through SymbolExtraction when a color mode is chosen. The edited XML is
 * then parsed with XamlReader, and any failure ends in a placeholder image.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using SYROZA.SymbolFactory.API;

namespace Graphics.Objects
{
	public partial class GSymbol : AbstractGObjectWithActionRotatable
	{
		public override object Clone()
		{
			GSymbol gSymbol = (GSymbol)base.Clone();
			// Each property object is replaced with the result of its own Clone call. The as casts
			// yield null if a Clone returns another type.
			gSymbol.Config = Config.Clone() as GSymbolConfig;
			gSymbol.ColorMode = ColorMode.Clone() as GPropCombo;
			gSymbol.Flip = Flip.Clone() as GPropCombo;
			gSymbol.BackgroundColor = BackgroundColor.Clone() as GPropBrush;
			gSymbol.FillColor = FillColor.Clone() as GPropBrush;
			gSymbol.Stretch = Stretch.Clone() as GPropCombo;
			return gSymbol;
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
			Viewbox result = new Viewbox();
			bool symbolMissing = false;
			if (!string.IsNullOrEmpty(symbolConfig.SelectedSymbolPath))
			{
				// Only the file name of SelectedSymbolPath is kept. The folder comes from the
				// library path plus the selected category.
				string path = Paths.SymbolLibraryPath + symbolConfig.SelectedSymbolCategory + "\\" + Path.GetFileName(symbolConfig.SelectedSymbolPath);
				if (!File.Exists(path))
				{
					// A second path, built with Paths.FormPath, is tried before the symbol counts
					// as missing and an error is logged.
					path = Paths.FormPath(Paths.FormPath(Paths.SymbolLibraryPath, symbolConfig.SelectedSymbolCategory), Path.GetFileName(path));
					if (!File.Exists(path))
					{
						string message = string.Format(StringTable.Symbol_NotExist, Name.Text);
						// Documents without a parent are logged with an empty document name.
						string documentName = ParentDocument != null ? ParentDocument.Name : "";
						MessageData messageData = new MessageData(message, documentName, new GraphicEditorReference(Name.Text, null));
						Logger.Log(LogLevel.MessageSeverity.Error, messageData);
						symbolMissing = true;
					}
				}
			}
			FrameworkElement child = null;
			// A missing file never reaches getChild. The placeholder is shown only when the object
			// is not subscribed and the program is not in runtime; otherwise the Viewbox stays
			// empty.
			if (!symbolMissing && !string.IsNullOrEmpty(symbolConfig.SelectedSymbolPath))
			{
				child = getChild();
			}
			else if (!base.IsSubscribed && !Program.IsRuntime)
			{
				child = CreateNoSymbolImage();
			}
			result.Child = child;
			result.Stretch = ToWpfStretch(stretchCombo.SelectedIndex);
			return result;
		}

		private Image CreateNoSymbolImage()
		{
			Image image = new Image();
			BitmapImage bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			// The placeholder is loaded from the Viewer or the Suite resources, depending on
			// whether the viewer is running.
			if (ViewerTagManager.IsRunning)
			{
				bitmapImage.UriSource = Res.GetBmpPackedImageUri("/images/nosymbol.png", "Viewer");
			}
			else
			{
				bitmapImage.UriSource = Res.GetBmpPackedImageUri("/images/nosymbol.png", "Suite");
			}
			bitmapImage.EndInit();
			image.Stretch = ToWpfStretch(stretchCombo.SelectedIndex);
			image.Source = bitmapImage;
			return image;
		}

		public FrameworkElement getChild()
		{
			if (string.IsNullOrEmpty(symbolConfig.SelectedSymbolPath))
			{
				return CreateNoSymbolImage();
			}
			string path = Paths.SymbolLibraryPath + symbolConfig.SelectedSymbolCategory + "\\" + Path.GetFileName(symbolConfig.SelectedSymbolPath);
			try
			{
				// This check only covers the plainly concatenated path. If it throws, the error is
				// logged and loading is still attempted.
				if (!File.Exists(path))
				{
					return CreateNoSymbolImage();
				}
			}
			catch (Exception ex)
			{
				MessageData text2 = new MessageData(string.Format(StringTable.Symbol_NotExist, ex.Message), "GSymbol");
				RuntimeLogger.Log(LogLevel.MessageSeverity.Error, text2);
			}
			try
			{
				XmlReader xmlReader = XmlReader.Create(path);
				xmlReader.MoveToContent();
				XElement xElement = null;
				xmlReader.Read();
				// XNode.ReadFrom moves the reader past the element it consumes, so only
				// non-element nodes need an explicit Read. If no element has attributes, xElement
				// is left as the last element read, or null.
				while (!xmlReader.EOF)
				{
					if (xmlReader.NodeType == XmlNodeType.Element)
					{
						xElement = (XNode.ReadFrom(xmlReader) as XElement);
						if (xElement != null && xElement.HasAttributes)
						{
							break;
						}
					}
					else
					{
						xmlReader.Read();
					}
				}
				SymbolExtraction symbolExtraction = new SymbolExtraction();
				string text4 = fillBrush.SelectedBrush.ToString();
				// When subscribed, a dynamic fill is first converted to a concrete brush, and that
				// brush's string is passed to the recolorer.
				if (base.IsSubscribed && fillBrush.IsDynamic)
				{
					text4 = fillBrush.ConvertToBrush(true).ToString();
				}
				ApplyAttributeToElement(GetFlipAttribute(), xElement);
				bool recolorFailed = false;
				if (colorModeCombo.SelectedIndex > 0)
				{
					// A return value of 0 counts as a failure, which skips parsing and falls
					// through to the placeholder.
					recolorFailed = symbolExtraction.GetRecoloredXamlElement(text4, colorModeCombo.SelectedIndex, ref xElement) == 0;
				}
				if (!recolorFailed)
				{
					StringBuilder stringBuilder = new StringBuilder();
					using (StringWriter stringWriter = new StringWriter(stringBuilder))
					{
						xElement.Save(stringWriter, SaveOptions.None);
						string xaml = stringBuilder.ToString();
						// Each Tag="{x:Null}" is replaced with an empty Tag before XamlReader.Load
						// parses the text.
						if (xaml.Contains("Tag=\"{x:Null}\""))
						{
							xaml = xaml.Replace("Tag=\"{x:Null}\"", "Tag=\"\"");
						}
						xmlReader = XmlReader.Create(new StringReader(xaml));
						FrameworkElement element = XamlReader.Load(xmlReader) as FrameworkElement;
						// The background brush is applied only to a Canvas root, and only when
						// recoloring is on.
						if (element is Canvas canvas && colorModeCombo.SelectedIndex > 0)
						{
							Brush background = backgroundBrush.SelectedBrush;
							if (base.IsSubscribed && backgroundBrush.IsDynamic)
							{
								background = backgroundBrush.ConvertToBrush(true);
							}
							canvas.Background = background;
						}
						return element;
					}
				}
			}
			catch
			{
			}
			// Reached on a failed recolor or on any exception swallowed above.
			return CreateNoSymbolImage();
		}

		/// <summary>
		/// Looks for an existing LayoutTransform attribute, ignoring case. If one is found, its
		/// value is overwritten and its original name spelling is kept; otherwise the new attribute
		/// is added. A null attribute or node leaves the element unchanged.
		/// </summary>
		private static void ApplyAttributeToElement(object newNode, object node)
		{
			if (newNode != null && node != null)
			{
				bool flag = false;
				int index = 0;
				foreach (XAttribute attribute in ((XElement)node).Attributes().ToList())
				{
					if (attribute.Name != null && attribute.Name.ToString().ToUpper() == "LAYOUTTRANSFORM")
					{
						flag = true;
						break;
					}
					index++;
				}
				if (!flag)
				{
					((XContainer)node).Add(newNode);
				}
				else
				{
					((XElement)node).SetAttributeValue(((XElement)node).Attributes().ToList()[index].Name, ((XAttribute)newNode).Value);
				}
			}
		}

		private XAttribute GetFlipAttribute()
		{
			return BuildFlipAttribute(flipCombo.SelectedIndex);
		}

		/// <summary>
		/// The values are matrix fields M11,M12,M21,M22,OffsetX,OffsetY. Index 1 negates X, 2
		/// negates Y and 3 negates both, while any other index yields null, so no flip is applied.
		/// </summary>
		private static XAttribute BuildFlipAttribute(int flipIndex)
		{
			switch (flipIndex)
			{
			case 0:
				return null;
			case 1:
				return new XAttribute("LayoutTransform", "-1,0,0,1,200,0");
			case 2:
				return new XAttribute("LayoutTransform", "1,0,0,-1,0,200");
			case 3:
				return new XAttribute("LayoutTransform", "-1,0,0,-1,200,200");
			default:
				return null;
			}
		}
	}
}
