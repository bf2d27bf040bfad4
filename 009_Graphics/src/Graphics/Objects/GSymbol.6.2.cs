/*
 * Produces a symbol object's HTML as an img tag that points at a PNG under the web folder's
 * SymbolLibrary, and copies the symbol's XAML source into that folder first. GetHTMLBodyCode runs
 * the steps in order: copy the XAML, check that the symbol file exists, generate the picture, then
 * build the tag. A null or empty web path falls back to the project's default web folder.
 */
using ConfigSuite.ProjectSettings;
using GraphEditor;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System.IO;

namespace Graphics.Objects
{
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        public override string HTMLHeadDyn => GetHTMLDyn(null);

        /// <summary>
        /// Single-argument form that always targets the default web folder.
        /// </summary>
        public static void CopyXAMLToHTMLFolder(string symbolFullName)
        {
            CopyXAMLToHTMLFolder(symbolFullName, ProjectSettingsHandler.DefaultWebFolder);
        }

        /// <summary>
        /// Copy the symbol XAML file into the HTML folder
        /// </summary>
        public static void CopyXAMLToHTMLFolder(string symbolFullName, string webPath)
        {
            if (string.IsNullOrEmpty(webPath))
            {
                webPath = ProjectSettingsHandler.DefaultWebFolder;
            }

            // Create location for image
            string targetImageFile = webPath + "\\SymbolLibrary\\XAML\\" + System.IO.Path.GetFileName(Paths.SymbolLibraryPath + symbolFullName);

            // Check if target folder exists
            if (!Directory.Exists(webPath + "\\SymbolLibrary\\XAML"))
            {
                Directory.CreateDirectory(webPath + "\\SymbolLibrary\\XAML");
            }

            // Check if target folder exists
            if (!Directory.Exists(webPath + "\\SymbolLibrary\\PNG"))
            {
                Directory.CreateDirectory(webPath + "\\SymbolLibrary\\PNG");
            }

            // The copy runs only when the source exists and no target file is there yet, so an
            // earlier copy is never overwritten. Only the file name is kept, so every category
            // lands flat in the XAML folder.
            if (File.Exists(Paths.SymbolLibraryPath + symbolFullName) && !File.Exists(targetImageFile))
                File.Copy(Paths.SymbolLibraryPath + symbolFullName, targetImageFile);
        }

        /// <summary>
        /// Get Inner html body code
        /// </summary>
        /// <returns></returns>
        public string GetHTMLBodyCode(string webPath)
        {
            string codeBody = "";

            // With no selected symbol title, the result is an empty string.
            if (!string.IsNullOrEmpty(Config.SelectedSymbolTitle))
            {
                CopyXAMLToHTMLFolder(Config.SelectedSymbolCategory + "\\" + Config.SelectedSymbolTitle, webPath);

                // If the symbol file is missing from its category folder, this returns empty
                // without generating a picture, though the XAML copy above has already run.
                if (string.IsNullOrEmpty(FindSymbolFile(Config.SelectedSymbolTitle, Paths.SymbolLibraryPath + Config.SelectedSymbolCategory)))
                {
                    return codeBody;
                }

                generatePicture(Config, webPath);

                string imageWebRelativePath = ParentDocument.WebRelativePath;
                // The PNG is named after the title, so the src becomes the document's relative
                // path plus "SymbolLibrary/PNG/<title>.png".
                string imageName = "SymbolLibrary/PNG/" + Config.SelectedSymbolTitle + ".png";
                string classCode = string.Empty;

                if (!string.IsNullOrEmpty(HTMLActionClass()))
                {
                    classCode = " class=\"" + HTMLActionClass() + "\" ";
                }

                // disabled ?
                string disableCode = "";
                if (!IsEnabled.ExpressionBool)
                {
                    disableCode = " disabled ";
                }

                // A null Tooltip yields an empty title attribute, because the null result of ?.
                // concatenates as an empty string.
                codeBody += "\n\t\t\t<img " + classCode
                    + "src='" + imageWebRelativePath + imageName + "' id='" + Name.Text + "' title='" + Tooltip?.ToString() + "'"
                    + GetStyle + "\"" + disableCode + " decoding='async'/>\n"
                ;
            }
            return codeBody;
        }

        /// <summary>
        /// Get Inner HTML Body code
        /// first : take the root graph web relative path and add pictures
        /// Actually, return only image tag (no inputs)
        /// </summary>
        public override string HTMLBodyCode => GetHTMLBodyCode(null);
    }
}
