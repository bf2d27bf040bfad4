/*
 * Builds one row of a multi-tag viewer and manages its change subscriptions. For each configured
 * item, findItem resolves a tag property by walking a dotted path through a tag manager, tags and
 * vectors, and the result is wrapped and stored under the item's ID. subscribe either registers
 * one change event per wrapped property or undoes every registration it recorded. The row is also
 * its own enumerator over those wrappers, so every enumeration in progress shares one cursor.
 */
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Engine;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System.Linq;

namespace Graphics.Objects
{
	internal class MultiTagViewerRow : INotifyPropertyChanged, IEnumerable<KeyValuePair<Guid, MultiTagViewerRowItemWrapper>>, IEnumerator<KeyValuePair<Guid, MultiTagViewerRowItemWrapper>>, IDisposable
	{
		private int m_nIndex = 0;
		private object m_oTag = null;

		/// <summary>
		/// Records the property and event subscribed for each item ID, so deactivation can
		/// unsubscribe exactly those and repeated activation doesn't subscribe twice.
		/// </summary>
		private Dictionary<Guid, KeyValuePair<ITagProperty,IEvent>> m_events = new Dictionary<Guid, KeyValuePair<ITagProperty, IEvent>>();
		private Dictionary<Guid, MultiTagViewerRowItemWrapper> m_mProps = new Dictionary<Guid, MultiTagViewerRowItemWrapper>();
		private bool m_bIsHandlerRegistered = false;

		private bool m_bHasItemChangedByScript = false;

		/// <summary>
		/// Enumeration cursor into m_mProps; Reset sets it to -1.
		/// </summary>
		private int m_iSelectedIndex;

		public MultiTagViewerRow(IList<MultiTagViewerItem> items, ITypeString oTag, int index, int[] indexes)
		{
			// Index is set before items are added because each wrapper is built with the row's
			// current Index.
			Index = index;
			Tag = oTag;

			addItemsToRow(items, oTag, indexes);
		}

		public MultiTagViewerRow(IList<MultiTagViewerItem> items, ITagProperty[] properties, int index)
		{
			Index = index;

			addItemsToRow(items, properties);
		}

		/// <summary>
		/// Reading a missing key gives null; assigning null removes the key.
		/// </summary>
		public MultiTagViewerRowItemWrapper this[Guid key]
		{
			get
			{
				MultiTagViewerRowItemWrapper wInfo = null;
				m_mProps.TryGetValue(key, out wInfo);
				return wInfo;
			}
			set
			{
				if (value == null)
				{
					m_mProps.Remove(key);
					return;
				}
				m_mProps[key] = value;
			}
		}

		public int Index
		{
			get
			{
				return m_nIndex;
			}
			private set
			{
				m_nIndex = value;
			}
		}

		public ITypeString Tag
		{
			get
			{
				// Stays null for rows built from a property array, since that constructor never
				// sets it.
				return (ITypeString)m_oTag;
			}
			private set
			{
				m_oTag = value;
			}
		}

		public bool IsHandlerRegistered
		{
			get
			{
				return m_bIsHandlerRegistered;
			}
			set
			{
				m_bIsHandlerRegistered = value;
			}
		}

		public bool HasItemChangedByScript
		{
			get
			{
				return m_bHasItemChangedByScript;
			}
			set
			{
				m_bHasItemChangedByScript = value;
			}
		}

