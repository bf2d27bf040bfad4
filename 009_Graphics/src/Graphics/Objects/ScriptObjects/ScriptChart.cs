/*
 * Exposes a chart graphic object to scripts as string and bool properties plus a few formatting
 * methods, translating script values to and from the wrapped GAbstractGraph's title, configuration
 * and format settings. Most writers raise UpdatingProperties on the wrapped object around the
 * change, lower it again, and then call one of its refresh methods (updateTitleStyle,
 * createPlotAreaStyle, updateGridBorder, updateLegend). Colors pass through the WPF BrushConverter
 * and the System.Drawing ColorConverter. Unknown alignment names and color conversion failures are
 * logged at Fatal severity instead of being thrown to the script.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ChartObjects;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;

namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// Public interface for ScriptChart.
    /// </summary>
    public class ScriptChart : ScriptAbstracGObject, IChart, IAbstractGObject
    {
        #region Fields

        /// <summary>
        /// Wrapped chart object, also handed to the base class; every property and method here
        /// reads or writes through it.
        /// </summary>
        private readonly GAbstractGraph mGObject;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor for ScriptChart class.
        /// </summary>
        /// <param name="gObject">GAbstractGraph object related to this class.</param>
        public ScriptChart(GAbstractGraph gObject) : base(gObject)
        {
            mGObject = gObject; //chart
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Chart object title.
        /// </summary>
        public string Title
        {
            get
            {
                // Prefers the live Chart control's title when the component is a Chart and that
                // title is set; otherwise falls back to the stored title expression, which is
                // returned as is even if null.
                if (mGObject.Component is Chart)
                {
                    if (((Chart)mGObject.Component).Title != null)
                        return ((Chart)mGObject.Component).Title.ToString();
                    else
                        return mGObject.Title.Expression;
                }
                else
                    return mGObject.Title.Expression;
            }
            set
            {
                // The stored expression changes only when it already holds a value and is not
                // language-bound, so a null or language-bound title keeps its expression while the
                // displayed title is still replaced below.
                if (mGObject.Title.Expression != null)
                {
                    if (!mGObject.Title.IsLanguage)
                    {
                        mGObject.UpdatingProperties = true;
                        mGObject.Title.Expression = value;
                        mGObject.UpdatingProperties = false;
                    }
                }

                // The control's title is overwritten whether or not the stored expression was
                // updated.
                if (mGObject.Component is Chart)
                    ((Chart)mGObject.Component).Title = value;
            }
        }

        /// <summary>
        /// Chart object title horizontal alignment.
        /// </summary>
        public string TitleHorizontalAlignment
        {
            get
            {
                // Selected index 0, 1 and 2 read as Center, Left and Right; any other index,
                // including -1, reads as Center.
                switch (mGObject.TitleHorizontalAlignment.SelectedIndex)
                {
                    case 0:
                        return "Center";

                    case 1:
                        return "Left";

                    case 2:
                        return "Right";

                    default:
                        return "Center";
                }
            }
            set
            {
                if (value == null)
                    return;

                MessageData message;

                // Upper-casing makes the match case-insensitive, so "left" and "LEFT" both select
                // index 1.
                string value2 = value.ToUpper();

                if (value2 == "CENTER")
                {
                    mGObject.TitleHorizontalAlignment.SelectedIndex = 0;
                }
                else if (value2 == "LEFT")
                {
                    mGObject.TitleHorizontalAlignment.SelectedIndex = 1;
                }
                else if (value2 == "RIGHT")
                {
                    mGObject.TitleHorizontalAlignment.SelectedIndex = 2;
                }
                else
                {
                    // An unrecognized name leaves the selected index unchanged and only logs the
                    // error.
                    message = new MessageData(String.Format(StringTable.TitleHorizontalAlignment_InvalidValue, mGObject.Name.Text), mGObject.ParentDocument.Name);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Fatal, message);
                }

                // The title style is refreshed for every non-null input, including rejected ones.
                mGObject.UpdatingProperties = true;
                mGObject.updateTitleStyle();
                mGObject.UpdatingProperties = false;
            }
        }

        /// <summary>
        /// Chart object background color.
        /// </summary>
        public string BackgroundColor
        {
            get
            {
                var converter = new System.Windows.Media.BrushConverter();

                try
                {
                    // The brush is turned into a string and parsed again as a System.Drawing
                    // color; if that color reports IsNamedColor its name is returned, otherwise
                    // the WPF converter's string is.
                    string color = converter.ConvertToString(mGObject.Config.BackgroundColor.SelectedBrush);
                    var z = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromString(color);

                    if (z .IsNamedColor)
                        return z.Name;
                    else
                        return color;
                }
                catch (Exception )
                { }

                // Any failure in either conversion, such as a null brush or an unparseable string,
                // reads as an empty string.
                return "";
            }

            set
            {
                var converter = new System.Windows.Media.BrushConverter();

                try
                {
                    // The existing brush is cast to SolidColorBrush and its Color is changed in
                    // place; a bad color string, a non-solid brush or a frozen brush throws and
                    // ends in the catch below.
                    mGObject.UpdatingProperties = true;
                    ((System.Windows.Media.SolidColorBrush)mGObject.Config.BackgroundColor.SelectedBrush).Color = ((SolidColorBrush)converter.ConvertFromString(value)).Color;
                    mGObject.UpdatingProperties = false;
                }
                catch (Exception ex)
                {
                    // Lowers the flag on failure so an exception never leaves the object in
                    // updating mode.
                    mGObject.UpdatingProperties = false;
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Fatal, new MessageData(ex.Message, mGObject.ParentDocument.Name));
                }
            }
        }

        /// <summary>
        /// Chart object plot area color.
        /// </summary>
        public string PlotAreaColor
        {
            get
            {
                var converter = new System.Windows.Media.BrushConverter();

                try
                {
                    string color = converter.ConvertToString(mGObject.Config.PlotAreaColor.SelectedBrush);
                    var z = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromString(color);

                    if (z.IsNamedColor)
                        return z.Name;
                    else
                        return color;
                }
                catch (Exception )
                { }

                return "";
            }

            set
            {
                SolidColorBrush result;

                if (value == null)
                    return;
                else
                {
                    try
                    {
                        mGObject.UpdatingProperties = true;

                        var converter = new BrushConverter();
                        // A string the converter cannot parse, or one that yields a non-solid
                        // brush, throws here and is logged by the catch.
                        result = (SolidColorBrush)converter.ConvertFromString(value);

                        // A frozen brush cannot be modified, so it is replaced by a new
                        // SolidColorBrush of the parsed color; an unfrozen one just has its Color
                        // changed.
                        if(mGObject.Config.PlotAreaColor.SelectedBrush.IsFrozen)
                            mGObject.Config.PlotAreaColor.SelectedBrush = new SolidColorBrush(result.Color);
                        else
                            ((SolidColorBrush)mGObject.Config.PlotAreaColor.SelectedBrush).Color = result.Color;

                        // The flag is lowered before the plot area style is rebuilt, so that
                        // rebuild runs with UpdatingProperties false.
                        mGObject.UpdatingProperties = false;

                        mGObject.createPlotAreaStyle(mGObject.Config.PlotAreaColor.SelectedBrush);
                    }
                    catch (Exception ex)
                    {
                        mGObject.UpdatingProperties = false;
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Fatal, new MessageData(ex.Message, mGObject.ParentDocument.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Indicates if chart object grid has its borders visible.
        /// </summary>
        public bool ShowGridBorder
        {
            get
            {
                // Reads the configuration value directly; no conversion is involved.
                return mGObject.Config.ShowGridBorder.Value;
            }
            set
            {
                mGObject.UpdatingProperties = true;
                mGObject.Config.ShowGridBorder.Value = value;
                mGObject.UpdatingProperties = false;

                // Applies the value just stored, after the flag has been lowered.
                mGObject.updateGridBorder(mGObject.Config.ShowGridBorder.Value);
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Updates chart object title font family style.
        /// </summary>
        /// <param name="family">Font family name.</param>
        /// <param name="size">Font size.</param>
        /// <param name="isBold">Determines if text appears as bold or not.</param>
        /// <param name="isItalic">Determines if text appears as italic or not.</param>
        public void UpdateTitleFormat(string family, int size, bool isBold, bool isItalic)
        {
            // All four title settings are written with the flag raised, and the preview and title
            // style are refreshed before it is lowered; no checks are made on family or size.
            mGObject.UpdatingProperties = true;
            mGObject.TitleFormat.Family = family;
            mGObject.TitleFormat.Size = size;
            mGObject.TitleFormat.Bold = isBold;
            mGObject.TitleFormat.Italic = isItalic;
            mGObject.UpdatePreview();

            mGObject.updateTitleStyle();
            mGObject.UpdatingProperties = false;
        }

        /// <summary>
        /// Updates chart object legend font family style.
        /// </summary>
        /// <param name="family">Font family name.</param>
        /// <param name="size">Font size.</param>
        /// <param name="isBold">Determines if text appears as bold or not.</param>
        /// <param name="isItalic">Determines if text appears as italic or not.</param>
        public void UpdateLegendFormat(string family, int size, bool isBold, bool isItalic)
        {
            mGObject.UpdatingProperties = true;
            mGObject.LegendFormat.Family = family;
            mGObject.LegendFormat.Size = size;
            mGObject.LegendFormat.Bold = isBold;
            mGObject.LegendFormat.Italic = isItalic;
            // Preview refresh happens before the legend is rebuilt, both while the flag is still
            // raised.
            mGObject.UpdatePreview();

            mGObject.updateLegend(null);
            mGObject.UpdatingProperties = false;
        }

        /// <summary>
        /// Updates chart object legend size.
        /// </summary>
        /// <param name="width">New legend width.</param>
        /// <param name="height">New legend height.</param>
        public void UpdateLegendSize(double width, double height)
        {
            // Width and height are stored without range checks, then the preview refreshes while
            // the flag is still raised.
            mGObject.UpdatingProperties = true;
            mGObject.LegendSize.Width.Value = width;
            mGObject.LegendSize.Height.Value = height;
            mGObject.UpdatePreview();
            mGObject.UpdatingProperties = false;

            // Unlike UpdateLegendFormat, the legend is rebuilt only after the flag has been
            // lowered.
            mGObject.updateLegend(null);
        }

        #endregion Methods
    }
}
