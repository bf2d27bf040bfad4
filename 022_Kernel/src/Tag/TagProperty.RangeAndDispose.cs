/*
 * Validates a candidate value for a property that serves as a numeric tag's minimum or maximum
 * bound, renders the property as text and releases its handlers and events. The range check runs
 * only when this instance is the tag's MaxValue or MinValue. Disposal follows the standard
 * pattern, guarded by a disposed flag.
 */
using System;

namespace Kernel.Tag
{
	public partial class TagProperty : ITagProperty, IComparable, IDisposable, ICloneable
	{
		private bool IsValueInRange(object value)
		{
			// Tags that are not numeric have no bounds, so every value passes.
			if (!(Tag is TagNumeric numeric))
			{
				return true;
			}
			try
			{
				// On an integer tag, a double of 3e9 exceeds 2147483647 and is rejected, and a
				// string is accepted only if it parses as an int.
				if (numeric.MaxValue != null && numeric.MaxValue.Equals(this))
				{
					if (Tag is TagInteger)
					{
						if (value is int)
						{
							return true;
						}
						if (value is double)
						{
							return !((double)value > 2147483647.0);
						}
						if (value is string)
						{
							return int.TryParse(value.ToString(), out _);
						}
						return true;
					}
					if (value is int)
					{
						return true;
					}
					if (value is double)
					{
						return !((double)value > 3.4028234663852886E+38);
					}
					if (value is string)
					{
						if (!double.TryParse(value.ToString(), out var max))
						{
							return false;
						}
						return !(max > 2147483647.0);
					}
					return true;
				}
				// Mirrors the maximum branch with lower limits.
				if (numeric.MinValue != null && numeric.MinValue.Equals(this))
				{
					if (Tag is TagInteger)
					{
						if (value is int)
						{
							return true;
						}
						if (value is double)
						{
							return !((double)value < -2147483648.0);
						}
						if (value is string)
						{
							return int.TryParse(value.ToString(), out _);
						}
						return true;
					}
					if (value is int)
					{
						return true;
					}
					if (value is double)
					{
						return !((double)value < -3.4028234663852886E+38);
					}
					if (value is string)
					{
						if (!double.TryParse(value.ToString(), out var min))
						{
							return false;
						}
						return !(min < -2147483648.0);
					}
					return true;
				}
				return true;
			}
			catch (Exception)
			{
				// Any exception during the checks counts as out of range.
				return false;
			}
		}

		public override string ToString()
		{
			return ValueString;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing once disposed.
			if (_disposed)
			{
				return;
			}
			// Handlers and events are released only on an explicit Dispose call.
			if (disposing)
			{
				_propertyChanging = null;
				_canChanging = null;
				if (_events != null)
				{
					for (int i = 0; i < _events.Count; i++)
					{
						_events[i].Dispose();
					}
					_events.Clear();
					_events = null;
				}
				_tag = null;
			}
			_disposed = true;
		}
	}
}
