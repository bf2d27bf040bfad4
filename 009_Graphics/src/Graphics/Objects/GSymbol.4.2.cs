/*
 * Builds the inline CSS style attribute for a symbol. It picks object-fit from the stretch combo
 * and reads the symbol file's XML root Width and Height. When the fit is none, it sets
 * object-position by comparing the object's size with the symbol file's size.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Globalization;

namespace Graphics.Objects;
/// <summary>
/// Ukládá všechny hodnoty potřebné pro popis symbolu
/// </summary>
public partial class GSymbol : AbstractGObjectWithActionRotatable
{
	/// <summary>
	/// Vrací css styl objektu.
	/// </summary>
	public override string GetStyle
	{
		get
		{
			string objectFit = "";
			double xmlWidth = 0, xmlHeight = 0;
			string objectPosition = "";
			string str = Config.SelectedSymbolCategory + "\\" + Path.GetFileName(Config.SelectedSymbolPath);
			string path = Kernel.Helpers.Paths.SymbolLibraryPath + str;
			// Index 3 gives cover, 1 gives contain, 2 gives fill, and any other index gives none.
			if (stretchCombo.SelectedIndex == 3)
				objectFit = "cover";
			else if (stretchCombo.SelectedIndex == 1)
				objectFit = "contain";
			else if (stretchCombo.SelectedIndex == 2)
				objectFit = "fill";
			else
				objectFit = "none";
			
			if (File.Exists(path))
			{
				// Attributes are parsed with the invariant culture, so a period is the decimal
				// separator. Missing or unparsable values leave 0.
				if (XDocument.Load(path).Root.Attribute("Width") != null)
					double.TryParse(XDocument.Load(path).Root.Attribute("Width").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out xmlWidth);
				if (XDocument.Load(path).Root.Attribute("Height") != null)
					double.TryParse(XDocument.Load(path).Root.Attribute("Height").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out xmlHeight);
			}
			else
			{
				xmlWidth = 0;
				xmlHeight = 0;
				objectPosition = "0px 0";
			}

			if (objectFit == "none")
			{
				// Example: a size of 200×50 against a file of 100×80 is wider but not taller, so
				// the result is "0 50%".
				if (Size._Width > xmlWidth)
					if(Size._Height > xmlHeight)
						objectPosition = "0px 0";
					else
						objectPosition = "0 50%";
				else
					if (Size._Height > xmlHeight)
						objectPosition = "50% 0";
					else
						objectPosition = "50% 50%";
			}
			else
				objectPosition = "50% 50%";

			// Values are rounded, and any comma is replaced with a period so the CSS numbers do
			// not depend on the current culture.
			return string.Format("style=\"object-fit:" + objectFit + "; " +
			"object-position:" + objectPosition + "; " +
			"position:absolute; top:{0}px; left:{1}px; width:{2}px; height:{3}px; z-index:{4}; \"",
				Math.Round(Location.Top.Value).ToString().Replace(',', '.'),
				Math.Round(Location.Left.Value).ToString().Replace(',', '.'),
				Math.Round(Size.Width.Value).ToString().Replace(',', '.'),
				Math.Round(Size.Height.Value).ToString().Replace(',', '.'),
				this.ZIndex);
		}
	}
}
