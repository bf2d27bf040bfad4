/*
 * Extends the validated integer editor with an enabled flag that takes part in cloning, comparison
 * and per-property copying. Each override handles the flag itself and defers everything else to
 * the base class.
 */
using Kernel;

namespace Editors.PropertyObjects
{
	/// <summary>
	/// ValidatedPropEditInt with IPropertyEnabled
	/// </summary>
	[System.Runtime.Serialization.DataContract(Name = "ValidatedPropEditIntEnabled",
		Namespace = "Editors.PropertyObjects")]
	public class ValidatedPropEditIntEnabled :

		ValidatedPropEditInt, IPropertyEnabled, System.IDisposable
	{
		private bool isEnabled;

		/// <summary>
		/// Indicates whether the property is enabled
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				// Assigning the current value returns early, so SetChanged is reached only when
				// the flag actually changes.
				if (isEnabled == value)
					return;
				isEnabled = value;
				SetChanged("IsEnabled");
			}
		}
		/// <summary>
		/// Default constructor
		/// </summary>
		public ValidatedPropEditIntEnabled() : base()
		{
		}

		/// <summary>
		/// Returns clone
		/// </summary>
		public override object Clone()
		{
			ValidatedPropEditIntEnabled va = base.Clone() as ValidatedPropEditIntEnabled;
			// Copies the flag onto the base clone through the setter rather than the field.
			va.IsEnabled = this.IsEnabled;
			return va;
		}
		/// <summary>
		/// Compares the object with another of same type
		/// </summary>
		public override int CompareTo(object obj)
		{
			ValidatedPropEditIntEnabled va = obj as ValidatedPropEditIntEnabled;
			// Returns only 0 or 1: 1 for a different type, a base mismatch or a differing flag, so
			// the result tests equality rather than ordering.
			if (va == null)
				return 1;
			if (base.CompareTo(va) != 0)
				return 1;
			bool boolComObj = va.IsEnabled;

			if (boolComObj.CompareTo(this.IsEnabled) != 0)
				return 1;
			return 0;
		}
		/// <summary>
		/// Copies the specified property
		/// </summary>
		public override void SetValue(object newValue, string propertyName)
		{
			ValidatedPropEditIntEnabled va = newValue as ValidatedPropEditIntEnabled;
			// A value of another type has no flag to copy, so every property name goes straight to
			// the base.
			if(va == null)
			{
				base.SetValue(newValue, propertyName);
				return;
			}

			switch (propertyName)
			{
				case "IsEnabled":
					this.IsEnabled = va.IsEnabled;
					break;

				default:
					base.SetValue(newValue, propertyName);
					break;
			}

		}

		/// <summary>
		/// These overrides keep the base behaviour and only add Browsable(false), which hides the
		/// properties from a property browser.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override bool IsCommonPropertyEqual
		{
			get
			{
				return base.IsCommonPropertyEqual;
			}
			set
			{
				base.IsCommonPropertyEqual = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public override bool IsSampleProperty
		{
			get
			{
				return base.IsSampleProperty;
			}
			set
			{
				base.IsSampleProperty = value;
			}
		}
	}
}
