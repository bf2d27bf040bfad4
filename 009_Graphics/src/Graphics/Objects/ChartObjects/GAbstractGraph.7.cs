/*
 * Part of the graph object that links tag values to the chart at runtime and exposes the chart's
 * settings to the property grid. A tag is subscribed by formatting its name into a key and filing
 * the tag property, a real-time event and a series/index/value-kind map under that key in three
 * dictionaries held by Config; unsubscribing looks the same key up again, with or without a
 * leading "@", and detaches the event. Legend styling is applied at once when the chart already
 * has legend items, or else by a background thread that waits for them and hands the work back to
 * the dispatcher.
 */
using Kernel;
using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler,INumberOfDecimals
    {
        /// <summary>
        /// Gets the chart.
        /// </summary>
        /// <returns></returns>
        public Chart GetPreviewObject()
        {
            // The null check is on Component, but the value returned is ContentControlComponent
            // cast with "as", so any content that is not a Chart also gives null.
            if (Component != null)
                return ContentControlComponent as Chart;
            else
                return null;
        }
        /// <summary>
        /// Registers one chart value source for runtime updates. Its entries in
        /// Config.SubscribedTags, SubscribedEvents and SubscribedChartValues use the same formatted
        /// key, which unSubscribeRunTimeTags relies on to find and remove them.
        /// </summary>
        protected void subscribeRuntimeItem(ITagProperty prop, string tagName, ChartVectorIndexItem item)
        {
            // IndexOf must be greater than zero, so a name that starts with '[' is not treated as
            // an array. For "My_Tag[]" the base name passed on is "My_Tag".
            if (tagName.IndexOf('[') > 0) //is an array, such as My_Tag[]. Search all vector members and add them
            {
                string[] members = ViewerTagManager.GetTagMembers(tagName.Substring(0, tagName.IndexOf("[")));
                int i = 0;
                while (i < members.Length)
                {
                    string tag = members[i];
                    SubscribeArrayMember(tag);
                    i++;
                }
            }

            // The formatted name is the key for all three Config dictionaries and is also placed
            // in the event's Info.
            string hashTagName = TagKey.FormatTagName(tagName);   
            
            IEvent evt = engine.CreateEvent(EngEventType.RealTime, TagEventType.Asynchronous);
            int serieNumber = item.SerieNumber;
            int currentIndex = item.Index;
            // Nested map of series number to point index to value kinds, created here with a
            // single entry. For SerieNumber 2 and Index 5 it ends up as {2: {5: ["Values"]}}.
            Dictionary<int, Dictionary<int, List<string>>> CurrentSerie = new Dictionary<int, Dictionary<int, List<string>>>();
            CurrentSerie.Add(serieNumber, new Dictionary<int, List<string>>());
            CurrentSerie[serieNumber].Add(currentIndex, new List<string>());

            // An IndexType outside the three cases leaves valueType as an empty string, and that
            // empty string is still added to the list.
            string valueType = string.Empty;
            switch (item.IndexType)
            {
                case "Vector_Index_Values":
                    valueType = "Values";
                    break;
                case "Vector_Index_Category":
                    valueType = "Category";
                    break;
                case "Vector_Index_Legend":
                    valueType = "Legend";
                    break;
            }
            CurrentSerie[serieNumber][currentIndex].Add(valueType);

            Config.SubscribedChartValues.Add(hashTagName, CurrentSerie);
            Config.SubscribedTags.Add(hashTagName, prop);
            Config.SubscribedEvents.Add(hashTagName, evt);

            // Info carries the key, the series map and the tag property, and the handler is this
            // graph, so each event raised for the tag arrives with everything needed to place its
            // value.
            evt.Info = new object[] { hashTagName, CurrentSerie, prop };
            evt.Handler = this;
            // The same Subscribe call with false as its second argument is what
            // unSubscribeRunTimeTags uses to detach the event.
            prop.Subscribe(evt, true, false);
        }

        /// <summary>
        /// Undoes subscribeRuntimeItem for one tag. Each dictionary is checked for the plain key
        /// first and then for the "@"-prefixed key, independently of the others.
        /// </summary>
        private void unSubscribeRunTimeTags(string tagName)
        {
            string hashTagName = TagKey.FormatTagName(tagName);
            ITagProperty tp=null;
            IEvent evt=null;

            if (Config.SubscribedTags.ContainsKey(hashTagName))
            {
                tp = Config.SubscribedTags[hashTagName];
                Config.SubscribedTags.Remove(hashTagName);
            }else if (Config.SubscribedTags.ContainsKey("@" + hashTagName))
            {
                tp = Config.SubscribedTags["@" + hashTagName];
                Config.SubscribedTags.Remove("@"+hashTagName);
            }

            // The event is looked up and detached only when a tag property was found; the
            // chart-value entry below is removed either way.
            if (tp != null)
            {
                if (Config.SubscribedEvents.ContainsKey(hashTagName))
                {
                    evt = Config.SubscribedEvents[hashTagName];
                    Config.SubscribedEvents.Remove(hashTagName);
                }
                else if (Config.SubscribedEvents.ContainsKey("@" + hashTagName))
                {
                    evt = Config.SubscribedEvents["@"+hashTagName];
                    Config.SubscribedEvents.Remove("@"+hashTagName);
                }

                if (evt != null)
                    tp.Subscribe(evt, false, false);
            }

            if (Config.SubscribedChartValues.ContainsKey(hashTagName))
            {
                Config.SubscribedChartValues.Remove(hashTagName);
            }
            else if (Config.SubscribedChartValues.ContainsKey("@" + hashTagName))
            {
                Config.SubscribedChartValues.Remove("@" + hashTagName);
            }         
        }

        /// <summary>
        /// Sets the legend item style.
        /// </summary>
        public void SetLegendItemStyle()
        {
            // The "else if" belongs to this outer "if", so the background wait starts only when
            // the chart is missing or has no legend items while series are configured.
            if (_chart != null && _chart.LegendItems.Count > 0)
                foreach (LegendItem legendItem in _chart.LegendItems)
                {
                    // The style is looked up in the application resources for each legend item, so
                    // "LegendItemStyle" must be defined there.
                    legendItem.Style = (Style)System.Windows.Application.Current.FindResource("LegendItemStyle");
                }
            else if (Config.Series.Count>0)
                new Thread(ApplyLegendStyleWhenReady).Start();
        }

        /// <summary>
        /// Runs on its own thread, started through the object-parameter overload, so o is null. It
        /// checks every 100 ms until the chart has legend items or no series remain, and stops
        /// early once the object is disposed.
        /// </summary>
        void ApplyLegendStyleWhenReady(object o)
        {
            while (true)
            {
                if (_chart != null)
                    if (_chart.LegendItems.Count > 0 || Config.Series.Count <= 0)
                        break;
                if (disposed) return;
                Thread.Sleep(100);
            }
            // Styling touches WPF elements, so it is queued on the dispatcher rather than run on
            // this worker thread.
            DispatcherObject.BeginInvoke(new Action(ApplyLegendItemStyles));
        }
        #region Properties

        /// <summary>
        /// Gets or sets the chart configuration.
        /// </summary>
        /// <value>The chart configuration.</value>

        [AttributeDescription("Description_GChartConfig")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((Int16)1)]
        [AttributeDisplayName("DisplayName_GChartConfig")]
        [AttributeTooltip("PropertyGrid_Config_ChartConfiguration")]
        public GPropChartConfig Config
        {
            // chartConfig also holds the subscription dictionaries that the methods above read and
            // change, so replacing it drops any record of current subscriptions.
            get { return chartConfig; }
            set { chartConfig = value; }
        }

        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        /// <value>The title expression.</value>
        [AttributeDescription("Description_Title")]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_ChartTitle")]
        [OrderCategory((Int16)2)]
        [AttributeDisplayName("DisplayName_Title")]
        public GExpr Title
        {
            // OrderCategory values 1 to 7 on these properties set their order within the
            // Configuration category.
            get { return titleExpression; }
            set { titleExpression = value; }
        }

        /// <summary>
        /// Gets or sets the title font.
        /// </summary>
        /// <value>The font.</value>
        [AttributeDescription("Description_TitleFormat")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((Int16)3)]
        [AttributeDisplayName("DisplayName_TitleFormat")]
        [AttributeTooltip("PropertyGrid_Config_TitleFormat")]
        public GFont TitleFormat
        {
            get { return titleFont; }
            set { titleFont = value; }
        }

        /// <summary>
        /// Gets or sets the alignment of the title.
        /// </summary>
        /// <value>The horizontal alignment.</value>
        [OrderCategory((Int16)4)]
        [AttributeDescription("Description_TitleHorizontalAlignment")]
        [AttributeDisplayName("DisplayName_TitleHorizontalAlignment")]
        [AttributeTooltip("PropertyGrid_Config_TitleHorizontalAlignment")]
        [AttributeCategory("Category_Configuration")]
        public GPropCombo TitleHorizontalAlignment
        {
            get { return titleAlignment; }
            set { titleAlignment = value; }
        }

        /// <summary>
        /// Gets the legend Fonts.
        /// </summary>
        /// <value>The legend font.</value>
        [AttributeDescription("Description_LegendFormat")]
        [AttributeTooltip("PropertyGrid_Config_LegendFormat")]
        [OrderCategory((Int16)5)]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_LegendFormat")]
        public GFont LegendFormat
        {
            get { return legendFont; }
            set { legendFont = value; }
        }


        /// <summary>
        /// Gets or sets the legend Size.
        /// </summary>
        /// <value>The legend Size.</value>
        [IsChildCategorized(false)]
        [OrderCategory((Int16)6)]
        [AttributeTooltip("PropertyGrid_Config_LegendSize")]
        [AttributeDescription("Description_LegendSize")]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [AttributeCategory("Category_Configuration")]
        [ExpandableObject]
        [AttributeDisplayName("DisplayName_LegendSize")]
        public GSizeLegend LegendSize
        {
            // ExpandableObject together with ExpandableObjectConverter lets the grid show the
            // size's own members as nested entries.
            get { return legendSize; }
            set { legendSize = value; }
        }

        //Numeric Mask
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((Int16)7)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            // Backs the INumberOfDecimals interface that this class implements.
            get { return numberOfDecimals; }
            set { numberOfDecimals = value; }
        }

        #endregion
    }
}
