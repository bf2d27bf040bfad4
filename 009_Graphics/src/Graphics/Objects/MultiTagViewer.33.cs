using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Graphics.Objects
{
#if false // repeat of MultiTagViewer.50.cs
    [DataContract(Name = "MultiTagViewer", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_MultiTagViewer")]
#endif
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
#if false // repeat of MultiTagViewer.50.cs, MultiTagViewer.cs
        /// <summary>
        /// The Name values are the keys in saved data. Changing one stops existing screens from
        /// loading that setting, while renaming the field does not.
        /// </summary>
        [DataMember(Name = "LineStyle")]
        GPropBrush lineStyle;
        [DataMember(Name = "AlternatedLineStyle")]
        private GPropBrush alternatedLineStyle;
        [DataMember(Name = "SelectedLineStyle")]
        private GPropBrush selectedLineStyle;
        [DataMember(Name = "Background")]
        private GPropBrush background;
        [DataMember(Name = "HeaderBackground")]
        private GPropBrush headerBackground;
        [DataMember(Name = "HeaderForeground")]
        private GPropBrush headerForeground;
        [DataMember(Name = "BorderColor")]
        private GPropBrush borderColor;
        [DataMember(Name = "SelectedGridIndex")]
        private GExpr selectedGridIndex;
        [DataMember(Name = "SelectedArrayIndex")]
        private GExpr selectedArrayIndex;
        [DataMember(Name = "Config")]
        private GMultiTagViewer config;
        [DataMember(Name = "ShowGridLines", IsRequired = false)]
        private GPropBool showGridLines;
        [DataMember(Name = "ShowHeader")]
        private GPropBool showHeader;
        [DataMember(Name = "GFont")]
        private GFont font;
        [DataMember(Name = "RowHeight")]
        private GPropEditDoubleMinMax rowHeight;
        [DataMember(Name = "SpaceBetweenCells")]
        private GPropEditDouble spaceBetweenCells;
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;
        [DataMember(Name = "Esign")]
        private GEsignConfig esign;
#endif

        /// <summary>
        /// Maps the child object raising the change to the setting key passed to SetChanging.
        /// Matching is by reference and the first hit wins. Objects that none of these fields own
        /// go to the base class.
        /// </summary>
        protected override void ProcessPropertyChanging(Object obj, PropertyChangingEventArgs e)
        {
            // Each brush is matched either as itself or through its Expression, so editing the
            // bound expression reports the same setting. Every brush field must be non-null here,
            // because its Expression is read before the later branches are tried.
            if (obj == lineStyle || obj == lineStyle.Expression)
                SetChanging("MTVLineStyle");
            else if (obj == alternatedLineStyle || obj == alternatedLineStyle.Expression)
                SetChanging("MTVAlternatedLineStyle");
            else if (obj == selectedLineStyle || obj == selectedLineStyle.Expression)
                SetChanging("MTVSelectedLineStyle");
            else if (obj == background || obj == background.Expression)
                SetChanging("MTVBackground");
            else if (obj == headerBackground || obj == headerBackground.Expression)
                SetChanging("MTVHeaderBackground");
            else if (obj == headerForeground || obj == headerForeground.Expression)
                SetChanging("MTVHeaderForeground");
            else if (obj == borderColor || obj == borderColor.Expression)
                SetChanging("MTVBorderColor");
            else if (obj == selectedGridIndex)
                SetChanging("MTVSelectedGridArrayIndex");
            else if (obj == selectedArrayIndex)
                SetChanging("MTVSelectedGridArrayIndex");
            else if (obj == config)
                SetChanging("MTVConfig");
            else if (obj == showGridLines)
                SetChanging("MTVShowGridLines");
            else if (obj == showHeader)
                SetChanging("MTVShowHeader");
            else if (obj == font)
                SetChanging("MTVFont");
            else if (obj == rowHeight)
                SetChanging("MTVRowHeight");
            else if (obj == spaceBetweenCells)
                SetChanging("MTVSpaceBetweenCells");
            else if (obj == numberOfDecimals)
                SetChanging("INumberOfDecimals");
            else if (obj == esign)
                SetChanging("MTVEsign");
            else
                base.ProcessPropertyChanging(obj, e);
        }
    }
}
