/*
 * Holds one editable entry made of a brush and a text value, which WPF bindings can edit, validate
 * and watch for changes. Text typed through WriteValue goes to the CanAddValue handlers before it
 * reaches Value, and a rejection sets a flag that the IDataErrorInfo indexer reports. Color and
 * Value raise PropertyChanging before a change, unless InUndoRedo is set, and PropertyChanged
 * after it. Both skip their events when the new value equals the old one, and brushes are compared
 * by content through BrushesEquals. Color, Value and PathPicture are the serialized members.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Linq;
using System.Windows;
using ConfigSuite.Internationalization;
using System.IO;

namespace WPFHelpers.Controls
{
	[DataContract(Name = "DynamicColorColumns", Namespace = "WPFHelpers.Controls")]
	public class DynamicColorColumns : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDataErrorInfo, IDisposable
	{
		public const string DefaultColorValue = "_default_";
		
		/// <summary>
		/// Unlike Color and Value, this raises only PropertyChanged and never PropertyChanging.
		/// </summary>
		public bool HasImage
		{
			get => hasImage;
			set
			{
				if (hasImage == value)
					return;
				hasImage = value;
				OnPropertyChanged("HasImage");
			}
		}
		public bool HasGradient
		{
			get => hasGradient;
			set
			{
				if (hasGradient == value)
					return;
				hasGradient = value;
				OnPropertyChanged("HasGradient");
			}
		}

		[DataMember(Name="Color")]
		private Brush color;
		[DataMember(Name="Value")]
		private string currentValue = "";
		[DataMember(Name="PathPicture")]
		private string pathPicture = "";
		/// <summary>
		/// Keeps the last text entered even when it was rejected, so it can differ from Value.
		/// </summary>
		private string writeValue = "";
		/// <summary>
		/// Set by the WriteValue setter and read by the indexer to report the error for WriteValue.
		/// </summary>
		private bool hasInvalidValue;
		/// <summary>
		/// While true, the Color and Value setters still raise PropertyChanged but skip
		/// PropertyChanging.
		/// </summary>
		private bool inUndoRedo;
		private bool hasImage = true;
		private bool hasGradient = true;
		private int index = -1;

		public DynamicColorColumns()
		{
			// Goes through the setter: color starts null, so IsColorEquals is false and the change
			// events fire, though no handlers can be attached yet.
			Color = Brushes.White;
		}

		public bool InUndoRedo { get => inUndoRedo; set => inUndoRedo = value; }
		public Brush Color
		{
			get => color;
			set
			{
				// Returns early, with no events, when the new brush matches the current one by
				// content and not only by reference.
				if (IsColorEquals(value))
					return;
				else if(!InUndoRedo)
					OnPropertyChanging("Color");
				
				color = value;
				if ((color as ImageBrush) != null && ((ImageBrush)color).ImageSource != null)
				{
					var Path = ((ImageBrush)color).ImageSource.ToString().Replace("file:///", "");
					PathPicture = Path;
				}
				OnPropertyChanged("Color");
			}
		}
		/// <summary>
		/// Two nulls count as equal and exactly one null as unequal, so BrushesEquals only ever
		/// receives two non-null brushes from here.
		/// </summary>
		public bool IsColorEquals(Brush brush)
		{
			if ((color == null) && (brush == null))
				return true;
			else if (((color == null) && (brush != null)) || ((color != null) && (brush == null)))
				return false;
			return BrushesEquals(color, brush);
		}
		public static bool BrushesEquals(Brush aBrush1, Brush aBrush2)
		{
			// Brushes of different concrete types are never equal, so every as-cast below works on
			// the same type on both sides.
			if (aBrush1.GetType() != aBrush2.GetType())
				return false;

			if (aBrush1 is SolidColorBrush)
				return (aBrush1 as SolidColorBrush).Color == (aBrush2 as SolidColorBrush).Color
					&& (aBrush1 as SolidColorBrush).Opacity == (aBrush2 as SolidColorBrush).Opacity;
			else if (aBrush1 is LinearGradientBrush)
			{
				Boolean identical = true;
				// The stop counts must match before the loop indexes both collections pairwise.
				// Stops are matched by position, so the same stops in a different order compare
				// unequal.
				if ((aBrush1 as LinearGradientBrush).GradientStops.Count != (aBrush2 as LinearGradientBrush).GradientStops.Count)
					return false;
				identical &= (aBrush1 as LinearGradientBrush).EndPoint == (aBrush2 as LinearGradientBrush).EndPoint;
				identical &= (aBrush1 as LinearGradientBrush).StartPoint == (aBrush2 as LinearGradientBrush).StartPoint;
				identical &= (aBrush1 as LinearGradientBrush).MappingMode == (aBrush2 as LinearGradientBrush).MappingMode;
				identical &= (aBrush1 as LinearGradientBrush).SpreadMethod == (aBrush2 as LinearGradientBrush).SpreadMethod;
				identical &= (aBrush1 as LinearGradientBrush).Opacity == (aBrush2 as LinearGradientBrush).Opacity;
				for(Int32 i = 0; i < (aBrush1 as LinearGradientBrush).GradientStops.Count; i++)
				{
					identical &= (aBrush1 as LinearGradientBrush).GradientStops[i].Offset == (aBrush2 as LinearGradientBrush).GradientStops[i].Offset;
					identical &= (aBrush1 as LinearGradientBrush).GradientStops[i].Color == (aBrush2 as LinearGradientBrush).GradientStops[i].Color;
				}
				identical &= (aBrush1 as LinearGradientBrush).ColorInterpolationMode == (aBrush2 as LinearGradientBrush).ColorInterpolationMode;
				return identical;
			}
			else if (aBrush1 is RadialGradientBrush)
			{
				Boolean identical = true;
				if ((aBrush1 as RadialGradientBrush).GradientStops.Count != (aBrush2 as RadialGradientBrush).GradientStops.Count)
					return false;
				identical &= (aBrush1 as RadialGradientBrush).GradientOrigin == (aBrush2 as RadialGradientBrush).GradientOrigin;
				identical &= (aBrush1 as RadialGradientBrush).Center == (aBrush2 as RadialGradientBrush).Center;
				identical &= (aBrush1 as RadialGradientBrush).RadiusX == (aBrush2 as RadialGradientBrush).RadiusX;
				identical &= (aBrush1 as RadialGradientBrush).RadiusY == (aBrush2 as RadialGradientBrush).RadiusY;
				identical &= (aBrush1 as RadialGradientBrush).MappingMode == (aBrush2 as RadialGradientBrush).MappingMode;
				identical &= (aBrush1 as RadialGradientBrush).SpreadMethod == (aBrush2 as RadialGradientBrush).SpreadMethod;
				identical &= (aBrush1 as RadialGradientBrush).Opacity == (aBrush2 as RadialGradientBrush).Opacity;
				for(Int32 i = 0; i < (aBrush1 as RadialGradientBrush).GradientStops.Count; i++)
				{
					identical &= (aBrush1 as RadialGradientBrush).GradientStops[i].Offset == (aBrush2 as RadialGradientBrush).GradientStops[i].Offset;
					identical &= (aBrush1 as RadialGradientBrush).GradientStops[i].Color == (aBrush2 as RadialGradientBrush).GradientStops[i].Color;
				}
				identical &= (aBrush1 as RadialGradientBrush).ColorInterpolationMode == (aBrush2 as RadialGradientBrush).ColorInterpolationMode;
				return identical;
			}
			else if (aBrush1 is ImageBrush)
			{
				Boolean identical = true;
				// Image brushes need the same ImageSource plus matching alignment, stretch,
				// tiling, viewbox, viewport and opacity.
				identical &= (aBrush1 as ImageBrush).ImageSource == (aBrush2 as ImageBrush).ImageSource;
				identical &= (aBrush1 as ImageBrush).AlignmentX == (aBrush2 as ImageBrush).AlignmentX;
				identical &= (aBrush1 as ImageBrush).AlignmentY == (aBrush2 as ImageBrush).AlignmentY;
				identical &= (aBrush1 as ImageBrush).Stretch == (aBrush2 as ImageBrush).Stretch;
				identical &= (aBrush1 as ImageBrush).TileMode == (aBrush2 as ImageBrush).TileMode;
				identical &= (aBrush1 as ImageBrush).Viewbox == (aBrush2 as ImageBrush).Viewbox;
				identical &= (aBrush1 as ImageBrush).ViewboxUnits == (aBrush2 as ImageBrush).ViewboxUnits;
				identical &= (aBrush1 as ImageBrush).Viewport == (aBrush2 as ImageBrush).Viewport;
				identical &= (aBrush1 as ImageBrush).ViewportUnits == (aBrush2 as ImageBrush).ViewportUnits;
				identical &= (aBrush1 as ImageBrush).Opacity == (aBrush2 as ImageBrush).Opacity;
				return identical;
			}
			// Any other brush type, such as a VisualBrush, is unequal even to itself, so assigning
			// one always raises the change events.
			return false;
		}
		public String Value
		{
			get => currentValue;
			set
			{
				if (currentValue == value)
					return;
				else if(!InUndoRedo)
					OnPropertyChanging("Value");
				currentValue = value;
				OnPropertyChanged("Value");
			}
		}
		public String PathPicture { get => pathPicture; set => pathPicture = value; }
		public String WriteValue
		{
			// writeValue is stored before validation so that handlers can read the candidate text
			// through sender.WriteValue.
			get => writeValue; set
			{
				writeValue = value;
				// With several handlers, the multicast call returns only the last handler's
				// result, and that result alone decides validity.
				if (CanAddValueEvent != null)
					hasInvalidValue = !CanAddValueEvent(this);
				
				if (hasInvalidValue)
					return;
				
				// Only text that passed is copied into Value, which then raises its own change
				// events.
				Value = writeValue;
			}
		}
		public int Index { get => index; set => index = value; }

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		/// <summary>
		/// Rregister the handler <see cref="OnPropertyChanged"/>.
		/// </summary>
		/// <param name="handler"></param>
		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// While LogicalCompiler.ValidatingApplication is true, registration does nothing and
			// no handler is added.
			if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
				return;

			// Removing matching handlers first keeps a repeated registration from firing twice.
			if (PropertyChanged != null)
				UnregisterOnPropertyChanged(handler);

			PropertyChanged += handler;
		}
		/// <summary>
		/// Unregister the handler <see cref="OnPropertyChanged"/>.
		/// </summary>
		/// <param name="handler"></param>
		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// Matching uses only the delegate's Method and not its target, so handlers for the
			// same method on other instances are removed as well.
			if (PropertyChanged != null)
				foreach (Delegate d in PropertyChanged.GetInvocationList())
					if (d.Method == handler.Method)
						PropertyChanged -= (PropertyChangedEventHandler)d;
		}

		public event PropertyChangingEventHandler PropertyChanging;
		private void OnPropertyChanging(string propertyName)
		{
			if (PropertyChanging != null)
				PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
		}
		/// <summary>
		/// Rregister the handler <see cref="OnPropertyChanging"/>.
		/// </summary>
		/// <param name="handler"></param>
		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
				return;

			if (PropertyChanging != null)
				UnregisterOnPropertyChanging(handler);

			PropertyChanging += handler;
		}
		/// <summary>
		/// Unregister the handler <see cref="OnPropertyChanging"/>.
		/// </summary>
		/// <param name="handler"></param>
		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (PropertyChanging != null)
				foreach (Delegate d in PropertyChanging.GetInvocationList())
					if (d.Method == handler.Method)
						PropertyChanging -= (PropertyChangingEventHandler)d;
		}

		#region ICloneable

		public object Clone()
		{
			// Only the data is copied. No event handlers are carried over, and the clone shares
			// the same Brush object.
			DynamicColorColumns dcc = new DynamicColorColumns();
			if (Color != null)
				dcc.Color = Color;
			dcc.Value = Value;
			dcc.PathPicture = PathPicture;
			// The clone has no CanAddValue handlers, so this validation passes and leaves Value as
			// just copied.
			dcc.WriteValue = Value;
			dcc.HasGradient = HasGradient;
			dcc.HasImage = HasImage;
			dcc.Index = Index;
			return dcc;
		}

		#endregion

		/// <summary>
		/// Works as an equality test rather than an ordering: it returns 0 for matching color,
		/// value and index, and 1 otherwise, including for null or another type. It never returns
		/// -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			DynamicColorColumns dcc = obj as DynamicColorColumns;
			if (dcc != null && dcc.IsColorEquals(Color) && dcc.Value.Equals(Value) && dcc.Index == Index)
				return 0;
			return 1;
		}

		public event CanAddValueHandler CanAddValueEvent;
		/* Handler for validating the value */
		/// <summary>
		/// Handler for validating the value,
		/// return <see cref="Boolean"/> <value>true</value> for valid, <value>false</value> otherwise.
		/// </summary>
		/// <param name="sender">Id est <see cref="DynamicColorColumns"/></param>
		/// <returns></returns>
		public delegate Boolean CanAddValueHandler(DynamicColorColumns sender);

		/// <summary>
		/// Unlike the property-change registrations, this one ignores ValidatingApplication.
		/// </summary>
		public void RegisterCanAddValue(CanAddValueHandler handler)
		{
			if (CanAddValueEvent != null)
				UnregisterCanAddValue(handler);

			CanAddValueEvent += handler;
		}
		public void UnregisterCanAddValue(CanAddValueHandler handler)
		{
			if(CanAddValueEvent != null)
				foreach (Delegate d in CanAddValueEvent.GetInvocationList())
					if (d.Method == handler.Method)
						CanAddValueEvent -= (CanAddValueHandler)d;
		}
		
		#region IDataErrorInfo
		
		public string Error => null;
		/// <summary>
		/// Only the "WriteValue" column can report an error, and only after a rejected entry; every
		/// other column gets an empty string.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				if(columnName == "WriteValue")
					if (hasInvalidValue)
						return StringTable.DynamicColError;
				return "";
			}
		}
		
		#endregion IDataErrorInfo
		
		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The disposed flag makes later calls do nothing. Fields are cleared directly, so no
		/// change events fire.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					//release managed resources
					color = null;
					currentValue = null;
					pathPicture = null;
					writeValue = null;
				}
				disposed = true;
			}
		}
		
		#endregion IDisposable implementation

		bool disposed;
	}
}
