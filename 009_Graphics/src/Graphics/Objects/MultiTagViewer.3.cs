/*
 * Supplies part of the multi-tag viewer's behaviour: small CSS fragments for an HTML header,
 * resolution of the configured data source into an array of tag paths, and repair of the object
 * after deserialization. HeaderAlignStyle and HeaderShowStyle each return a style string that can
 * be joined with others. PathToTheTag asks the tag enumerator for the data source and expands a
 * single tag or a vector into '@'-prefixed paths. InitializeAfterLoad fills any property objects
 * the stored data left null with defaults, sets the editor visibility flags, and rebuilds column
 * graphics when the application is being validated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using WPFHelpers.Controls;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers.Converters;
using System.Xml.Serialization;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Maps the alignment to a CSS declaration. Stretch, or any value other than Left, Center
        /// and Right, falls to the default branch and gives right alignment.
        /// </summary>
        public string HeaderAlignStyle(HorizontalAlignment config)
        {
            string result;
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
                default:
                    result = "text-align:right;";
                    break;
            }
            return result;
        }
        // Сетка
        #region --> Функции отображения

        #region --> Отображения заголовка

        /// <summary>
        /// Возвращает строку стиля для HTML заголовка (Отображать или нет)
        /// </summary>
        public string HeaderShowStyle()
        {
            string result;
            // A shown header adds nothing to the style. A hidden one gets display:none, so the
            // element stays in the markup but is not rendered.
            if (ShowHeader.Value)
                result = "";
            else
                result = "display:none;";
            return result;
        }
        #endregion

        #endregion

        // Свойства из окна
        #region --> Методы свойств
        /// <summary>
        /// Возвращает массив путей к тегам источника данных
        /// </summary>
        /// <param name="Number">
        /// Размер возвращаемого массива
        /// </param>
        public string[] PathToTheTag(int Number)
        {
            string[] result;
            // A Number of zero or less returns an empty array before the data source is read.
            // Otherwise the array has exactly Number slots.
            if (Number > 0)
                result = new string[Number];
            else
                return new string[] { };

            // Slot 0 starts as an empty string, so if no tag is found the caller gets "" in slot 0
            // and null in all other slots.
            result[0] = "";

            string str;
            // Every '@' is removed from DataSource and a single '@' is put in front, so "@@Tank1"
            // and "Tank1" both become "@Tank1". Only the first item the enumerator yields is
            // looked at.
            GeneralTagEnumerator tagVectorEnumerator = new GeneralTagEnumerator("@" + this.config.DataSource.Replace('@'.ToString(), ""), null);
            ITypeString tagOrVector;
            if (tagVectorEnumerator.MoveNext())
            {
                tagOrVector = tagVectorEnumerator.FindTag(tagVectorEnumerator.Current);
                if (tagOrVector is ITag)
                {
                    // A single tag fills only slot 0, and any further slots stay null.
                    str = "@" + this.config.DataSource.Replace('@'.ToString(), "");

                    result[0] = str;
                }
                else if (tagOrVector is AbstractVector)
                {
                    int number = 0;
                    ((AbstractVector)tagOrVector).Reset();
                    // For a vector, the loop stops at whichever ends first, the array or the
                    // vector. With Number = 3 and a five-element vector, slots 0 to 2 get the
                    // first three atomic names. With a two-element vector, slot 2 stays null.
                    while (number < result.Length && ((AbstractVector)tagOrVector).MoveNext())
                    {
                        str = ((ITypeString)((AbstractVector)tagOrVector).Current).AtomicName;
                        result[number] = '@' + str;

                        number++;
                    }
                }
            }
            // The enumerator is disposed once its single lookup is done.
            tagVectorEnumerator.Dispose();
            tagVectorEnumerator = null;

            return result;
        }

        #endregion

        /// <summary>
        /// Runs after the serializer has filled the fields. Any field missing from the stored data
        /// arrives null and gets a default here before the object is used.
        /// </summary>
        [OnDeserialized]
        private void InitializeAfterLoad(StreamingContext context)
        {
            if (this.arrayTypes == null)
                this.arrayTypes = new Dictionary<int, KeyValuePair<ITypeString, int[]>>();

            if (this.selectedGridIndex != null)
            {
                this.selectedGridIndex.PropertyName = "Selected Grid Index";

                this.selectedGridIndex.IsEnabled = true;
            }

            if (this.selectedArrayIndex != null)
            {
                this.selectedArrayIndex.PropertyName = "Selected Array Index";

                this.selectedArrayIndex.IsEnabled = true;
            }
            if (this.font == null)
                this.font = new GFont();
            if (this.rowHeight == null)
                this.rowHeight = new GPropEditDoubleMinMax();
            if (this.spaceBetweenCells == null)
                this.spaceBetweenCells = new GPropEditDouble();
            if (this.showGridLines == null)
                this.showGridLines = new GPropBool();
            if (this.showHeader == null)
                this.showHeader = new GPropBool();

            if (this.background == null)
                this.background = new GPropBrush() { SelectedBrush = this.dataGrid != null ? this.dataGrid.Background : Brushes.White };
            if (this.headerBackground == null)
                this.headerBackground = new GPropBrush();
            if (this.headerForeground == null)
                this.headerForeground = new GPropBrush();
            if (this.borderColor == null)
                this.borderColor = new GPropBrush() { SelectedBrush = System.Windows.Media.Brushes.Gray };

            if (this.comboBoxLabels == null)
                this.comboBoxLabels = new Dictionary<GItemComboBox, string>();

            if (this.numberOfDecimals == null)
            {
                this.numberOfDecimals = new GNumberOfDecimals();
                // A newly created decimals setting uses the default precision rather than a
                // specific count.
                this.numberOfDecimals.UseDefault = true;
            }

            if (this.esign == null)
            {
                this.esign = new GEsignConfig();
                this.esign.HasEsign = false;
            }

            // These visibility flags are set on every load, not only for new objects. lineStyle,
            // selectedLineStyle and alternatedLineStyle are used without a null check, so they
            // must already be non-null at this point.
            this.background.ShowDynamic = Visibility.Visible;
            this.background.ShowImage = Visibility.Visible;

            this.borderColor.ShowDynamic = Visibility.Visible;
            this.borderColor.ShowImage = Visibility.Collapsed;

            this.headerBackground.ShowDynamic = Visibility.Visible;
            this.headerBackground.ShowImage = Visibility.Visible;

            this.headerForeground.ShowDynamic = Visibility.Visible;
            this.headerForeground.ShowImage = Visibility.Collapsed;

            this.lineStyle.ShowDynamic = Visibility.Visible;
            this.lineStyle.ShowImage = Visibility.Collapsed;

            this.selectedLineStyle.ShowDynamic = Visibility.Visible;
            this.selectedLineStyle.ShowImage = Visibility.Collapsed;

            this.alternatedLineStyle.ShowDynamic = Visibility.Visible;
            this.alternatedLineStyle.ShowImage = Visibility.Collapsed;

            // Only while the application is being validated, each column that has a graphic object
            // is linked to this viewer and its document. Its container is then cleaned and loaded
            // again, in that order, after the links are set. Columns without a graphic object are
            // skipped.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                foreach (MultiTagViewerItem column in this.config.ColumnsFields)
                {
                    if (column.GraphicObject == null)
                        continue;
                    column.GraphicObject.ParentDocument = ParentDocument;
                    column.GraphicObject.ParentObject = this;
                    column.GraphicObject.CleanContainer();
                    column.GraphicObject.LoadContainer();
                }
            }
        }


    }
}
