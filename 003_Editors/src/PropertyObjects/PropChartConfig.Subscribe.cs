/*
 * Keeps a chart property's tag subscriptions in step with an engine. With activate true, Subscribe
 * runs the base subscription, then subscribes tags for the historical start and end dates, each
 * vector index item and each pending entry in m_dTagsToSubscribe. Each subscribed tag has one
 * event in m_dSubscribedEvents and one property in m_dSubscribedTags, both keyed by the formatted
 * tag name. With activate false, every stored pair is unsubscribed and both maps are emptied.
 * SendEvents asks each stored property to send its events.
 */
using Kernel.Tag;
using System.Collections.Generic;

using System;
using ServiceCommonTypes.Tags;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using System.Windows;

namespace Editors.PropertyObjects
{
	public partial class PropChartConfig : AbstractPropertyContainer, IScreenTagProperty
	{	
		// Method to subscribe vector and other data to the tag manager
		public virtual void Subscribe(IEngine eng, bool activate, IEventHandler evHandler)
		{
			// base method uses m_dTagsToSubscribe property
			base.Subscribe(eng, activate);

			if (activate)
			{
				// Created only once, so subscriptions from earlier calls stay in the map and the
				// ContainsKey and Add calls below always have a map to use.
				if (m_dSubscribedEvents == null) m_dSubscribedEvents = new Dictionary<string, IEvent>();

				if (HistoricalData.Value)
				{
					// For each active historical configuration, add them to the list to subscribe
					if (HistoricalDataDates.IndexCBStart == 1)
					{
						// A tag is read for the start date only when the start selector index is
						// 1.
						string strTagName = HistoricalDataDates.TagNameStartDate;
						if (strTagName != null && strTagName.StartsWith('#'))
						{
							// Names beginning with '#' are resolved through GetScreenTag, and a
							// null or empty result skips the subscription.
							strTagName = GetScreenTag(strTagName, false);
						}

						if (!string.IsNullOrEmpty(strTagName))
						{
							if (strTagName.StartsWith('@'))
							{
								// A leading '@' is removed before subscribing, so "@Level" is
								// subscribed as "Level".
								strTagName = strTagName.Substring(1);
							}

							SubscribeTag(eng, activate, evHandler, strTagName);
						}
					}

					// The end date follows the same steps as the start date, with its own selector
					// index and tag name.
					if (HistoricalDataDates.IndexCBEnd == 1)
					{
						string strTagName = HistoricalDataDates.TagNameEndDate;
						if (strTagName != null && strTagName.StartsWith('#'))
						{
							strTagName = GetScreenTag(strTagName, false);
						}

						if (!string.IsNullOrEmpty(strTagName))
						{
							if (strTagName.StartsWith('@'))
							{
								strTagName = strTagName.Substring(1);
							}

							SubscribeTag(eng, activate, evHandler, strTagName);
						}
					}
				}

				if (vectorIndexValue != null)
				{
					// For each index defined, add them to the list to subscribe
					foreach (ChartVectorIndexItem item in vectorIndexValue)
					{
						string strTagName = TagKey.FormatTagName(item.TagIndex);

						IEvent ev = eng.CreateEvent(EngEventType.HANDLE, TagEventType.PROPERTIESCHANGED);
						// Info carries the tag name, the index type and the item itself, so the
						// handler can tell which vector index changed.
						ev.Info = new object[] { strTagName, item.IndexType, item };
						ev.Handler = evHandler;

						// Store the tag events
						if (!m_dSubscribedEvents.ContainsKey(strTagName))
						{
							m_dSubscribedEvents.Add(strTagName, ev);
						}

						// Store the tag name
						if (!m_dSubscribedTags.ContainsKey(strTagName))
						{
							m_dSubscribedTags.Add(strTagName, item.PropToSubscribe);
						}

						// If the name was already stored, the earlier event and property are kept
						// and subscribed again, and the event created above is not used.
						m_dSubscribedTags[strTagName].Subscribe(m_dSubscribedEvents[strTagName], activate, false);
					}
				}

				if (m_dTagsToSubscribe == null)
				{
					// Returning here also skips the Clear call at the end of this branch.
					return;
				}

				// Create and subscribe events
				foreach (var pair in m_dTagsToSubscribe)
				{
					// Release a previous subscription of the same tag
					if (m_dSubscribedTags.ContainsKey(pair.Key))
					{
						// Any existing subscription under this key is released before it is
						// possibly created again below.
						if (m_dSubscribedEvents.ContainsKey(pair.Key))
						{
							m_dSubscribedTags[pair.Key].Subscribe(m_dSubscribedEvents[pair.Key], false, false);
							m_dSubscribedEvents.Remove(pair.Key);
						}

						m_dSubscribedTags.Remove(pair.Key);
					}

					// A null property leaves the tag removed, with nothing subscribed in its
					// place.
					if (pair.Value == null)
						continue;

					string strTagName = TagKey.FormatTagName(pair.Key);

					// Look for the category of the tag
					object category = null;
					// Dynamic column tags take precedence over chart values, and a tag found in
					// neither set is skipped without being stored.
					if (tagNamesToSubscribe.Contains(strTagName))
					{
						category = COLUMN_CATEGORY_DYNAMIC_TYPE;
					}
					else if (subscribedChartValues.ContainsKey(strTagName))
					{
						category = subscribedChartValues[strTagName];
					}

					if (category == null)
						continue;

					IEvent ev = eng.CreateEvent(EngEventType.HANDLE, TagEventType.PROPERTIESCHANGED);
					ev.Info = new object[] { strTagName, category, pair.Value };
					ev.Handler = evHandler;

					// Store the tag events
					if (!m_dSubscribedEvents.ContainsKey(strTagName))
					{
						m_dSubscribedEvents.Add(strTagName, ev);
					}

					// Store the tag name
					if (!m_dSubscribedTags.ContainsKey(strTagName))
					{
						m_dSubscribedTags.Add(strTagName, pair.Value);
					}

					m_dSubscribedTags[strTagName].Subscribe(m_dSubscribedEvents[strTagName], activate, false);
				}

				// Emptied so that the next call only processes tags queued after this one.
				m_dTagsToSubscribe.Clear();
			}
			else
			{
				// Without both maps there is nothing to unsubscribe.
				if (m_dSubscribedTags == null || m_dSubscribedEvents == null)
				{
					return;
				}

				foreach (var pair in m_dSubscribedTags)
				{
					if (m_dSubscribedEvents.ContainsKey(pair.Key))
					{
						// Each stored event is unsubscribed from its own property before both maps
						// are cleared.
						pair.Value.Subscribe(m_dSubscribedEvents[pair.Key], false, false);
						m_dSubscribedEvents.Remove(pair.Key);
					}
				}

				m_dSubscribedTags.Clear();
				m_dSubscribedEvents.Clear();
			}
		}

