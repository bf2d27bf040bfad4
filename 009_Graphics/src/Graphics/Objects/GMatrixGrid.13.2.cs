#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using Kernel.Engine;
using System.Windows;
using Tag = Kernel.Tag;
using Kernel.Logic;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
	public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
	{

#if false // repeat of GMatrixGrid.13.cs
		public override void Subscribe(IEngine e, bool activate)
		{
			EngineUpdateHandler handler = new EngineUpdateHandler();
			handler.owner = this;
			handler.engine = e;
			handler.updateFlag = activate;

			// The map is created lazily because deactivation can run before any activation, and
			// every lookup below depends on it.
			if (subscriptions == null)
			{
				subscriptions = new Dictionary<ITagProperty, IEvent>();
			}

			// The base subscription is handled first; each expression after it is touched only
			// when it actually has a logical expression.
			base.Subscribe(handler.engine, handler.updateFlag);

			if (depthIndex.LogicalExpr != null)
			{
				SubscribeExpression(handler.engine, depthIndex, handler.updateFlag);
				// When activating, the derived state is recomputed right away so the grid reflects
				// current values before any change event arrives.
				if (handler.updateFlag)
				{
					RefreshTagSize();
				}
			}

			if (columnIndex.LogicalExpr != null)
			{
				SubscribeExpression(handler.engine, columnIndex, handler.updateFlag);
				if (handler.updateFlag)
				{
					SelectCellsFromIndexes();
				}
			}

			if (rowIndex.LogicalExpr != null)
			{
				SubscribeExpression(handler.engine, rowIndex, handler.updateFlag);
				if (handler.updateFlag)
				{
					ApplySelectionFromIndexes();
				}
			}

			if (selectedValue.LogicalExpr != null)
			{
				SubscribeExpression(handler.engine, selectedValue, handler.updateFlag);
				if (handler.updateFlag)
				{
					DeferSelectedValueUpdate();
				}
			}

			// On deactivation the main tag's event is taken from the subscriptions map, so the
			// unsubscribe reuses the same event object that was registered.
			if (!handler.updateFlag && tagProperty != null && subscriptions.ContainsKey(tagProperty))
			{
				IEvent tagEvent = subscriptions[tagProperty];
				tagProperty.Subscribe(tagEvent, false, false);
				subscriptions.Remove(tagProperty);
			}

			if (handler.updateFlag)
			{
				// Activation finishes on the dispatcher through handler.RunEngineUpdate and
				// returns here, so only deactivation reaches SubscribeTags directly below.
				DispatcherObject.BeginInvoke(new Action(handler.RunEngineUpdate), Array.Empty<object>());
				return;
			}

			SubscribeTags(handler.engine, handler.updateFlag);
		}
#endif

		/// <summary>
		/// Cells whose third element is a CellBinding are (un)subscribed. A tag key also
		/// (un)subscribes the sibling property with the same name and kind 4.
		/// </summary>
		private void SubscribeTags(IEngine engine, bool activate)
		{
			// After disposal or before the grid exists there is nothing to touch, so this returns
			// without doing anything.
			if (disposed)
			{
				return;
			}

			if (dataGrid == null)
			{
				return;
			}

			foreach (object row in dataGrid.Items)
			{
				foreach (object current in (row as CellHelper).List)
				{
					if (!(current is object[]))
					{
						continue;
					}

					object[] array = (object[])current;
					if (array.Length <= 2)
					{
						continue;
					}

					if (array[2] == null)
					{
						continue;
					}

					CellBinding binding = (CellBinding)array[2];
					ITagProperty cellTagProperty = binding.TagProperty;
					TagKey tagKey = cellTagProperty.Tag as TagKey;
					if (tagKey != null)
					{
						ITagProperty sizeTagProperty = ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, 4), false);
						if (sizeTagProperty != null)
						{
							if (activate)
							{
								IEvent sizeEvent = engine.CreateEvent(EngEventType.Logging, TagEventType.Asynchronous);
								// The event Id comes from the cell array's hash, and Info carries
								// the binding, so a change can be traced back to its cell.
								sizeEvent.Id = current.GetHashCode();
								sizeEvent.Info = binding;
								sizeEvent.Handler = this;
								sizeTagProperty.Subscribe(sizeEvent, activate, false);
								// A property shared by several cells is subscribed once per cell;
								// the first event is stored in the map and the others in the
								// extra list, so deactivation releases all of them.
								if (!subscriptions.ContainsKey(sizeTagProperty))
								{
									subscriptions.Add(sizeTagProperty, sizeEvent);
								}
								else
								{
									extraSubscriptions.Add(new KeyValuePair<ITagProperty, IEvent>(sizeTagProperty, sizeEvent));
								}
							}
							else if (subscriptions.ContainsKey(sizeTagProperty))
							{
								sizeTagProperty.Subscribe(subscriptions[sizeTagProperty], activate, false);
								subscriptions.Remove(sizeTagProperty);
								ReleaseExtraSubscriptions(sizeTagProperty);
							}
						}
					}

					if (activate)
					{
						IEvent cellEvent = engine.CreateEvent(EngEventType.Logging, TagEventType.Asynchronous);
						cellEvent.Id = current.GetHashCode();
						cellEvent.Info = binding;
						cellEvent.Handler = this;
						cellTagProperty.Subscribe(cellEvent, activate, false);
						if (!subscriptions.ContainsKey(cellTagProperty))
						{
							subscriptions.Add(cellTagProperty, cellEvent);
						}
						else
						{
							extraSubscriptions.Add(new KeyValuePair<ITagProperty, IEvent>(cellTagProperty, cellEvent));
						}
					}
					else if (subscriptions.ContainsKey(cellTagProperty))
					{
						cellTagProperty.Subscribe(subscriptions[cellTagProperty], activate, false);
						subscriptions.Remove(cellTagProperty);
						ReleaseExtraSubscriptions(cellTagProperty);
					}
				}
			}
		}

		private readonly List<KeyValuePair<ITagProperty, IEvent>> extraSubscriptions = new List<KeyValuePair<ITagProperty, IEvent>>();

		private void ReleaseExtraSubscriptions(ITagProperty property)
		{
			foreach (KeyValuePair<ITagProperty, IEvent> extra in extraSubscriptions.Where(s => s.Key.Equals(property)).ToList())
			{
				property.Subscribe(extra.Value, false, false);
			}
			extraSubscriptions.RemoveAll(s => s.Key.Equals(property));
		}