		/// <summary>
		/// A found property replaces any wrapper already stored for the same ItemID. Exceptions
		/// whose message is neither "sPath" nor "oTag" are caught without logging.
		/// </summary>
		private void addItemsToRow(IList<MultiTagViewerItem> items, ITypeString oTag, int[] indexes)
		{
			foreach (MultiTagViewerItem item in items)
			{
				try
				{
					//first search the max depth type
					ITagProperty info = findItem(item.Path, oTag, indexes);
					if (info == null)
					{
						//failsafe for constants loaded at runtime:
						//if a constant is not found in the current type, search in its parent type(s)
						//(constants are not inserted hierarchically, so need to search levels up manually)
						for (ITypeString parent = oTag.GetParent(); parent != null && info == null; parent = parent.GetParent())
						{
							info = findItem(item.Path, parent, indexes);
						}
					}

					if (info != null)
					{
						MultiTagViewerRowItemWrapper item_info = new MultiTagViewerRowItemWrapper(item, info, Index);
						this[item.ItemID] = item_info;
					}

					else if (item.IsSubscribed)
					{
						//Info not found but configured for acquisition
						RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.UserScriptTypeWithPath, StringTable.MultiTagViewer_ConfiguredItemNotFound);
					}

				}
				catch (Exception e)
				{
					if (e.Message == "sPath")
						Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.MTV_AddRowErrorPath);
					else if (e.Message == "oTag")
						Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.MTV_AddRowErrorTag);
				}
			}
		}

		/// <summary>
		/// Pairs items and properties by position, and idx advances together with i. If properties
		/// is shorter, the out-of-range exception is caught, and because its message matches
		/// neither case, nothing is logged.
		/// </summary>
		private void addItemsToRow(IList<MultiTagViewerItem> items, ITagProperty[] properties)
		{
		    int idx = 0;
		    for (int i = 0; i < items.Count; i++)
		    {
		        MultiTagViewerItem item = items[i];
		        try
		        {
		            MultiTagViewerRowItemWrapper item_info =
		                new MultiTagViewerRowItemWrapper(item, properties[idx], Index);
		            this[item.ItemID] = item_info;
		        }
		        catch (Exception e)
		        {
		            if (e.Message == "sPath")
		                Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.MTV_AddRowErrorPath);
		            else if (e.Message == "oTag")
		                Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.MTV_AddRowErrorTag);
		        }
		        ++idx;
		    }
		}

		/// <summary>
		/// Recursive resolution. Tag manager: "A.B" looks up A and continues with "B". Plain tag
		/// with segments left: the first segment is dropped and the same tag searched, so only the
		/// last segment names the property. Vector: picks an element and repeats the whole path on
		/// it. Example: "Speed" on a Vector1Dim with indexes {3} takes element 3, recurses with
		/// "Speed.", splits into "Speed" and "", and returns property SPEED.
		/// </summary>
		private ITagProperty findItem(string sPath, object oTag, int[] indexes)
		{
			int pos;
			string sFirst;
			string sRest;
			object goTag;

			// The exception message is the parameter name, which addItemsToRow matches to choose
			// its warning. A single-segment path on a tag manager ends here with "sPath".
			if (oTag == null)
				throw new ArgumentException("oTag");

			if (string.IsNullOrEmpty(sPath))
				throw new ArgumentException("sPath");

			pos = sPath.IndexOf('.');
			if (pos >= 0)
			{
				sFirst = sPath.Substring(0, pos);
				sRest = sPath.Substring(pos + 1);
			}
			else
			{
				sFirst = sPath;
				sRest = "";
			}

			if (oTag is TagManager)
			{
				goTag = ((TagManager)oTag).Get(sFirst);
				return findItem(sRest, goTag, indexes);
			}

			if (!(oTag is AbstractVector))
			{
				ITag tag = oTag as ITag;
				if (!string.IsNullOrEmpty(sRest))
					return findItem(sRest, oTag, null);

				// Property names are looked up upper-cased; a result that isn't an ITagProperty
				// yields null.
				goTag = tag.GetProperty(tag.GetPropertyIndex(sFirst.ToUpper()));
				if (goTag is ITagProperty)
					return (ITagProperty)goTag;
				return null;
			}

			goTag = null;
			if (indexes == null)
			{
				// Without indexes, a sample element stands for all elements; with indexes, a
				// vector of another shape leaves goTag null, and the next call throws "oTag".
				goTag = ((AbstractVector)oTag).getSample();
			}
			else if (oTag is Vector1Dim)
			{
				goTag = ((Vector1Dim)oTag)[indexes[0]];
			}
			else if (oTag is Vector2Dim)
			{
				goTag = ((Vector2Dim)oTag)[indexes[0], indexes[1]];
			}
			else if (oTag is Vector3Dim)
			{
				goTag = ((Vector3Dim)oTag)[indexes[0], indexes[1], indexes[2]];
			}

			return findItem(sFirst + "." + sRest, goTag, indexes);
		}

		public void subscribe(IEngine eng, bool activate)
		{
			subscribe(eng, activate, true);
		}

		/// <summary>
		/// Wrappers without a property or with an empty internal path are skipped. The wrapper is
		/// the event handler, and its own Subscribe runs on each activation even when the event
		/// already exists. Deactivation clears m_events, and bPropsAlso decides whether wrappers
		/// are deactivated too.
		/// </summary>
		public void subscribe(IEngine eng, bool activate, bool bPropsAlso)
		{
			if (activate)
			{
				foreach (var item in m_mProps)
				{
					if (item.Value == null || item.Value.Prop == null)
						continue;
					if (string.IsNullOrEmpty(item.Value.MultiTagItem.InternalPath))
						continue;

					if (!m_events.ContainsKey(item.Key))
					{
						IEvent m_Event = eng.CreateEvent(EngEventType.MT_EXECUTION, TagEventType.CHANGED_VALUE);
						m_Event.Info = item.Value.MultiTagItem.InternalPath;
						m_Event.Id = (int)item.Value.Prop.Index;
						m_Event.Handler = item.Value;
						item.Value.Prop.Subscribe(m_Event, true, false);
						m_events.Add(item.Key, new KeyValuePair<ITagProperty, IEvent>(item.Value.Prop, m_Event));
					}
					item.Value.Subscribe(eng, activate);
				}
				return;
			}

			foreach (var info in m_events)
			{
				info.Value.Key.Subscribe(info.Value.Value, false, false);
			}
			m_events.Clear();

			if (bPropsAlso)
			{
				foreach (var item in m_mProps)
				{
					item.Value.Subscribe(eng, false);
				}
			}
		}

		public void RefreshIndex(int newIndex)
		{
			// Index is assigned inside the loop, so a row without wrappers keeps its old Index.
			foreach (var item in m_mProps.Values)
			{
				Index = newIndex;
				item.RefreshIndex(newIndex);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void setChanged(string prop)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}

		public void Dispose()
		{
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}

		/// <summary>
		/// After Reset with three wrappers, calls give 0, 1, 2 and then false.
		/// </summary>
		public bool MoveNext()
		{
			if (m_iSelectedIndex < m_mProps.Count - 1)
			{
				m_iSelectedIndex++;
				return true;
			}
			return false;
		}

		public void Reset()
		{
			m_iSelectedIndex = -1;
		}

		public IEnumerator<KeyValuePair<Guid, MultiTagViewerRowItemWrapper>> GetEnumerator()
		{
			Reset();
			return this;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			Reset();
			return this;
		}

		/// <summary>
		/// If selected index is -1 recude it to 0, otherwise
		/// just return the item at index selected index
		/// </summary>
		public KeyValuePair<Guid, MultiTagViewerRowItemWrapper> Current
		{
			get
			{
				// ElementAt walks the dictionary in its own order on every call and throws when
				// the row has no wrappers.
				if (m_iSelectedIndex == -1)
					return m_mProps.ElementAt(0);
				else
					return m_mProps.ElementAt(m_iSelectedIndex);
			}
		}
	}
}
