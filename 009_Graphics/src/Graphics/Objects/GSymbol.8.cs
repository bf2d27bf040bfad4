/*
 * Builds the HTML-export expression list for a symbol's fill and background colors, and renders
 * symbols to PNG files in the web folder. The CsToJsObjectsList getter extends the base list with
 * a function for each color expression that needs client-side evaluation, and logs and flags the
 * document when such an expression has its own error. TryGenerateSymbol builds a cached PNG name
 * and returns early when that file exists. Otherwise it copies and locates the XAML source, then
 * hands off to generateFile. generateFile reads the first attributed element, applies flip and
 * recoloring, loads it through XamlReader and renders it inside a Viewbox.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using SYROZA.SymbolFactory.API;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using WPFHelpers.Compilers;

namespace Graphics.Objects
{
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                // Entries are appended to the list returned by the base class, so base expressions
                // come first.
                IList<CsToJsObject> listExpressions = base.CsToJsObjectsList;

                // FILL COLOR
                string error = "";
                // The expression is wrapped as a variable assignment so the document parser sees a
                // complete statement, and trailing newlines are trimmed from the parsed result.
                string component = "var a = " + FillColor.Expression.Expression + ";";
                component = ParentDocument.Parse(component, out error, false, false).TrimEnd('\n');
                // A color is exported only when parsing reports an error or the expression
                // contains an '@'. A constant that parses cleanly adds nothing.
                if (!string.IsNullOrEmpty(error) || FillColor.Expression.Expression.Contains("@"))
                {
                    // An expression carrying its own error produces no function; it is logged and
                    // marks the whole document as failed.
                    if (FillColor.Expression.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException, Name.Text, FillColor.Expression.PropertyName, FillColor.Expression.Error)), ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    else    
                        listExpressions.Add(new CsToJsObject(this.GenerateCsToJsFunctionName(FillColor.Expression.LogicalExpr.FunctionName), component, FillColor.Expression.AssignValueToFirstTag, "void"));
                }

                // BACKGROUND
                component = "var a = " + BackgroundColor.Expression.Expression + ";";
                // The same error variable is reused; the out parameter overwrites whatever the
                // fill color parse left in it.
                component = ParentDocument.Parse(component, out error, false, false).TrimEnd('\n');
                if (!string.IsNullOrEmpty(error) || BackgroundColor.Expression.Expression.Contains("@"))
                {
                    if (BackgroundColor.Expression.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException, Name.Text, BackgroundColor.Expression.PropertyName, BackgroundColor.Expression.Error)), ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    else
                        listExpressions.Add(new CsToJsObject(this.GenerateCsToJsFunctionName(BackgroundColor.Expression.LogicalExpr.FunctionName), component, BackgroundColor.Expression.AssignValueToFirstTag, "void"));
                }

                return listExpressions;
            }
        }

        public static bool TryGenerateSymbol(string symbolName, string symbolFullName, string fillcolor, string background, int mode, int flip, int stretch)
        {
            // Delegates with the project's default web folder as the output root.
            return TryGenerateSymbol(symbolName, symbolFullName, fillcolor, background, mode, flip, stretch, ProjectSettingsHandler.DefaultWebFolder);
        }
        public static bool TryGenerateSymbol(string symbolName, string symbolFullName, string fillcolor, string background, int mode, int flip, int stretch, string webPath)
        {
            // An empty web path or an empty color falls back to a default, so the file name and
            // the brush conversion always have a value.
            if (string.IsNullOrEmpty(webPath))
                webPath = ProjectSettingsHandler.DefaultWebFolder;

            if(string.IsNullOrEmpty(background))
                background = "#00FFFFFF";

            if (string.IsNullOrEmpty(fillcolor))
                fillcolor = "#00FFFFFF";

            // Example: symbol "Valve", fill "#FF0000FF", empty background, mode 1, flip 0 gives
            // "Valve_FF0000FF_00FFFFFF_1_0". Stretch is not part of the name, so an existing file
            // is reused whatever stretch is requested.
            string fileName = symbolName + "_" + (fillcolor.StartsWith("#") ? fillcolor[1..] : fillcolor) + "_" + (background.StartsWith("#") ? background[1..] : background) + "_" + mode.ToString() + "_" + flip.ToString();
            string symbolToUse = webPath + "\\SymbolLibrary\\PNG\\" + fileName + ".png";

            // Exit if symbol already exists
            if (Paths.Exists(symbolToUse))
                return true;

            // Copy XAML in HTML folder
            CopyXAMLToHTMLFolder(symbolFullName, webPath);

            // The XAML must be found in the copied library; a missing file is logged as an error
            // and reported as false.
            string symbolPath = FindFile(symbolName, webPath + "\\SymbolLibrary\\XAML");
            if (string.IsNullOrEmpty(symbolPath))
            {
                MessageData noSymbol = new(string.Format(StringTable.Symbol_Web_Error_NotFound, symbolName), nameof(GSymbol));
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, noSymbol);
                return false;
            }

            generateFile(symbolToUse, symbolPath, mode, fillcolor, background, flip, stretch);

            return true;
        }

        /// <summary>
        /// Matches case-insensitively on a name ending in "_" plus the symbol name plus ".XAML",
        /// and takes the first match in directory listing order. It returns an empty string when
        /// the directory is missing or nothing matches.
        /// </summary>
        private static string FindFile(object symbolName, object path)
        {
            string toReturn = string.Empty;
            if (System.IO.Directory.Exists((string)path))
            {
                string[] fileNames = System.IO.Directory.GetFiles((string)path);
                foreach (string fileName in fileNames)
                    if (fileName.ToUpper().EndsWith("_" + ((string)symbolName).ToUpper() + ".XAML"))
                    {
                        toReturn = fileName;
                        break;
                    }
            }
            return toReturn;
        }

        public static bool generateFile(string pathToSave, string name, int mode, string fillcolor, string background, int flip, int stretch)
        {
            FrameworkElement element = null;
            BrushConverter bc = null;
            XElement rootElement = null;
            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(name);
                bc = new BrushConverter();
                reader.MoveToContent();

                // Non-element nodes are skipped one by one. ReadFrom consumes a whole element
                // subtree and advances the reader past it. The loop stops at the first element
                // that has attributes.
                reader.Read();
                while (!reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                        continue;
                    }

                    rootElement = XNode.ReadFrom(reader) as XElement;

                    if (rootElement == null)
                        continue;

                    if (rootElement.HasAttributes)
                        break;
                }

                // No element was found in the file, so nothing is rendered.
                if (rootElement == null)
                    return false;

                // A null attribute means the flip value needs no transform, and the element is
                // left as read.
                XAttribute flipAttribute = CreateLayoutTransformAttribute(flip);

                if (flipAttribute != null)
                {
                    CopyNodeSkippingLayoutTransform(flipAttribute, rootElement);
                }

                // Recoloring runs only for a positive mode. If it fails, the method returns true
                // without writing a PNG.
                if (mode > 0)
                {
                    if (!new SymbolExtraction().GetRecoloredXamlElement(fillcolor, mode, ref rootElement))
                        return true;
                }

                string elmnt;
                using (StringWriter stringWriter = new())
                {
                    rootElement.Save(stringWriter, SaveOptions.None);
                    elmnt = stringWriter.ToString();
                }

                // Null Tag markup is replaced with an empty string before the text is loaded back
                // through XamlReader.
                if (elmnt.Contains("Tag=\"{x:Null}\""))
                    elmnt = elmnt.Replace("Tag=\"{x:Null}\"", "Tag=\"\"");

                using (XmlReader xmlReader = XmlReader.Create(new StringReader(elmnt)))
                {
                    element = XamlReader.Load(xmlReader) as FrameworkElement;
                    // The background brush is applied only when the loaded root is a Canvas.
                    if (!string.IsNullOrEmpty(background) && element is Canvas)
                        ((Canvas)element).Background = (Brush)bc.ConvertFromString(background);
                }

                // A root that is not a FrameworkElement also returns true without producing a
                // file.
                if (element == null)
                    return true;

                Viewbox viewbox = new();
                viewbox.Child = element;
                viewbox.Stretch = GetStretchFromIndex(stretch);
                // The Viewbox takes the element's own size, so the stretch mode acts within those
                // dimensions.
                viewbox.Height = element.Height;
                viewbox.Width = element.Width;
                generatePngFromFrameWorkElement(viewbox, pathToSave);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during reading, transforming or rendering is logged with its
                // message and reported as false.
                MessageData errException = new(string.Format(StringTable.Symbol_Web_Error_Exception, ex.Message), nameof(GSymbol));
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, errException);
                return false;
            }
            finally
            {
                // The source reader is closed on every path, including early returns and
                // exceptions.
                reader?.Close();
            }
        }
    }
}