#if false // repeat of GMatrixGrid.13.cs
		/// <summary>
		/// Tag names are read from the expression source with its '@' markers trimmed, and each
		/// resolved property is then (un)subscribed.
		/// </summary>
		private void SubscribeExpression(IEngine engine, GExpr expression, bool activate)
		{
			using Dictionary<TagKey, ITagProperty>.Enumerator enumerator =
				ViewerTagManager.GetTagsProperties(ViewerTagManager
						.GetTagValues(((ILogicalUnit)expression.LogicalExpr).SourceCode
							.Trim('@'), "").ToList())
					.GetEnumerator();
			while (enumerator.MoveNext())
			{
				KeyValuePair<TagKey, ITagProperty> current = enumerator.Current;
				if (activate)
				{
					IEvent eventRaised = engine.CreateEvent(EngEventType.Logging, TagEventType.Asynchronous);
					eventRaised.Id = expression.GetHashCode();
					eventRaised.Info = expression;
					eventRaised.Handler = (IEventHandler)this;
					current.Value.Subscribe(eventRaised, activate, false);
					if (!subscriptions.ContainsKey(current.Value))
					{
						subscriptions.Add(current.Value, eventRaised);
					}
					else
					{
						extraSubscriptions.Add(new KeyValuePair<ITagProperty, IEvent>(current.Value, eventRaised));
					}
				}
				else if (subscriptions.ContainsKey(current.Value))
				{
					current.Value.Subscribe(subscriptions[current.Value], activate, false);
					subscriptions.Remove(current.Value);
					ReleaseExtraSubscriptions(current.Value);
				}
			}
		}

		public override string getIndex()
		{
			return "matrix-grid";
		}

		public System.Windows.FrameworkElement GetPreviewObject()
		{
			// The Component getter is read only for its side effect, which is expected to leave
			// dataGrid in place before it is returned.
			_ = Component;
			return dataGrid;
		}

		public void First()
		{
			RebuildGrid(0, true);
		}

		public void Before()
		{
			// No bounds are checked here; RebuildGrid receives currentDepth minus or plus one as
			// it stands.
			RebuildGrid(currentDepth - 1, true);
		}

		public void Next()
		{
			RebuildGrid(currentDepth + 1, true);
		}
#endif
	}
}
#pragma warning restore CA1416
