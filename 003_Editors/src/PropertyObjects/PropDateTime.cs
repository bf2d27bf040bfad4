/*
 * Wraps a DateTime as an editable property that reports changes to its base container; Clone and
 * SetValue both go through the Value setter.
 */
using System;
using System.ComponentModel;

namespace Editors.PropertyObjects;

public class PropDateTime : AbstractPropertyContainer, ICloneable, IComparable, ICommonTagProperty
{
	private DateTime DateTileValue;

	private bool BooleanIsCommonPropertyEqualValue = true;

	private bool BooleanIsSamplePropertyValue;

	[HideProperty]
	public virtual DateTime Value
	{
		get
		{
			return DateTileValue;
		}
		set
		{
			// An equal value returns early, so no notification fires.
			if (DateTileValue.Equals(value))
			{
				return;
			}
			// During undo or redo the pre-change notification is skipped, but SetChanged still
			// runs.
			if (!InUndoRedo)
			{
				SetChanging("Value");
			}
			DateTileValue = value;
			SetChanged("Value");
		}
	}

	public virtual object Clone()
	{
		// Only Value is copied; the flags start at their defaults.
		return new PropDateTime
		{
			Value = Value
		};
	}

	public virtual int CompareTo(object obj)
	{
		if (obj is PropDateTime propDateTime)
		{
			// Compares the other value against this one, so later dates sort first.
			return propDateTime.Value.CompareTo(Value);
		}
		return 1;
	}

	public virtual void SetValue(object newValue, string propertyName)
	{
		// propertyName is ignored; other input types leave Value unchanged.
		if (newValue is PropDateTime propDateTime)
		{
			Value = propDateTime.Value;
		}
	}

	[Browsable(false)]
	public virtual bool IsCommonPropertyEqual
	{
		get
		{
			return BooleanIsCommonPropertyEqualValue;
		}
		set
		{
			if (BooleanIsCommonPropertyEqualValue == value)
			{
				return;
			}
			BooleanIsCommonPropertyEqualValue = value;
			SetChanged("IsCommonPropertyEqual");
		}
	}

	[Browsable(false)]
	public virtual bool IsSampleProperty
	{
		get
		{
			return BooleanIsSamplePropertyValue;
		}
		set
		{
			// This setter raises no change notification.
			BooleanIsSamplePropertyValue = value;
		}
	}
}
