using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using DynamicExpresso;
using Kernel.Helpers;
using System.IO;
using System.Linq;
using System.Windows;


namespace Graphics.Objects;

/// <summary>
/// The GSymbol class is a graphic object for displaying symbols from a symbol library.
/// </summary>
public partial class GSymbol : AbstractGObjectWithActionRotatable
{
    #region Methods

    /// <summary>
    /// Copy a symbol from the graphics symbol library to the projects subfolder "SymbolLibrary XAML"
    /// </summary>
    /// <param name="symbolFullName">Full name of the desired symbol</param>
    public static void CopyXAMLToHTMLFolder(string symbolFullName)
    {
        CopyXAMLToHTMLFolder(symbolFullName, ProjectSettingsHandler.DefaultWebFolder);
    }

    /// <summary>
    /// Copy a symbol from the graphics symbol library to the web folder "SymbolLibrary XAML"
    /// </summary>
    /// <param name="symbolFullName">Full name of the desired symbol</param>
    public static void CopyXAMLToHTMLFolder(string symbolFullName, string webPath)
    {

		// Null or empty falls back to the default web folder; the parameterless overloads rely on
		// this.
		if (string.IsNullOrEmpty(webPath))
            webPath = ProjectSettingsHandler.DefaultWebFolder;

        if(!System.IO.Directory.Exists(webPath + "\\SymbolLibrary\\PNG"))
            System.IO.Directory.CreateDirectory(webPath + "\\SymbolLibrary\\PNG");

        if (!System.IO.Directory.Exists(webPath + "\\SymbolLibrary\\XAML"))
            System.IO.Directory.CreateDirectory(webPath + "\\SymbolLibrary\\XAML");

        if (System.IO.File.Exists(Paths.SymbolLibraryPath + symbolFullName))
        {
            // Only the file name is kept, so the category folder is dropped. Symbols with the same
            // title in different categories map to one target, and the first one copied wins.
            var targetFileName = webPath + "\\SymbolLibrary\\XAML\\" + System.IO.Path.GetFileName(Paths.SymbolLibraryPath + symbolFullName);
            // An existing target is never overwritten, so later changes to a library symbol do not
            // reach the web folder while the old copy remains.
            if (System.IO.File.Exists(Paths.SymbolLibraryPath + symbolFullName) && !System.IO.File.Exists(targetFileName))
                System.IO.File.Copy(Paths.SymbolLibraryPath + symbolFullName, targetFileName);
        }
    }


	#region HTML

	public override string HTMLHeadDyn => GetHTMLDyn(null);

	/// <summary>
	/// Get the corresponding HTML body code for symbols
	/// </summary>
	/// <param name="webPath">Full qualified web folder path</param>
	/// <returns>HTML body code</returns>
	public string GetHTMLBodyCode(string webPath)
	{
		var code = "";

		var IsEnabledText = "";
		if (IsEnabled.ExpressionBool == false)
			IsEnabledText = " disabled ";

		var absolute = string.Empty;
		var exportPNG = string.Empty;

		var actionClassText = "";
		if (!string.IsNullOrEmpty(HTMLActionClass()))
			actionClassText = " class=\"" + HTMLActionClass() + "\" ";

		// Without a selected title nothing is copied or rendered and the markup is empty.
		if (string.IsNullOrEmpty(Config.SelectedSymbolTitle))
			return code;

		CopyXAMLToHTMLFolder(Config.SelectedSymbolCategory + "\\" + Config.SelectedSymbolTitle, webPath);
		// No img tag is written when the symbol file cannot be found.
		if (string.IsNullOrEmpty(FindSymbolFile(Config.SelectedSymbolTitle, Paths.SymbolLibraryPath + Config.SelectedSymbolCategory)))
			return code;

		generatePicture(Config, webPath);
		absolute = ParentDocument.WebRelativePath;
		// For example, title "Pump" gives "SymbolLibrary/PNG/Pump.png", relative to the document's
		// web path.
		exportPNG = "SymbolLibrary/PNG/" + Config.SelectedSymbolTitle + ".png";

		code += "\n\t\t\t<img " + actionClassText + "src='" + absolute + exportPNG + "' id='" + Name.Text + "' title='" + Tooltip + "'" + GetStyle + "\"" + IsEnabledText + " decoding='async'/>\n";

        return code;
	}


    /// <summary>
    /// Get the corresponding HTML body code for symbols
    /// </summary>
    /// <returns>HTML body code</returns>
    public override string HTMLBodyCode => GetHTMLBodyCode(null);
#endregion

#endregion
}
