using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using WPFHelpers.Converters;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// The members Pena's pieces use and none declares. Pena.cs and its pieces name the fields of
    /// Pena.11.cs otherwise (tagName for tagText, isResolved and name for isConnected and displayTag,
    /// ...); those names, and the scrambled ones, are bound here to the fields of Pena.11.cs, so a
    /// value set under one name is read under the other and each saved member is written once.
    /// </summary>
    public partial class Pena
    {
        private ref updateAllScalesHandler scalesUpdatedHandler => ref allScalesHandler;
        private ref ExponentialToDoubleConverter valueConverter => ref converter;
        private ref string name => ref displayTag;
        private ref bool isResolved => ref isConnected;
        private ref bool isSubscribed => ref isActive;
        private ref double? minValue => ref cachedMin;
        private ref bool isHidden => ref hidden;
        private ref bool isEnabled => ref isFloat;
        private ref string cursorValueString => ref cursorValueText;
        private ref string tagValue => ref legendText;
        private ref int colorIndex => ref penColorIndex;
        private ref List<string> availableTags => ref penColorNames;
        private ref int indexLineStyle2 => ref indexLineStyle;
        private ref bool serializedSpcStandardDeviation => ref spcStdDevEnabled;
        private ref int standardDeviationSigma => ref sigmaIndex;
        private ref Visibility tagPickerVisibility => ref showTagPicker;
        private ref IDocumentLogic compiledDocument => ref compiledObject;
        private ref Dictionary<string, string> metadata => ref properties;
        private ref IEvent tagEvent => ref eventSource;
        private ref ScaleTransform rescaleTransform => ref scaleTransform;
        private ref List<ITimedDataPoint> pendingDataPoints => ref receivedPoints;
        private ref string tagName => ref tagText;
        private ref string compiledTag => ref compiledTagName;
        private ref bool cached => ref isCached;
        private ref string descriptionText => ref description;
        private ref string originalDescription => ref notes;
        private ref double thicknessValue => ref thickness;

        /// <summary>
        /// The pen's tag, as the ScottPlot trend's pieces name it (TagName, TrendTag, SymbolName).
        /// </summary>
        public string TagName
        {
            get { return Tag; }
        }

        public string TrendTag
        {
            get { return Tag; }
        }

        public string SymbolName
        {
            get { return Tag; }
        }

        /// <summary>
        /// Colors: the colour is transparent or one already listed shows it.
        /// </summary>
        private sealed class ColorPropertyContext
        {
            public Pena Owner;
            public object expectedValue;

            public bool MatchesColor(PropertyInfo listed)
            {
                return (Color)expectedValue == System.Windows.Media.Colors.Transparent || (Color)expectedValue == (Color)listed.GetValue(Owner, null);
            }
        }

        /// <summary>
        /// Colors: a brush already listed has the brush's colour.
        /// </summary>
        private sealed class BrushPropertyContext
        {
            public Pena Owner;
            public SolidColorBrush brush;

            public bool MatchesBrush(PropertyInfo listed)
            {
                return brush.Color == ((SolidColorBrush)listed.GetValue(Owner, null)).Color;
            }
        }

        /// <summary>
        /// Colors: a brush already listed has the system brush's colour.
        /// </summary>
        private sealed class FillPropertyMatcher
        {
            public Pena Owner;
            public SolidColorBrush fill;

            public bool MatchesFill(PropertyInfo listed)
            {
                return fill.Color == ((SolidColorBrush)listed.GetValue(Owner, null)).Color;
            }
        }
    }
}
