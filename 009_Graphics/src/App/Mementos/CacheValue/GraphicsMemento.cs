/*
 * Undo/redo mementos for graphic objects. Each one stores a position in the shared object list, an
 * optional child name and a saved piece of state. Restore finds the target object and builds a new
 * memento of the same type from the object's current state. It then writes the saved state back
 * and returns the new memento as the inverse step, so undo and redo alternate between the two
 * states. Most writes are made while the target's InUndoRedo flag is raised and are followed by
 * clearing it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WPFHelpers;
using Memento;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Dialogs.Controls;
using System.Windows.Media;

namespace App.Mementos.CacheValue
{
	#region CachedPropertyMemento

	/// <summary>
	/// Restores the cached property value of a GGroupScreen. If the resolved object is not a
	/// GGroupScreen, the cast in Restore throws.
	/// </summary>
	internal class CachedPropertyMemento : GraphicsMemento
	{
		private readonly int objIndex;
		private readonly object oldCache;
		/// <summary>
		/// Name of a child inside a grouping. It stays null when the two-argument constructor is
		/// used, so Restore then works on the list entry itself.
		/// </summary>
		private readonly object parentGrouping;

		public CachedPropertyMemento(int objIndex, GPropCache oldCache)
		{
			this.objIndex = objIndex;
			this.oldCache = oldCache;
		}

		public CachedPropertyMemento(int objIndex, string parentGrouping, GPropCache oldCache)
		{
			this.objIndex = objIndex;
			this.oldCache = oldCache;
			this.parentGrouping = parentGrouping;
		}

		public override IMemento<List<object>> Restore(List<object> objects)
		{
			var obj = (IGraphicObject)objects[objIndex];
			// The child lookup runs only when the list entry is a GGrouping and a non-empty name
			// was stored; otherwise the entry itself is the target.
			if (obj is GGrouping && !string.IsNullOrEmpty((string)parentGrouping))
			{
				obj = ((GGrouping)obj).FindChildByName((string)parentGrouping);
			}

			var cache = ((GGroupScreen)obj).Cache;
			// The inverse is built from cache.Clone() before SetValue runs, so it records the
			// value about to be replaced.
			var memento = new CachedPropertyMemento(objIndex, (string)parentGrouping, cache.Clone() as GPropCache);
			// The flag is raised only for the duration of SetValue and is lowered straight after
			// it.
			cache.InUndoRedo = true;
			cache.SetValue(oldCache, "");
			cache.InUndoRedo = false;
			return memento;
		}
	}

	#endregion CachedPropertyMemento
}

namespace App.Mementos.ControlConfig
{
	#region ControlConfigMemento

	/// <summary>
	/// Restores a .NET control's configuration, made up of its method, property and event entries,
	/// by replacing all three lists.
	/// </summary>
	internal class ControlConfigMemento : GraphicsMemento
	{
		private readonly int index;
		private readonly object parentGrouping;
		private readonly List<MethodsConfiguration> methods = new List<MethodsConfiguration>();
		private readonly List<PropertiesConfiguration> properties = new List<PropertiesConfiguration>();
		private readonly List<EventsConfiguration> events = new List<EventsConfiguration>();
		/// <summary>
		/// Both constructors copy the item references into the memento's own lists. Later Clear
		/// calls on the control's live lists therefore leave the saved entries intact.
		/// </summary>
		public ControlConfigMemento(int index, List<MethodsConfiguration> methods, List<PropertiesConfiguration> properties, List<EventsConfiguration> events)
		{
			this.index = index;
			foreach (var item in methods)
			{
				this.methods.Add(item);
			}
			foreach (var item in properties)
			{
				this.properties.Add(item);
			}
			foreach (var item in events)
			{
				this.events.Add(item);
			}
		}

		public ControlConfigMemento(int index, string parentGrouping, List<MethodsConfiguration> methods, List<PropertiesConfiguration> properties, List<EventsConfiguration> events)
		{
			this.index = index;
			foreach (var item in methods)
			{
				this.methods.Add(item);
			}
			foreach (var item in properties)
			{
				this.properties.Add(item);
			}
			foreach (var item in events)
			{
				this.events.Add(item);
			}
			this.parentGrouping = parentGrouping;
		}

		public override IMemento<List<object>> Restore(List<object> objects)
		{
			var graph = (IGraphicObject)objects[index];
			if (graph is GGrouping && !string.IsNullOrEmpty((string)parentGrouping))
			{
				graph = ((GGrouping)graph).FindChildByName((string)parentGrouping);
			}

			var conf = ((GNetControl)graph).Config;

			IMemento<List<object>> memento;
			// An empty name and a null name are treated alike. The constructor without a name
			// leaves the field null, and Restore never looks up a child in either case.
			if (string.IsNullOrEmpty((string)parentGrouping))
			{
				// The inverse copies the current entries here, before the Clear calls below. If it
				// only kept references to conf's lists, Clear would empty the inverse as well.
				memento = new ControlConfigMemento(index, conf.ControlMethods, conf.ControlProperties, conf.ControlEvents);
			}
			else
			{
				memento = new ControlConfigMemento(index, ((string)parentGrouping), conf.ControlMethods, conf.ControlProperties, conf.ControlEvents);
			}

			((GNetControl)graph).Config.ControlMethods.Clear();
			((GNetControl)graph).Config.ControlProperties.Clear();
			((GNetControl)graph).Config.ControlEvents.Clear();
			foreach (var item in methods)
			{
				((GNetControl)graph).Config.ControlMethods.Add(item);
			}
			foreach (var item in properties)
			{
				((GNetControl)graph).Config.ControlProperties.Add(item);
			}
			foreach (var item in events)
			{
				((GNetControl)graph).Config.ControlEvents.Add(item);
			}

			return memento;
		}
	}

	#endregion ControlConfigMemento
}

namespace App.Mementos.ZOrder
{
	#region ZOrderMemento

	/// <summary>
	/// Moves an object from currentIndex to targetIndex and mirrors the move on the view's canvas
	/// and in the parent document's item order.
	/// </summary>
	internal class ZOrderMemento : GraphicsMemento
	{
		private readonly int documentIndex;
		private readonly int targetIndex;
		private readonly int currentIndex;
		private readonly object parentGrouping;

		public ZOrderMemento(int targetIndex, int currentIndex, int documentIndex)
		{
			this.targetIndex = targetIndex;
			this.currentIndex = currentIndex;
			this.documentIndex = documentIndex;
		}

		public ZOrderMemento(int targetIndex, int currentIndex, int documentIndex, string parentGrouping)
		{
			this.targetIndex = targetIndex;
			this.currentIndex = currentIndex;
			this.documentIndex = documentIndex;
			this.parentGrouping = parentGrouping;
		}

		public override IMemento<List<object>> Restore(List<object> objects)
		{
			// A null entry returns null, so no inverse step is produced. An index outside the list
			// throws instead.
			var graph = (IGraphicObject)objects[currentIndex];
			if (graph == null)
			{
				return null;
			}

			if (graph is GGrouping && !string.IsNullOrEmpty((string)parentGrouping))
			{
				graph = ((GGrouping)graph).FindChildByName((string)parentGrouping);
			}

			var view = WPFHelper.GetVisualParent<GView>(graph.Component);
			var document = ((AbstractGObject)graph).ParentDocument;
			// The object's document position before the move is recorded so that the inverse can
			// return it there.
			var oldDocumentIndex = document.Items.IndexOf(graph);
			// The inverse swaps the two list indices. A move from 1 to 3 is undone by a move from
			// 3 to 1 that also targets oldDocumentIndex.
			IMemento<List<object>> memento = new ZOrderMemento(currentIndex, targetIndex, oldDocumentIndex, (string)parentGrouping);
			// RemoveAt runs before Insert, so targetIndex applies to the shortened list. For
			// [A,B,C,D] with current 1 and target 3, removing B gives [A,C,D] and inserting gives
			// [A,C,D,B]. The inverse removes at 3 and inserts at 1, giving [A,B,C,D] again.
			objects.RemoveAt(currentIndex);
			objects.Insert(targetIndex, graph);
			if (view != null)
			{
				view.topCanvas.Children.Remove(graph.Component);
				// The canvas position used is one less than the list index.
				view.topCanvas.Children.Insert(targetIndex - 1, graph.Component);
			}

			// MoveItemBy takes a relative offset. With a stored index of 4 and a current index of
			// 1, the item moves by 3.
			document.MoveItemBy(graph, documentIndex - oldDocumentIndex);
			(graph as AbstractGObject).RefreshZIndex();
			// When exactly one object is selected, its z-index is refreshed as well.
			if (view != null && view.SelectedObjects.Count == 1)
			{
				view.SelectedObjects[0].RefreshZIndex();
			}

			return memento;
		}
	}

	#endregion ZOrderMemento
}

namespace App.Mementos.Geometry
{
	#region SizeMemento

	/// <summary>
	/// Restores an object's height and width.
	/// </summary>
	internal class SizeMemento : GraphicsMemento
	{
		private readonly int objIndex;
		private readonly double oldHeight;
		private readonly double oldWidth;
		private readonly object parentGrouping;

		public SizeMemento(int objIndex, double oldHeight, double oldWidth)
		{
			this.objIndex = objIndex;
			this.oldHeight = oldHeight;
			this.oldWidth = oldWidth;
		}

		public SizeMemento(int objIndex, string parentGrouping, double oldHeight, double oldWidth)
		{
			this.objIndex = objIndex;
			this.oldHeight = oldHeight;
			this.oldWidth = oldWidth;
			this.parentGrouping = parentGrouping;
		}

		public override IMemento<List<object>> Restore(List<object> objects)
		{
			var obj = (IGraphicObject)objects[objIndex];
			if (obj is GGrouping && !string.IsNullOrEmpty((string)parentGrouping))
			{
				obj = ((GGrouping)obj).FindChildByName((string)parentGrouping);
			}

			// The inverse reads the current size from _Height and _Width before any value is
			// written.
			var memento = new SizeMemento(objIndex, (string)parentGrouping, obj.Size._Height, obj.Size._Width);
			// The flags on all four location and size values are raised, although only height and
			// width are written. They are all lowered again afterwards.
			obj.Location.Top.InUndoRedo = true;
			obj.Location.Left.InUndoRedo = true;
			obj.Size.Width.InUndoRedo = true;
			obj.Size.Height.InUndoRedo = true;
			// For objects of type AbstractGObjectWithPoints the size is left unchanged, but the
			// inverse is still returned so that undo and redo stay paired.
			if (!(obj is AbstractGObjectWithPoints))
			{
				obj.Size.Height.Value = oldHeight;
				obj.Size.Width.Value = oldWidth;
			}

			obj.Location.Top.InUndoRedo = false;
			obj.Location.Left.InUndoRedo = false;
			obj.Size.Width.InUndoRedo = false;
			obj.Size.Height.InUndoRedo = false;
			return memento;
		}
	}

	#endregion SizeMemento
}

namespace App.Mementos.Expression
{
	#region ExpressionMemento

	/// <summary>
	/// Restores the text of an object's GExpr expression.
	/// </summary>
	internal class ExpressionMemento : GraphicsMemento
	{
		private readonly int objIndex;
		private readonly object oldValue;
		private readonly object parentGrouping;

		public ExpressionMemento(int objIndex, string oldValue, string parentGrouping = null)
		{
			this.objIndex = objIndex;
			this.oldValue = oldValue;
			this.parentGrouping = parentGrouping;
		}

		public override IMemento<List<object>> Restore(List<object> objects)
		{
			var graph = (IGraphicObject)objects[objIndex];
			var gg = graph as GGrouping;
			if (gg != null && !string.IsNullOrEmpty((string)parentGrouping))
			{
				graph = gg.FindChildByName((string)parentGrouping);
			}

			if (graph == null)
			{
				return null;
			}

			// Reflection finds a public property named Expression of type GExpr. If the type has
			// no such property or its value is null, Restore returns null and records no inverse.
			var pi = graph.GetType().GetProperty("Expression", typeof(GExpr));
			GExpr expr;
			if (pi == null || (expr = pi.GetValue(graph) as GExpr) == null)
			{
				return null;
			}

			expr.InUndoRedo = true;
			// The current text is captured before oldValue is written, so the inverse holds the
			// text being replaced.
			var memento = new ExpressionMemento(objIndex, expr.Expression, (string)parentGrouping);
			expr.Expression = (string)oldValue;
			expr.InUndoRedo = false;
			return memento;
		}
	}

	#endregion ExpressionMemento
}

namespace App.Mementos.Font
{
	#region Font

	/// <summary>
	/// Restores five font settings of an object: family, size, style, weight and text decorations.
	/// </summary>
	internal class FontMemento : GraphicsMemento
	{
		private readonly int objIndex;
		private readonly int oldWeight;
		private readonly double oldSize;
		/// <summary>
		/// These object fields hold strings and are cast back to string when Restore writes them.
		/// </summary>
		private readonly object oldFamily;
		private readonly object oldStyle;
		private readonly object oldTextDecorations;
		private readonly object parentGrouping;

		public FontMemento(int objIndex, string oldFamily, double oldSize, string oldStyle, int oldWeight, string oldTextDecorations, string parentGrouping = null)
		{
			this.objIndex = objIndex;
			this.oldFamily = oldFamily;
			this.oldSize = oldSize;
			this.oldStyle = oldStyle;
			this.oldWeight = oldWeight;
			this.oldTextDecorations = oldTextDecorations;
			this.parentGrouping = parentGrouping;
		}

		/// <summary>
		/// Takes a snapshot of a live GFont. Restore uses it to capture the current font as the
		/// inverse.
		/// </summary>
		public FontMemento(int objIndex, GFont gFont, string parentGrouping = null)
		{
			this.objIndex = objIndex;
			oldFamily = gFont.Family;
			oldSize = gFont.Size;
			oldStyle = gFont.Style;
			oldWeight = gFont.Weight;
			oldTextDecorations = gFont.TextDecorations;
			this.parentGrouping = parentGrouping;
		}

		public override IMemento<List<object>> Restore(List<object> objects)
		{
			var graph = (IGraphicObject)objects[objIndex];
			var gg = graph as GGrouping;
			if (gg != null && !string.IsNullOrEmpty((string)parentGrouping))
			{
				graph = gg.FindChildByName((string)parentGrouping);
			}

			if (graph == null)
			{
				return null;
			}

			// The font is looked up through a public property named Format of type GFont. If it is
			// absent or null, Restore returns null.
			var pi = graph.GetType().GetProperty("Format", typeof(GFont));
			GFont font;
			if (pi == null || (font = pi.GetValue(graph) as GFont) == null)
			{
				return null;
			}

			font.InUndoRedo = true;
			// The snapshot is taken before any of the five values below is overwritten.
			var memento = new FontMemento(objIndex, font, (string)parentGrouping);
			font.Family = (string)oldFamily;
			font.Size = oldSize;
			font.Style = (string)oldStyle;
			font.Weight = oldWeight;
			font.TextDecorations = (string)oldTextDecorations;
			font.InUndoRedo = false;

			return memento;
		}
	}

	#endregion Font
}

namespace App.Mementos.CornerRadius
{
	#region GCornerRadius

	/// <summary>
	/// Restores the value held by an object's GCornerRadius.
	/// </summary>
	internal class CornerRadiusMemento : GraphicsMemento
	{
		private readonly object parentGrouping;
		private readonly double cornerRadius;
		private readonly int objIndex;
		public CornerRadiusMemento(int objIndex, double cornerRadius, string parentGrouping = null)
		{
			this.objIndex = objIndex;
			this.cornerRadius = cornerRadius;
			this.parentGrouping = parentGrouping;
		}

		public override IMemento<List<object>> Restore(List<object> objects)
		{
			var graph = (IGraphicObject)objects[objIndex];
			var gg = graph as GGrouping;
			if (gg != null && !string.IsNullOrEmpty((string)parentGrouping))
			{
				graph = gg.FindChildByName((string)parentGrouping);
			}

			if (graph == null)
			{
				return null;
			}

			// The property is looked up by the name CornerRadius and the type GCornerRadius. If it
			// is missing or its value is null, no inverse is produced.
			var pi = graph.GetType().GetProperty("CornerRadius", typeof(GCornerRadius));
			GCornerRadius gCornerRadius;
			if (pi == null || (gCornerRadius = pi.GetValue(graph) as GCornerRadius) == null)
			{
				return null;
			}

			gCornerRadius.InUndoRedo = true;
			// The inverse stores the current radius before the saved radius replaces it.
			var memento = new CornerRadiusMemento(objIndex, gCornerRadius.CornerRadius, (string)parentGrouping);
			gCornerRadius.CornerRadius = cornerRadius;
			gCornerRadius.InUndoRedo = false;
			return memento;
		}
	}

	#endregion GCornerRadius
}
