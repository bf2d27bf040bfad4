/*
 * Restores a multi-tag grid viewer after deserialization and builds style text and tag paths from
 * its settings. The OnDeserialized callback gives null property objects their defaults and sets
 * which brush and line-style editors offer dynamic or image options. While the application is
 * being validated, it also reattaches each column's graphic object to this viewer and reloads that
 * object's container. HeaderAlignStyle and HeaderShowStyle turn alignment and header visibility
 * into inline style declarations. PathToTheTag resolves the configured data source through a tag
 * enumerator into at most a requested number of '@'-prefixed paths.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler
    ,Properties.INumberOfDecimals
    {
        #region Loadings & Creators

        /// <summary>
        /// Fields absent from the serialized data arrive null, so each one gets a default here
        /// before the visibility settings further down dereference it.
        /// </summary>
        [OnDeserialized]
        private void InitializeStyles(StreamingContext c)
        {
            if (tagPaths == null)
                tagPaths = new Dictionary<int, KeyValuePair<ITypeString, int[]>>();

            // The two index properties are only re-enabled and relabelled when present; no default
            // object is created for them.
            if (selectedGridIndex != null)
            {
                selectedGridIndex.IsEnabled = true;
                selectedGridIndex.PropertyName = "Selected Grid Index";
            }

            if (selectedArrayIndex != null)
            {
                selectedArrayIndex.IsEnabled = true;
                selectedArrayIndex.PropertyName = "Selected Array Index";
            }

            if (font == null)
                font = new GFont();

            if (rowHeight == null)
                rowHeight = new GPropEditDoubleMinMax();

            if (spaceBetweenCells == null)
                spaceBetweenCells = new GPropEditDouble();

            if (showGridLines == null)
                showGridLines = new GPropBool();

            if (showHeader == null)
                showHeader = new GPropBool();

            // The default background copies the existing grid's background when a grid exists, and
            // falls back to white otherwise.
            if (backgroundBrush == null)
                backgroundBrush = new GPropBrush()
                {
                    SelectedBrush = dataGrid != null ? dataGrid.Background : Brushes.White
                };

            if (headerBackgroundBrush == null)
                headerBackgroundBrush = new GPropBrush();

            if (headerForegroundBrush == null)
                headerForegroundBrush = new GPropBrush();

            if (borderColorBrush == null)
                borderColorBrush = new GPropBrush()
                {
                    SelectedBrush = Brushes.Gray
                };

            if (comboBoxTexts == null)
                comboBoxTexts = new Dictionary<GItemComboBox, string>();

            if (numberOfDecimals == null) numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };

            if (esignConfig == null)
                esignConfig = new GEsignConfig()
                {
                    HasEsign = false
                };

            // These assignments must follow the null checks above, which guarantee that the four
            // brush objects exist.
            backgroundBrush.ShowDynamic = Visibility.Visible;
            backgroundBrush.ShowImage = Visibility.Visible;

            borderColorBrush.ShowDynamic = Visibility.Visible;
            borderColorBrush.ShowImage = Visibility.Collapsed;

            headerBackgroundBrush.ShowDynamic = Visibility.Visible;
            headerBackgroundBrush.ShowImage = Visibility.Visible;

            headerForegroundBrush.ShowDynamic = Visibility.Visible;
            headerForegroundBrush.ShowImage = Visibility.Collapsed;

            lineStyle.ShowDynamic = Visibility.Visible;
            lineStyle.ShowImage = Visibility.Collapsed;

            selectedLineStyle.ShowDynamic = Visibility.Visible;
            selectedLineStyle.ShowImage = Visibility.Collapsed;

            alternatedLineStyle.ShowDynamic = Visibility.Visible;
            alternatedLineStyle.ShowImage = Visibility.Collapsed;

            // Parents are assigned before CleanContainer and LoadContainer, so each column object
            // is cleaned and reloaded with this viewer and its document already attached.
            if (LogicalCompiler.ValidatingApplication)
                foreach (var item in config.ColumnsFields)
                {
                    if (item.GraphicObject != null)
                    {
                        item.GraphicObject.ParentDocument = ParentDocument;
                        item.GraphicObject.ParentObject = this;
                        item.GraphicObject.CleanContainer();
                        item.GraphicObject.LoadContainer();
                    }
                }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any alignment other than Left, Center or Right, such as Stretch, yields an empty string.
        /// </summary>
        public string HeaderAlignStyle(HorizontalAlignment config)
        {
            string result = "";
            switch (config)
            {
                case HorizontalAlignment.Left:
                    result = "text-align:left;";
                    break;
                case HorizontalAlignment.Center:
                    result = "text-align:center;";
                    break;
                case HorizontalAlignment.Right:
                    result = "text-align:right;";
                    break;
            }
            return result;
        }

        /// <summary>
        /// A shown header yields an empty string and a hidden one yields "display:none;", so either
        /// result can be placed in a style attribute as is.
        /// </summary>
        public string HeaderShowStyle()
        {
            string result = "";
            if (ShowHeader.Value)
            {
                result = "";
            }
            else
            {
                result = "display:none;";
            }
            return result;
        }

        /// <summary>
        /// A Number of zero or less returns an empty array. Otherwise slot 0 starts as an empty
        /// string and the other slots stay null unless a vector fills them. For example, with
        /// Number 2 and a single tag, the result is the one path followed by null.
        /// </summary>
        public string[] PathToTheTag(int Number)
        {
            if (Number <= 0)
                return new string[] { };

            string[] result = new string[Number];
            result[0] = "";

            // Removing every '@' and adding one back gives exactly one leading mark. For example,
            // both "Line1" and "@@Line1" become "@Line1".
            GeneralTagEnumerator en = new GeneralTagEnumerator("@" +
                    config.DataSource.Replace("@", ""), null);
            if (en.MoveNext())
            {
                ITypeString tag = en.FindTag(en.Current);
                if (tag is ITag)
                {
                    // This prefixes the data source without its own '@' marks, so only one mark
                    // is kept.
                    result[0] = "@" + config.DataSource.Replace("@", "");
                }
                else if (tag is AbstractVector vector)
                {
                    // Reset starts enumeration from the vector's first member, so slot 0 receives
                    // that member's name.
                    vector.Reset();
                    int index = 0;
                    // A vector with more members than Number fills only the first Number entries.
                    while (index < result.Length && vector.MoveNext())
                    {
                        result[index] = "@" + vector.Current.AtomicName;
                        index++;
                    }
                }
            }
            // When the enumerator finds nothing, the result keeps an empty first slot and null in
            // the rest.
            en.Dispose();
            en = null;
            return result;
        }
        #endregion
    }
}
