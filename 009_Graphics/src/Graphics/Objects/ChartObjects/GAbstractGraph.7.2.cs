/*
 * Keeps a chart's runtime tag subscriptions in step and applies the legend item style, alongside
 * the chart's property-grid settings. subscribeRuntimeItem builds a series → index → place map for
 * one vector item, stores it in Config together with the tag property and a periodic update event,
 * all under one formatted key, and subscribes that event with this object as handler.
 * UnsubscribeTag undoes the same three entries, trying the key and then an "@"-prefixed form.
 * UnsubscribeTagMembers walks a tag's members recursively down to leaf tags. SetLegendItemStyle
 * styles existing legend items at once, or polls on a background thread and then dispatches
 * ApplyLegendStyles.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Graphics.Helpers;
using Editors;
using Editors.PropertyObjects;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using Graphics.Properties;
using System.Windows.Controls.DataVisualization.Charting;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Kernel.Engine;
using ServiceCommonTypes.Tags;
using System.Threading;

namespace Graphics.Objects.ChartObjects
{
	public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
	{
		#region Helper methods

		/// <summary>
		/// Recursion only unsubscribes leaves. A tag with no members is unsubscribed itself.
		/// Otherwise each member without members is unsubscribed and the rest are recursed into.
		/// For tag A with members B (leaf) and C (member D), B and D are unsubscribed but A and C
		/// are not.
		/// </summary>
		private void UnsubscribeTagMembers(String tag)
		{
			String[] tagMembers;
			int x;
			String tagName;
			tagMembers = ViewerTagManager.GetTagMembers(tag);
			if (tagMembers.Length == 0)
			{
				UnsubscribeTag(tag);
				return;
			}
			for (x = 0; x < tagMembers.Length; x++)
			{
				tagName = tagMembers[x];
				if (ViewerTagManager.GetTagMembers(tagName).Length == 0)
				{
					UnsubscribeTag(tagName);
				}
				else
				{
					UnsubscribeTagMembers(tagName);
				}
			}
		}

		protected void subscribeRuntimeItem(ITagProperty prop, string tagName, ChartVectorIndexItem item)
		{
			string key;
			int index;
			int serieNumber;
			Dictionary<int, Dictionary<int, List<string>>> values;
			string place;
			string valueName;
			object[] parameters;
			String[] nodes;
			int i;
			String node;
			IEvent eventHandler;
			// The same formatting is applied in UnsubscribeTag, so both sides address the same
			// Config entries.
			key = TagKey.FormatTagName(tagName);
			index = item.Index;
			serieNumber = item.SerieNumber;
			// The map holds exactly one entry. For SerieNumber 2, Index 5 and IndexType
			// "Vector_Index_Category" it becomes {2: {5: ["Category"]}}.
			values = new Dictionary<int, Dictionary<int, List<string>>>();
			values.Add(serieNumber, new Dictionary<int, List<string>>());
			values[serieNumber].Add(index, new List<string>());
			place = string.Empty;
			valueName = item.IndexType;
			if (valueName == "Vector_Index_Legend")
			{
				place = "Legend";
			}
			else if (valueName == "Vector_Index_Category")
			{
				place = "Category";
			}
			else if (valueName == "Vector_Index_Values")
			{
				place = "Values";
			}
			// An IndexType matching none of the three names adds an empty string as the place.
			values[serieNumber][index].Add(place);
			parameters = new object[3];
			parameters[0] = key;
			parameters[1] = values;
			parameters[2] = prop;
			// This runs only when '[' appears after the first character. For "Arr[3]", each member
			// of "Arr" is unsubscribed recursively before the new subscription is added.
			if (tagName.IndexOf('[') > 0)
			{
				nodes = ViewerTagManager.GetTagMembers(tagName.Substring(0, tagName.IndexOf("[")));
				for (i = 0; i < nodes.Length; i++)
				{
					node = nodes[i];
					UnsubscribeTagMembers(node);
				}
			}
			eventHandler = engine.CreateEvent(EngEventType.PERIODICAL, TagEventType.UPDATE);
			// The three Config collections share this key, which is how UnsubscribeTag later finds
			// and removes all of them.
			Config.SubscribedChartValues.Add(key, values);
			Config.SubscribedTags.Add(key, prop);
			Config.SubscribedEvents.Add(key, eventHandler);
			// Handler and Info are set before Subscribe, so the event carries the key, the map and
			// the property as its three parameters.
			eventHandler.Handler = this;
			eventHandler.Info = parameters;
			prop.Subscribe(eventHandler, true, false);
		}

		/// <summary>
		/// Detaches the event only if a tag property was stored under the key. The chart-value
		/// entry is removed either way.
		/// </summary>
		private void UnsubscribeTag(String tagName)
		{
			String key;
			ITagProperty sT;
			IEvent e;
			key = TagKey.FormatTagName(tagName);
			sT = null;
			if (Config.SubscribedTags.ContainsKey(key))
			{
				sT = Config.SubscribedTags[key];
				Config.SubscribedTags.Remove(key);
			}
			else if (Config.SubscribedTags.ContainsKey("@" + key))
			{
				sT = Config.SubscribedTags["@" + key];
				Config.SubscribedTags.Remove("@" + key);
			}

			if (sT != null)
			{
				e = null;
				if (Config.SubscribedEvents.ContainsKey(key))
				{
					e = Config.SubscribedEvents[key];
					Config.SubscribedEvents.Remove(key);
				}
				else if (Config.SubscribedEvents.ContainsKey("@" + key))
				{
					e = Config.SubscribedEvents["@" + key];
					Config.SubscribedEvents.Remove("@" + key);
				}
				if (e != null)
				{
					// The call mirrors the one in subscribeRuntimeItem but passes false as the
					// second argument.
					sT.Subscribe(e, false, false);
				}
			}

			if (Config.SubscribedChartValues.ContainsKey(key))
			{
				Config.SubscribedChartValues.Remove(key);
			}
			else if (Config.SubscribedChartValues.ContainsKey("@" + key))
			{
				Config.SubscribedChartValues.Remove("@" + key);
			}
		}

		/// <summary>
		/// This method returns a Chart object
		/// </summary>
		public Chart GetPreviewObject()
		{
			// Because of the 'as' cast, this returns null when the content component is not a
			// Chart.
			return ContentControlComponent as Chart;
		}

		/// <summary>
		/// With no legend items and no series, nothing is done. With items present, the
		/// "LegendItemStyle" application resource is looked up via FindResource, which throws if
		/// the key is missing.
		/// </summary>
		public void SetLegendItemStyle()
		{
			if (_chart.LegendItems.Count == 0)
			{
				if (Config.Series.Count > 0)
				{
					// The thread targets the object-parameter overload, and Start() with no
					// argument passes null.
					new Thread(SetLegendItemStyle1).Start();
				}

				return;
			}

			foreach (LegendItem legendItem in _chart.LegendItems)
			{
				legendItem.Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("LegendItemStyle");
			}
		}

		/// <summary>
		/// Checks every 100 ms. The loop ends once the chart has legend items or there are no
		/// series. While _chart is null it keeps waiting. If the object is disposed first, it
		/// returns without styling anything.
		/// </summary>
		private void SetLegendItemStyle1(object obj)
		{
			while (true)
			{
				if (_chart != null)
				{
					if (_chart.LegendItems.Count != 0 || Config.Series.Count <= 0)
					{
						break;
					}
				}

				if (disposed == true)
				{
					return;
				}

				Thread.Sleep(100);
			}

			// BeginInvoke queues ApplyLegendStyles on the dispatcher instead of running it on this
			// worker thread.
			DispatcherObject.BeginInvoke(new Action(ApplyLegendStyles), new object[0]);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Parameter with chart configuration
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeCategory("Category_Configuration")]
		[ConfigSuite.AttributeHelper.OrderCategory((short)1)]
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GChartConfig")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_GChartConfig")]
		[ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_ChartConfiguration")]
		public GPropChartConfig Config
		{
			// This is the object whose subscription collections the helper methods above read and
			// modify.
			get
			{
				return chartConfig;
			}
			set
			{
				chartConfig = value;
			}
		}

		/// <summary>
		/// Text with the expression of the chart
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeCategory("Category_Configuration")]
		[ConfigSuite.AttributeHelper.OrderCategory((short)2)]
		[ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_ChartTitle")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Title")]
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Title")]
		public GExpr Title
		{
			get
			{
				return titleExpression;
			}
			set
			{
				titleExpression = value;
			}
		}

		/// <summary>
		/// Configuration of the font Title
		/// </summary>
		[ConfigSuite.AttributeHelper.OrderCategory((short)3)]
		[ConfigSuite.AttributeHelper.AttributeCategory("Category_Configuration")]
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_TitleFormat")]
		[ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_TitleFormat")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_TitleFormat")]
		public GFont TitleFormat
		{
			get
			{
				return titleFormat;
			}
			set
			{
				titleFormat = value;
			}
		}

		/// <summary>
		/// Horizontal alignment of the Title
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_TitleHorizontalAlignment")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_TitleHorizontalAlignment")]
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_TitleHorizontalAlignment")]
		[ConfigSuite.AttributeHelper.OrderCategory((short)4)]
		[ConfigSuite.AttributeHelper.AttributeCategory("Category_Configuration")]
		public GPropCombo TitleHorizontalAlignment
		{
			get
			{
				return titleAlignment;
			}
			set
			{
				titleAlignment = value;
			}
		}

		/// <summary>
		/// Configuration of the font of the legend
		/// </summary>
		[ConfigSuite.AttributeHelper.OrderCategory((short)5)]
		[ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_LegendFormat")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_LegendFormat")]
		[ConfigSuite.AttributeHelper.AttributeCategory("Category_Configuration")]
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_LegendFormat")]
		public GFont LegendFormat
		{
			get
			{
				return legendFont;
			}
			set
			{
				legendFont = value;
			}
		}

		/// <summary>
		/// Size of the legend
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeCategory("Category_Configuration")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_LegendSize")]
		[ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_LegendSize")]
		[ConfigSuite.AttributeHelper.OrderCategory((short)6)]
		[ConfigSuite.AttributeHelper.IsChildCategorized(false)]
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_LegendSize")]
		[Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObjectAttribute]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public GSizeLegend LegendSize
		{
			// The legend size and the other properties here store and return their fields
			// directly, with no validation or change notification.
			get
			{
				return legendSize;
			}
			set
			{
				legendSize = value;
			}
		}

		#endregion
	}
}
