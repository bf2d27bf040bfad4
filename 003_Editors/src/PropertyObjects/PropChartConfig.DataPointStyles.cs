/*
 * Builds WPF styles and resource dictionaries for chart data points, and looks up screen tags so
 * their values can be subscribed to. GetDataPointStyle gives points a template with nothing
 * visible, while GetDataPointStyleWithMarker draws a small rectangle marker with a value tooltip,
 * applied only to scatter, line and area series. GetTagPropertyForScreen goes through
 * ViewerTagManager when it is connected and through TagManager otherwise. AddTagToSubscribe
 * records a tag in two collections without duplicates. ParseToDoubles converts a whole list or
 * returns nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Markup;
using Kernel.Helpers;
using System.Windows.Controls;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {
        #region Public Methods

        public static Style GetDataPointStyle()
        {
            Style spointstyle = new Style();
            // The template is parsed from XAML text, and its only ellipse is collapsed, so a point
            // using this style shows no marker.
            MemoryStream MS = new MemoryStream(Encoding.UTF8.GetBytes("\r\n                            <ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'\r\n                                                xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'                        \r\n                                                xmlns:s='clr-namespace:System;assembly=mscorlib'>\r\n                                <Canvas> <Ellipse Height='10' Width='10' Stroke='Red' Visibility='Collapsed'/> </Canvas>\r\n                            </ControlTemplate>"));
            spointstyle.Setters.Add(new Setter(Control.TemplateProperty, XamlReader.Load(MS)));
            return spointstyle;
        }

        public static Style GetDataPointStyleWithMarker(DataPointSeries dataPointSeries, System.Windows.Media.Brush color, bool hasFloat, int numberOfDecimals)
        {
            Style spointstyle = new Style();

            ControlTemplate ct = new ControlTemplate();

            FrameworkElementFactory fefRectangle = new FrameworkElementFactory(typeof(Rectangle));                    
            FrameworkElementFactory fefToolTipPanel= new FrameworkElementFactory(typeof(StackPanel));

            StackPanel toolTipContent = new StackPanel();

            //Content Control
            ContentControl contentControl = new ContentControl();

            //Binding
            Binding contentBinding = new Binding(dataPointSeries.DependentValuePath);
            WPFHelpers.Converters.DataPointFloatConverter converter = new WPFHelpers.Converters.DataPointFloatConverter();
            contentBinding.Converter = converter;

            if (hasFloat)
            {
                contentBinding.ConverterParameter = numberOfDecimals;
            }

            contentControl.SetBinding(ContentControl.ContentProperty, contentBinding);

            contentControl.ContentStringFormat = "{0}";

            toolTipContent.Children.Add(contentControl);

            fefToolTipPanel.SetValue(ToolTipService.ToolTipProperty, toolTipContent);

            // Marker size depends on the series type: scatter gets 8, line gets 6 and any other
            // series gets 4. For example, a LineSeries point is a 6 by 6 panel.
            fefToolTipPanel.SetValue(FrameworkElement.WidthProperty, dataPointSeries is ScatterSeries ? 8.0 : dataPointSeries is LineSeries ? 6.0: 4.0);
            fefToolTipPanel.SetValue(FrameworkElement.HeightProperty, dataPointSeries is ScatterSeries ? 8.0 : dataPointSeries is LineSeries ? 6.0 : 4.0);
            // The rectangle takes its stroke thickness, stroke and fill from the templated data
            // point through template bindings. That is why the style setters below for BorderBrush
            // and Background are what colour the marker.
            fefRectangle.SetValue(Rectangle.StrokeThicknessProperty, new TemplateBindingExtension(Rectangle.StrokeThicknessProperty));
            fefRectangle.SetValue(Rectangle.StrokeProperty, new TemplateBindingExtension(Border.BorderBrushProperty));
            fefRectangle.SetValue(Rectangle.FillProperty, new TemplateBindingExtension(Panel.BackgroundProperty));

            //SP
            fefToolTipPanel.AppendChild(fefRectangle);

            ct.VisualTree = fefToolTipPanel;
                                    
            // The gray border brush and the stroke thickness of 1.0 give every styled point a thin
            // gray outline.
            spointstyle.Setters.Add(new Setter(Control.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(128,128,128))));
            spointstyle.Setters.Add(new Setter(Rectangle.StrokeThicknessProperty, 1.0));

            // Other series types keep their default template and get only the border and
            // background setters.
            if (dataPointSeries is ScatterSeries || dataPointSeries is LineSeries || dataPointSeries is AreaSeries)
            {   
                spointstyle.Setters.Add(new Setter(Control.TemplateProperty, ct));
            }

            // When color is null, no Background setter is added, so the point keeps its default
            // fill.
            if (!(color is null))
            {
                spointstyle.Setters.Add(new Setter(Control.BackgroundProperty, color));
            }


            return spointstyle;
        }



        /// <summary>
        /// Any element that fails to parse, including a null one, makes the method return null
        /// rather than a partial array. double.Parse uses the current culture here.
        /// </summary>
        private object[] ParseToDoubles(List<object> lMaxMin)
        {
            try
            {
                object[] result = new object[lMaxMin.Count];
                for (int i = 0; i < lMaxMin.Count; i++)
                    result[i] = double.Parse(lMaxMin[i].ToString());
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static ITagProperty GetTagPropertyForScreen(object strTagForScreen, out string strName, out string strValue)
        {
            int iType;

            // The argument must be a string, or the cast throws. The name is uppercased and
            // formatted before any lookup.
            strName = TagKey.FormatTagName(((string)strTagForScreen).ToUpper());
            iType = 0; // Standard tag

            if (ViewerTagManager.IsConnected)
                strValue = ViewerTagManager.GetPropertyFromName(strName);
            else
                strValue = TagManager.GetPropertyFromName(strName)?.ValueString;

            // When the property string contains ';', its second field is read as the tag type. For
            // example, "x;2" gives iType 2. If that field is not a number, TryParse leaves iType
            // at 0.
            if (!string.IsNullOrEmpty(strValue) && strValue.Contains(";"))
                int.TryParse(strValue.Split(';')[1], out iType);

            if (ViewerTagManager.IsConnected)
            {
                // Replace removes every '@' in the name, not only a leading one.
                string tagName = strName.StartsWith("@") ? strName.Replace("@", "") : strName;
                return ViewerTagManager.GetTagProperty(tagName, iType, true);
            }

            // Get any tag or vector tag
            ITypeString runtimeTag = TagManager.GetRuntimeTagFromTagName((string)strTagForScreen);

            // Dummy tags are treated the same as tags that were not found.
            if (runtimeTag == null || TagManager.IsDummyTag(runtimeTag))
                return null;

            if (runtimeTag is ITag)
            {
                return ((ITag)runtimeTag).Value;
            }
            else if (runtimeTag is AbstractVector)
            {
                ((AbstractVector)runtimeTag).Reset();

                // For a vector, the enumeration is rewound and only the first element's value is
                // returned, and only if that element is an ITag.
                if (((AbstractVector)runtimeTag).MoveNext())
                {
                    ITag t = ((AbstractVector)runtimeTag).Current as ITag;
                    if (t != null)
                        return t.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// The style is stored under the key "DataPointStyle". A null color yields an empty
        /// dictionary.
        /// </summary>
        public static ResourceDictionary GenerateDataPointColor(System.Windows.Media.Brush color)
        {
            ResourceDictionary resDict = new ResourceDictionary();
            if(!(color is null))
            {
                Style spointstyle = new Style(typeof(DataPoint));
                Setter setQAColor = new Setter(DataPoint.BackgroundProperty, color);
                spointstyle.Setters.Add(setQAColor);
                resDict.Add("DataPointStyle", spointstyle);
            }
            return resDict;
        }

        /// <summary>
        /// The two collections are checked separately. If the key already exists, the first
        /// tagToConn stays and the new one is ignored.
        /// </summary>
        private void AddTagToSubscribe(string strTagValue, ITagProperty tagToConn)
        {
            if (!m_dTagsToSubscribe.ContainsKey(strTagValue))
            {
                m_dTagsToSubscribe.Add(strTagValue, tagToConn);
            }
            if (!tagNamesToSubscribe.Contains(strTagValue))
            {
                tagNamesToSubscribe.Add(strTagValue);
            }
        }

        #endregion
    }
}
