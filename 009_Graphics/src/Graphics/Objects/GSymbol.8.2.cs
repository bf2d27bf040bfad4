using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.AttributeHelper;
using System.Xml.Serialization;
using System.IO;
using WPFHelpers.Compilers;
using Graphics.Objects.Properties;
using Editors;


namespace Graphics.Objects
{
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> result = base.CsToJsObjectsList;
                string preambleCode;
                string expression = "var a = " + FillColor.Expression.Expression + ";";
                expression = ParentDocument.Parse(expression, out preambleCode, false, false).TrimEnd('\n');
                // A JS function is emitted only when the fill expression is dynamic: either
                // parsing produced preamble code or the text holds "@". Constant colors need no
                // runtime function.
                if (!string.IsNullOrEmpty(preambleCode) ||
                    FillColor.Expression.Expression.Contains("@"))
                {
                    // An erroneous dynamic expression is logged and flags the whole document, and
                    // no function is added for it.
                    if (FillColor.Expression.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(
                        new ExprNotExecutedExpection(
                        string.Format(StringTable.HTMLSave_ExprException, Name.Text,
                            FillColor.Expression.PropertyName, FillColor.Expression.Error)), ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    else
                    {
                        result.Add(new CsToJsObject(GenerateCsToJsFunctionName(FillColor.Expression.LogicalExpr.FunctionName), expression, FillColor.Expression.AssignValueToFirstTag, "void"));
                    }
                }

                // Expression for the background brush
                expression = "var a = " + BackgroundColor.Expression.Expression + ";";
                expression = ParentDocument.Parse(expression, out preambleCode, false, false).TrimEnd('\n');
                // Same rule as for the fill color, applied to the background brush.
                if (!string.IsNullOrEmpty(preambleCode) ||
                    BackgroundColor.Expression.Expression.Contains("@"))
                {
                    if (BackgroundColor.Expression.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(
                       new ExprNotExecutedExpection(
                       string.Format(StringTable.HTMLSave_ExprException, Name.Text,
                           BackgroundColor.Expression.PropertyName, BackgroundColor.Expression.Error)), ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    else
                    {
                        result.Add(new CsToJsObject(GenerateCsToJsFunctionName(BackgroundColor.Expression.LogicalExpr.FunctionName), expression, BackgroundColor.Expression.AssignValueToFirstTag, "void"));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// This function tries to generate the picture which is needed for the symbol, 
        /// this only happens if it doesn't exist
        /// </summary>
        /// <param name="symbolName">The title of the symbol to generate</param>
        /// <param name="fillcolor">The color that is used as the main color for the symbol</param>
        /// <param name="background">The color that is used as the back ground color</param>
        /// <param name="mode">The mode of the symbol (normal, blinking)</param>
        /// <param name="flip">If and how the symbol is flipped</param>
        /// <param name="stretch">How the symbol was stretched</param>
        /// <returns>False if the picture doesn't exist and the symbol's XAML could not be found</returns>
        public static bool TryGenerateSymbol(string symbolName, string symbolFullName, string fillcolor, string background, int mode, int flip, int stretch)
        {
            return TryGenerateSymbol(symbolName, symbolFullName, fillcolor, background, mode, flip, stretch, ProjectSettingsHandler.DefaultWebFolder);
        }
        
        /// <summary>
        /// This function tries to generate the picture which is needed for the symbol, 
        /// this only happens if it doesn't exist
        /// </summary>
        /// <param name="symbolName">The title of the symbol to generate</param>
        /// <param name="fillcolor">The color that is used as the main color for the symbol</param>
        /// <param name="background">The color that is used as the back ground color</param>
        /// <param name="mode">The mode of the symbol (normal, blinking)</param>
        /// <param name="flip">If and how the symbol is flipped</param>
        /// <param name="stretch">How the symbol was stretched</param>
        /// <param name="webPath">The path of the html folder</param>
        /// <returns>False if the picture doesn't exist and the symbol's XAML could not be found</returns>
        public static bool TryGenerateSymbol(string symbolName, string symbolFullName, string fillcolor, string background, int mode, int flip, int stretch, string webPath)
        {
            if(string.IsNullOrEmpty(webPath))
            {
                webPath = ProjectSettingsHandler.DefaultWebFolder;
            }
            // Empty colors default to fully transparent white, and these defaults also flow into
            // the file name as "00FFFFFF".
            if(string.IsNullOrEmpty(background))
            {
                background = "#00FFFFFF";
            }
            if(string.IsNullOrEmpty(fillcolor))
            {
                fillcolor = "#00FFFFFF";
            }
            //The name of the picture: symbolTitle_fillcolor_background_mode_flip
            string name = symbolName + "_" + (fillcolor.StartsWith("#") ? fillcolor.Substring(1) : fillcolor) + "_" +
                    (background.StartsWith("#") ? background.Substring(1) : background) + "_" + mode.ToString() + "_" + flip.ToString() + "";

            //Full path to the image:
            string pathToSave = webPath + "\\SymbolLibrary\\PNG\\" + name + ".png";

            // An existing PNG is never regenerated, which is the cache: deleting the file is the
            // only way to force a new render with changed XAML.
            if(!Paths.Exists(pathToSave))
            {
                //The html folder might not include any of the needed XAML files, so copy them from SymbolLibrary first
                CopyXAMLToHTMLFolder(symbolFullName, webPath);

                //Look for the correct XAML:
                string nameOfXaml = FindSymbolFile(symbolName, (webPath + "\\SymbolLibrary\\XAML"));
                // An empty name here means no matching XAML was in the web folder even after the
                // copy.
                if(string.IsNullOrEmpty(nameOfXaml))
                {
                    //If the picture doesn't exist, and the original XAML could not be found, then there we error
                    MessageData msg = new MessageData(string.Format(StringTable.Symbol_Web_Error_NotFound, symbolName), "GSymbol");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERR, msg);
                    return false;
                }
                
                // The result of generateFile is ignored, so a failed render still reports true.
                generateFile(pathToSave, nameOfXaml, mode, fillcolor, background, flip, stretch);
            }
            return true;
        }

        private static string FindSymbolFile(object path, object folder)
        {
            string result = System.String.Empty;

            if(Directory.Exists((string)folder))
            {
                string[] files = Directory.GetFiles((string)folder);

                for(int i = 0; i < files.Length; i++)
                {
                    string tempPath = files[i];

                    // Matching is case-insensitive and suffix-based: a file counts when its name
                    // ends with "_" plus the symbol name plus ".XAML", so "Pumps_VALVE.xaml"
                    // matches "valve". The first match in directory order wins, so two files with
                    // the same suffix give whichever the file system lists first.
                    if(tempPath.ToUpper().EndsWith("_" + (((string)path).ToUpper()) + ".XAML"))
                    {
                        result = tempPath;
                        break;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Creats a image file with <paramref name="pathToSave"/> from 
        /// the xaml file <paramref name="name"/> with the requested flip, stretch, color and background color.
        /// </summary>
        /// <param name="pathToSave">Where to save the image file to</param>
        /// <param name="name">XAML File name including its directory</param>
        /// <param name="mode">The mode the symbol is in</param>
        /// <param name="fillcolor">Symbol color</param>
        /// <param name="background">Background color</param>
        /// <param name="flip">Symbol flip position</param>
        /// <param name="stretch">Symbol stretch</param>
        /// <returns>if the picture could be generated or not</returns>
        public static bool generateFile(string pathToSave, string name, int mode, string fillcolor, string background, int flip, int stretch )
        {    
            bool flag = false;
            BrushConverter converter;
            /* 
             * Create a viewbox with the xaml inside; and save it as a png file 
             */
            try
            {
                using(XmlReader reader = XmlReader.Create(name))
                {
                    FrameworkElement fwe = null;
                    converter = new BrushConverter();
                    XElement mainNode = null;

                    reader.MoveToContent();
                    // Scans forward to the first element that carries attributes; XNode.ReadFrom
                    // consumes the whole element subtree, so that element becomes the root of the
                    // symbol to render. Elements without attributes are skipped along with their
                    // children.
                    reader.Read();
                    while(!reader.EOF)
                    {
                        if(reader.NodeType != XmlNodeType.Element)
                        {
                            reader.Read();
                            continue;
                        }

                        mainNode = XNode.ReadFrom(reader) as XElement;

                        if(mainNode != null && mainNode.HasAttributes)
                        {
                            break;
                        }
                    }

                    // No attributed element found means no PNG is written, yet TryGenerateSymbol
                    // still returns true for this case.
                    if(mainNode == null)
                    {
                        //When this happens, then nothing is written to the file.
                        //As a result VLC throws an error when trying to load this file.
                        return false;
                    }

                    // The flip must be applied to the XML before recoloring and before parsing,
                    // since both later steps work from mainNode.
                    XAttribute flipAttribute = BuildFlipAttribute(flip);
                    if(flipAttribute != null)
                    {
                        ApplyAttributeToElement(flipAttribute, mainNode);
                    }

                    if(mode > 0)
                    {
                        // Only a mode above zero goes through recoloring, and a zero result from
                        // it ends the method with true before any PNG is written here; any other
                        // result, or mode zero, falls through to the plain XAML render below.
                        flag = new SYROZA.SymbolFactory.API.SymbolExtraction().GetRecoloredXamlElement(fillcolor, mode, ref mainNode) == 0;
                    }
                    if(flag)
                    {
                        return true;
                    }

                    StringBuilder builder = new StringBuilder();
                    using(StringWriter stringWriter = new StringWriter(builder))
                    {
                        mainNode.Save(stringWriter, SaveOptions.None);

                        //Fixing to work with VLC
                        String s = builder.ToString().Replace("Tag=\"{x:Null}\"", "Tag=\"\"");

                        using(XmlReader resourceReader = XmlReader.Create(new StringReader(s)))
                        {
                            fwe = XamlReader.Load(resourceReader) as FrameworkElement;
                        }

                        // Background is only applied when the root parses to a Canvas; other root
                        // types keep the XAML's own background.
                        if(!string.IsNullOrEmpty(background) && fwe is Canvas canvas)
                        {
                            canvas.Background = (Brush)converter.ConvertFromString(background);
                        }
                    }

                    if(fwe != null)
                    {
                        var viewBox = new Viewbox();
                        viewBox.Child = fwe;
                        viewBox.Stretch = ToWpfStretch(stretch);
                        // The viewbox takes the symbol's own declared size, so the stretch mode
                        // only changes how content fits within that box, not the output pixel
                        // size.
                        viewBox.Height = fwe.Height;
                        viewBox.Width = fwe.Width;
                        generatePngFromFrameWorkElement(viewBox, pathToSave);
                    }
                }
                // Reached also when XamlReader yields something that is not a FrameworkElement, in
                // which case no image is saved but true is still returned.
                return true;
            }
            catch(Exception e)
            {
                MessageData msg = new MessageData(string.Format(StringTable.Symbol_Web_Error_Exception, e.Message), "GSymbol");
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERR, msg);
            }

            return false;
            
        }

        public void generatePicture(GSymbolConfig symbol, string webPath)
        {
            XmlReader xamlReader = null;
            try
            {
                if(string.IsNullOrEmpty(webPath))
                {
                    webPath = ProjectSettingsHandler.DefaultWebFolder;
                }
                // The XAML is read from the library category folder, taking only the file name
                // part of the selected path.
                xamlReader = XmlReader.Create(Paths.SymbolLibraryPath + symbol.SelectedSymbolCategory + "\\" + Path.GetFileName(symbol.SelectedSymbolPath));

                FrameworkElement loadedComp = (FrameworkElement)System.Windows.Markup.XamlReader.Load(xamlReader);
                // Unlike TryGenerateSymbol, this always writes the PNG under the plain title, with
                // no colors, mode or flip in the name, overwriting as the saver allows.
                string nameOfFile = webPath + "\\SymbolLibrary\\PNG\\" + symbol.SelectedSymbolTitle + ".png";
                generatePngFromFrameWorkElement(loadedComp, nameOfFile);
                return;
            }
            catch
            {
            }
            finally
            {
                if(xamlReader != null)
                {
                    xamlReader.Close();
                    xamlReader.Dispose();
                }
            }
        }

    }
}
