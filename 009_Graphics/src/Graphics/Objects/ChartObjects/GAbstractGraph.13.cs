/*
 * Part of a chart object's partial class. After deserialization it fills in defaults for the
 * title, fonts, legend size, title alignment, chart configuration, decimals and series values, so
 * a loaded chart has every property object set. It also gives default and minimum sizes,
 * deep-clones those property objects, supplies a script wrapper, looks up a tag by name, and runs
 * validation. A helper removes one series error message when the analyzed value contains a dot.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Editors.PropertyObjects;
using ServiceCommonTypes.Tags;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Properties
        /// <summary>
        /// Runs after the serializer fills the fields, so any member missing from the stream is
        /// still null here and gets its default.
        /// </summary>
        [OnDeserialized]
        private void RestoreTitleAndLegend(StreamingContext context)
        {
            if (titleExpression == null)
            {
                titleExpression = new GExpr();
                // Text from titleEdit becomes the title expression, and titleEdit is then cleared
                // so the old text holder is no longer used.
                if (titleEdit != null)
                {
                    titleExpression.Expression = titleEdit.Text;
                    titleEdit = null;
                }
                else
                {
                    titleExpression.Expression = "Chart";
                }
                titleExpression.AcceptStringConstants = true;
                titleExpression.AcceptNumericConstants = true;
            }
            // Set whether the expression was just created or was read from the stream.
            titleExpression.IsEnabled = true;

            if (legendFont == null)
            {
                legendFont = new GFont();
                legendFont.Family = "Segoe UI";
                legendFont.Size = 12;
            }
            else if (legendFont.Size == 0)
            {
                // A size of 0 is treated as unset and gets the same 12 a new legend font gets.
                legendFont.Size = 12;
            }
            if (legendSize == null)
            {
                legendSize = new GSizeLegend();
                legendSize.Height.Value = 100;
                legendSize.Width.Value = 100;
            }

            if (titleAlignment == null)
            {
                titleAlignment = new GPropCombo();
                titleAlignment.Options = new List<string>();
                titleAlignment.Options.Add("Center");
                titleAlignment.Options.Add("Left");
                titleAlignment.Options.Add("Right");
                // Index 0 selects "Center", the first option added.
                titleAlignment.SelectedIndex = 0;
            }
            if (titleFont == null)
            {
                titleFont = new GFont();
                titleFont.Family = "Segoe UI";
                titleFont.Size = 18;
            }
            if (Config == null)
                Config = new GPropChartConfig();

            // Language flags are set only when not running in runtime mode, and only on a
            // LogicalExpr that exists.
            if (!Program.IsRuntime)
            {
                titleExpression.HasLanguage = true;
                if (titleExpression.LogicalExpr != null)
                {
                    titleExpression.LogicalExpr.HasLanguage = true;
                }
            }

            if (numberOfDecimals == null)
            {
                numberOfDecimals = new GNumberOfDecimals();
                numberOfDecimals.UseDefault = true;
            }

            if (Config.Series.Count > 0)
            {
                foreach (Serie serie in Config.Series)
                {
                    if (serie.Values == null)
                    {
                        // Null series values become an empty string, so later code can read Values
                        // without a null check.
                        serie.Values = "";
                    }
                }
            }
        }
        #endregion

        #region IAbstractObject Members
        public override Size getDefaultSize()
        {
            return new Size(380, 250);
        }
        public override Size getMinimumSize()
        {
            return new Size(250, 200);
        }
        public override object Clone()
        {
            GAbstractGraph clone = (GAbstractGraph)base.Clone();

            // Each property object is cloned so the copy does not share it with the original; a
            // clone of another type becomes null through "as".
            clone.Title = Title.Clone() as GExpr;
            clone.TitleFormat = TitleFormat.Clone() as GFont;
            clone.TitleHorizontalAlignment = TitleHorizontalAlignment.Clone() as GPropCombo;
            clone.LegendFormat = LegendFormat.Clone() as GFont;
            clone.LegendSize = LegendSize.Clone() as GSizeLegend;
            clone.Config = Config.Clone() as GPropChartConfig;
            clone.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;
            return clone;
        }
        public override System.Type getScriptWrapper()
        {
            return typeof(IAbstractGObject);
        }
        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptAbstracGObject(this);
        }
        protected ITagProperty getTagValue(string tagName)
        {
            Dictionary<TagKey, ITagProperty> _tagsInformation = ViewerTagManager.GetTagsPropertiesFromTagName(tagName);
            ITagProperty tag=null;
            // Every entry overwrites tag, so the result is the last value the dictionary
            // enumerates, or null when no tag matches the name.
            foreach (KeyValuePair<TagKey, ITagProperty> kvp in _tagsInformation)
            {
                tag = kvp.Value;
            }
            return tag;
        }
        #endregion
        #region GAbstractObjectNet Members
        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath= "")
        {
            // The single & runs all three validations even after one fails, so errors from base,
            // title and configuration are all added to the list.
            return base.Validate(ref errors, fileName, filePath) &
                titleExpression.Validate(titleExpression.Expression, ref errors,
                "Title", this.Name.Text, fileName, filePath) &
                chartConfig.Validate("", ref errors,
                "Configuration", this.Name.Text, fileName, filePath)
                ;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Removes the invalid-tag message for this value from the series' Error text, but only
        /// when the value contains a dot; a null series or empty error leaves things unchanged.
        /// </summary>
        protected static void RemoveErrorWhenDecimalSeparatorEqualsDot(string analyzedValue, Serie serie)
        {
            if (!analyzedValue.Contains('.'))
            {
                return;
            }
            string comparedValue;
            if (serie != null)
            {
                comparedValue = serie.Error;
            }
            else
            {
                comparedValue = null;
            }
            if (string.IsNullOrEmpty(comparedValue))
            {
                return;
            }
            string message;
            message = string.Format(StringTable.Graphics_Chart_InvalidTagInSerie, analyzedValue, serie?.NameSerie);
            // The form ending in "\r\n" is tried first so the line break goes with the message;
            // otherwise the bare message is removed. Replace removes every occurrence.
            if (comparedValue.Contains($"{message}\r\n"))
            {
                comparedValue = comparedValue.Replace($"{message}\r\n", "");
                serie.Error = comparedValue;
            }
            else if (comparedValue.Contains(message))
            {
                comparedValue = comparedValue.Replace(message, "");
                serie.Error = comparedValue;
            }
        }
        #endregion
    }

}
