/*
 * Converts between RecipeSaveMode and an integer index for WPF bindings, where XML is 1 and File
 * is 0.
 */
using System;

using System.Windows.Data;

namespace RecipeEditor
{
  public class SaveModeConverter : IValueConverter
  {
    public SaveModeConverter()
    {      
    }

    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {      
      var mode = (RecipeSaveMode)value;
     
      if (mode == RecipeSaveMode.XML)
        return 1;
      else if (mode == RecipeSaveMode.File)
        return 0;
 
      // Any other mode gives -1.
      return -1;
    }

    // From view to VM  
    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      int val = (int)value;
      if (val == 1)
        return RecipeSaveMode.XML;
      else if (val == 0)
        return RecipeSaveMode.File;

      // Every integer other than 0 or 1 falls back to XML, so a -1 from Convert comes back as XML.
      return RecipeSaveMode.XML;
    }
  }
}