		#region Scripting

		/// <summary>
		/// Unlike the other events, this one gets no Info and has Id set to 1. It relies on
		/// m_dSubscribedEvents already existing, which Subscribe ensures before calling it.
		/// </summary>
		public void SubscribeTag(IEngine eng, bool activate, IEventHandler evHandler, string tagName)
		{
			// Clean up tag name
			string strTagName = TagKey.FormatTagName(tagName);
			IEvent ev;
			ITagProperty prop;

			// Get the tag property
			try
			{
				prop = ViewerTagManager.GetTagProperty(strTagName, false);
			
				if (prop == null)
				{
					return;
				}

				// Create the tag event
				ev = eng.CreateEvent(EngEventType.HANDLE, TagEventType.PROPERTIESCHANGED);
				
				// Subscribe the event to the handler
				ev.Handler = evHandler;
				ev.Id = 1;

				// Store the tag event
				if (!m_dSubscribedEvents.ContainsKey(strTagName))
				{
					m_dSubscribedEvents.Add(strTagName, ev);
				}

				// Store the tag name
				if (!m_dSubscribedTags.ContainsKey(strTagName))
				{
					m_dSubscribedTags.Add(strTagName, prop);
				}

				m_dSubscribedTags[strTagName].Subscribe(m_dSubscribedEvents[strTagName], activate, false);
			}
			catch (Kernel.Exceptions.TagPropertyNotFoundException )
			{
				// A tag the manager cannot find is ignored, just as a null property is.
				return;
			}
		}

		#endregion

		public void SendEvents()
		{
			foreach (var pair in m_dSubscribedTags)
			{
				// Goes through every currently subscribed property, whichever path stored it.
				pair.Value.SendEvents();
			}
		}

	}
}
