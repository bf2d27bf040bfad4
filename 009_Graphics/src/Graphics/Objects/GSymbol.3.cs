/*
 * Builds the option lists for the symbol's color-mode, flip and stretch property combos and maps
 * their selected indexes to values. The flip combo's index becomes a LayoutTransform XML attribute
 * through CreateLayoutTransformAttribute. CopyNodeSkippingLayoutTransform then writes that
 * attribute onto an element, replacing any existing attribute with that name. The stretch combo's
 * index becomes a WPF Stretch through GetStretchFromIndex, so the option order in
 * BuildStretchOptions must match that switch.
 */
#region
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
#endregion

namespace Graphics.Objects;

public partial class GSymbol : AbstractGObjectWithActionRotatable
{
    private static void CopyNodeSkippingLayoutTransform(object attribute, object element)
    {
        // A null attribute, as returned for flip index 0, leaves the element unchanged.
        if (attribute == null || element == null)
            return;

        var destination = (XElement)element;
        var attributeFound = false;
        var i = 0;
        // The name match ignores case, and i stops at the first match; the replace branch reads
        // that position back from a fresh attribute list.
        foreach (var attribute2 in destination.Attributes().ToList())
        {
            if (attribute2.Name.ToString().ToUpper() == "LAYOUTTRANSFORM")
            {
                attributeFound = true;
                break;
            }

            i++;
        }

        // Replacing keeps the existing attribute's name casing and position, while the append
        // branch adds the new attribute at the end.
        if (attributeFound)
            destination.SetAttributeValue(destination.Attributes().ToList()[i].Name, ((XAttribute)attribute).Value);
        else
            destination.Add(attribute);
    }

    private XAttribute GetFlipTransformAttribute()
    {
        return CreateLayoutTransformAttribute(flipCombo.SelectedIndex);
    }

    private static XAttribute CreateLayoutTransformAttribute(int index)
    {
        switch (index)
        {
            case 1:
                return new XAttribute("LayoutTransform", "-1,0,0,1,200,0");
            case 2:
                return new XAttribute("LayoutTransform", "1,0,0,-1,0,200");
            case 3:
                return new XAttribute("LayoutTransform", "-1,0,0,-1,200,200");
            default:
                // Index 0 (no flip) and any unlisted index give null, so no transform is written.
                return null;
        }
    }

    private void InitializeColorModeCombo()
    {
        colorMode = new GPropCombo();
        BuildColorModeOptions();
    }

    private void BuildColorModeOptions()
    {
        var list = new List<string>();
        list.Add(StringTable.ColorMode_Original);
        list.Add(StringTable.ColorMode_Shaded);
        list.Add(StringTable.ColorMode_Solid);
        colorMode.Options = list;
    }

    private void InitializeFlipCombo()
    {
        flipCombo = new GPropCombo();
        BuildFlipOptions();
    }

    private void BuildFlipOptions()
    {
        var list = new List<string>();
        list.Add(StringTable.Flip_None);
        list.Add(StringTable.Flip_Horizontal);
        list.Add(StringTable.Flip_Vertical);
        list.Add(StringTable.Flip_Both);
        // This order gives indexes 0 to 3, which CreateLayoutTransformAttribute switches on.
        flipCombo.Options = list;
    }

    private void InitializeStretchSymbolCombo()
    {
        stretchSymbolCombo = new GPropCombo();
        BuildStretchOptions();
        // Index 1 maps to Uniform in GetStretchFromIndex, so new symbols default to uniform
        // stretch.
        stretchSymbolCombo.SelectedIndex = 1;
    }

    private void BuildStretchOptions()
    {
        var list = new List<string>();
        list.Add(StringTable.Bitmap_StretchType_Fill);
        list.Add(StringTable.Bitmap_StretchType_Uniform);
        list.Add(StringTable.Bitmap_StretchType_None);
        list.Add(StringTable.Bitmap_StretchType_UniformToFill);
        stretchSymbolCombo.Options = list;
    }

    private static System.Windows.Media.Stretch GetStretchFromIndex(int pFlow)
    {
        switch (pFlow)
        {
            case 0:
                return System.Windows.Media.Stretch.Fill;
            case 1:
                return System.Windows.Media.Stretch.Uniform;
            case 2:
                return System.Windows.Media.Stretch.None;
        }

        // Index 3 and any other unmatched value, including -1, fall back to UniformToFill.
        return System.Windows.Media.Stretch.UniformToFill;
    }
}
