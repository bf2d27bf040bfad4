using Memento;
using Microsoft.Win32;
using ReportEditor.Objects;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Serialization;

namespace ReportEditor.Util
{
    /// <summary>
    /// This class contains methods that are useful for migration of the Report Editor between alpha and release versions
    /// </summary>
    public abstract class Migration
    {
        /// <summary>
        /// Converts an alpha version rich text to the new format of the release version.
        ///  - The point of the method is to convert images and charts to WPF resources.
        /// </summary>
        /// <param name="reportDocument">The report document object</param>
        /// <returns>True if the alpha document was in the correct format and could be converted</returns>
        public static bool ConvertOldFlowDocumentBytesToNew(ref ReportDocument reportDocument)
        {
            bool retVal = false;
            try
            {
                // Get the stored content, load it into the rich text box, do the replacing
                // of charts and images and save it back again.
                byte[] currencyDoc = reportDocument.FDocument;

                RichTextBox rtbTemp = null;
                MemoryStream msFormatOne = null;
                // Null content is not converted and the method returns false without a message.
                if(currencyDoc != null)
                {
                    // Use the document's rich text box, or a temporary one if there is none.
                    rtbTemp = reportDocument.DocumentTextBox;
                    if (rtbTemp == null)
                    {
                        rtbTemp = new RichTextBox();
                    }

                    TextRange t = new TextRange(rtbTemp.Document.ContentStart, rtbTemp.Document.ContentEnd);

                    // The current version of document saving used the XamlWriter by default
                    // but testing versions of the application used Rtf saving. Documents that
                    // can only be read as rtf cannot be migrated.
                    try
                    {
                        using (MemoryStream msDoc = new MemoryStream(currencyDoc))
                        {
                            // The loaders are tried in order Xaml, XamlPackage, Rtf; each attempt
                            // opens a fresh stream over the same bytes because a failed load may
                            // have moved the position of the previous one.
                            t.Load(msDoc, System.Windows.DataFormats.Xaml);
                        }
                    }
                    catch
                    {
                        try
                        {
                            using (MemoryStream msDoc = new MemoryStream(currencyDoc))
                            {
                                t.Load(msDoc, System.Windows.DataFormats.XamlPackage);
                            }
                        }
                        catch
                        {
                            using (MemoryStream msDoc = new MemoryStream(currencyDoc))
                            {
                                // Reaching this point means the content is not Xaml; the Rtf load
                                // is only a check, and if it succeeds the method refuses with a
                                // message and returns false, leaving FDocument untouched.
                                t.Load(msDoc, System.Windows.DataFormats.Rtf);
                            }
                            System.Windows.MessageBox.Show("This project cannot migrate, was saved using a testing version which saves in rtf format.");
                            return retVal;
                        }
                    }

                    // Images are processed before charts, so the chart images appended to Images
                    // inside the chart loop are never searched for as image markers.
                    if(reportDocument.Images.Count > 0)
                    {
                        foreach (RImage imageItem in reportDocument.Images)
                        {
                            // Old style imageitem: <InsertImage0>
                            // find string.

                            int imageId = 0;
                            try
                            {
                                // Find the image id from the name - name example : "Image1".
                                imageId = Convert.ToInt32(imageItem.Name.ToString().Substring(5));
                            }
                            catch
                            {
                            }

                            // The first pattern matches a marker framed by vertical-tab line
                            // breaks and followed by "0"; this span is removed as a whole so no
                            // stray breaks or digit remain around the inserted picture.
                            string searchPattern = "\v<InsertImage" + imageId.ToString() + ">" + "\v" + "0";
                            TextRange tr = reportDocument.FindWordFromPosition(rtbTemp.Document.ContentStart, searchPattern);
                            if (tr == null)
                            {
                                // Fallback for a bare marker without the surrounding line breaks,
                                // e.g. "<InsertImage3>" for the name "Image3".
                                string searchPatternTwoNewLine = "<InsertImage" + imageId.ToString() + ">";
                                tr = reportDocument.FindWordFromPosition(rtbTemp.Document.ContentStart, searchPatternTwoNewLine);
                            }

                            if (tr != null)
                            {
                                tr.Text = "";

                                System.Windows.Controls.Image imgSave = imageItem.Image;
                                reportDocument.InsertElement(imgSave, tr.Start, rtbTemp.Document, rtbTemp, false);
                            }
                        }
                    }

                    // Find and replace chart elements with proper controls.
                    foreach (RChart chartItem in reportDocument.Charts)
                    {
                        int chartId = 0;
                        try
                        {
                            // Find the chart id from the name - name example : "Chart1".
                            chartId = Convert.ToInt32(chartItem.Name.ToString().Substring(5));
                        }
                        catch
                        {
                        }

                        string searchPattern = "\v<InsertChart" + chartId.ToString() + ">" + "\v" + "0";
                        TextRange tr = reportDocument.FindWordFromPosition(rtbTemp.Document.ContentStart, searchPattern);
                        if (tr == null)
                        {
                            string searchPatternTwoNewLine = "<InsertChart" + chartId.ToString() + ">";
                            tr = reportDocument.FindWordFromPosition(rtbTemp.Document.ContentStart, searchPatternTwoNewLine);
                        }

                        // A chart without a marker in the text is skipped and, unlike a found
                        // chart, is not added to the images list.
                        if (tr == null)
                        {
                            continue;
                        }

                        // Clearing the matched text first leaves tr.Start at the spot where the
                        // marker was, so the picture is inserted in its place.
                        tr.Text = "";

                        // Get size of image
                        System.Windows.Controls.Image imgChart = new System.Windows.Controls.Image();

                        // Every chart is shown with the same placeholder picture from the
                        // application resources, sized to the chart's stored width and height;
                        // Stretch.Uniform keeps the picture's proportions inside that box.
                        BitmapImage bm = new BitmapImage(new Uri("pack://application:,,,/ReportEditor;component/images/chartimage.png"));

                        string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                        imgChart.Width = (double)chartItem.Size.Width.Value;
                        imgChart.Height = (double)chartItem.Size.Height.Value;
                        imgChart.MinWidth = 0.1234567;
                        imgChart.Source = bm;
                        imgChart.Stretch = Stretch.Uniform;
                        imgChart.Name = chartItem.Name;

                        reportDocument.InsertElement(imgChart, tr.Start, rtbTemp.Document, rtbTemp, false);

                        // Add to images list
                        reportDocument.Images.Add(new RImage(imgChart));
                    }

                    msFormatOne = new MemoryStream();
                    // The document is always saved back with XamlWriter, so after conversion the
                    // bytes load on the first Xaml attempt.
                    System.Windows.Markup.XamlWriter.Save(rtbTemp.Document, msFormatOne);
                    msFormatOne.Seek(0, SeekOrigin.Begin);
                    reportDocument.FDocument = msFormatOne.ToArray();
                    retVal = true;
                }
            }
            catch
            {
                // Any failure, including an Rtf load that also fails or an error during
                // replacement, is rethrown as InvalidDataException, so callers get either a bool
                // result or this exception.
                throw new System.IO.InvalidDataException("Data provided is not in the correct RTF format.");
            }

            return retVal;
        }
    }
}
