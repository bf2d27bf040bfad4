/*
 * Holds an optional minimum and maximum for a value, each kept as an expression object, plus an
 * enabled flag; the flag and both expressions are the serialized data. The Min, Max and Enabled
 * setters call SetChanging before assigning (unless InUndoRedo is set) and always call SetChanged
 * afterwards. InitExpr configures both expressions, and the Container setter points both at one
 * owning container. InRange, ParsedMin and ParsedMax use a bound only when its text parses as a
 * number. Clone, CompareTo and SetValue work on the enabled flag and both expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;

namespace Graphics.Objects.Properties;

[DataContract(Name = "GValueLimits", Namespace = "Graphics")]
public class GValueLimits : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
{
    [DataMember(Name = "Enabled")]
    private bool fEnabled;

    [DataMember(Name = "MinExpr")]
    private GExpr fMinExpr;

    [DataMember(Name = "MaxExpr")]
    private GExpr fMaxExpr;
    /// <summary>
    /// These two flags are not data members, so they are not part of the serialized contract. The
    /// constructor starts both at true.
    /// </summary>
    private bool fIsPropEnabled;
    private bool fIsCommonPropertyEqual;

    public GValueLimits()
    {
        fMinExpr = new GExpr();
        fMaxExpr = new GExpr();
        fIsPropEnabled = true;
        fIsCommonPropertyEqual = true;
    }

    public bool IsPropEnabled
    {
        get
        {
            return fIsPropEnabled;
        }
        set
        {
            // A notification is raised only on a real change, so setting the same value again is
            // silent.
            if (fIsPropEnabled != value)
            {
                fIsPropEnabled = value;
                SetChanged("IsPropEnabled");
            }
        }
    }

    public GExpr MinExpr => fMinExpr;

    public GExpr MaxExpr => fMaxExpr;

	public void InitExpr()
	{
		// Both bounds accept double tag identifiers, string constants, values and reserved words,
		// but not numeric constants. PropertyName tells each expression which bound it is.
		fMinExpr.AcceptDoubleTagIdentifier = true;
		fMinExpr.AcceptStringConstants = true;
		fMinExpr.AcceptNumericConstants = false;
		fMinExpr.AcceptValue = true;
		fMinExpr.AcceptReservedWords = true;
		fMinExpr.AddressesITag = true;
		fMinExpr.PropertyName = "MinValue";
        fMaxExpr.AcceptDoubleTagIdentifier = true;
        fMaxExpr.AcceptStringConstants = true;
        fMaxExpr.AcceptNumericConstants = false;
        fMaxExpr.AcceptValue = true;
        fMaxExpr.AcceptReservedWords = true;
        fMaxExpr.AddressesITag = true;
        fMaxExpr.PropertyName = "MaxValue";
	}

    public IPropertyContainer Container
    {
        set
        {
            fMinExpr.Container = value;
            fMaxExpr.Container = value;
        }
    }

    public bool Enabled
    {
        get
        {
            return fEnabled;
        }
        set
        {
            // SetChanging is skipped while InUndoRedo is set. SetChanged is raised in either case.
            if (!InUndoRedo)
            {
                SetChanging("Enabled");
            }
            fEnabled = value;
            SetChanged("Enabled");
        }
    }

    public string Min
    {
        get
        {
            return fMinExpr.Expression;
        }
		set
		{
			if (!InUndoRedo)
			{
                SetChanging("Min");
            }
            // The text is trimmed before it is stored, so value must not be null. " 5 " is stored
            // as "5".
            value = value.Trim();
            fMinExpr.Expression = value;
			SetChanged("Min");
		}
    }

    public string Max
    {
        get
        {
            return fMaxExpr.Expression;
        }
        set
        {
            if (!InUndoRedo)
            {
                SetChanging("Max");
            }
            value = value.Trim();
            fMaxExpr.Expression = value;
            SetChanged("Max");
        }
    }

    public object Clone()
    {
        // Only Enabled and clones of both expressions are copied. IsPropEnabled and
        // IsCommonPropertyEqual take the constructor's true values, not the source's.
        return new GValueLimits
        {
            fEnabled = fEnabled,
            fMinExpr = fMinExpr.Clone() as GExpr,
            fMaxExpr = fMaxExpr.Clone() as GExpr
        };
    }

    public int CompareTo(object obj)
    {
        // This is an equality test, not an ordering. It returns -1 for null or another type, 1 for
        // any difference, and 0 otherwise. Min and Max are compared as text, so "0" and "0.0"
        // count as different.
        GValueLimits gValueLimits = obj as GValueLimits;
        if (gValueLimits == null)
        {
            return -1;
        }
        if (Min != gValueLimits.Min)
        {
            return 1;
        }
        if (Max != gValueLimits.Max)
        {
            return 1;
        }
        if (Enabled != gValueLimits.Enabled)
        {
            return 1;
        }
        return 0;
    }

    public bool InRange(double value)
    {
        // A bound whose text does not parse, such as an empty string or a tag name, is ignored.
        // With Min "10" and Max "tagName", 5 fails and 1e9 passes.
        NumberStyles style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
        if (double.TryParse(Min, style, Constants.CurrentFloatFormat, out var result) && value < result)
        {
            return false;
        }
        if (double.TryParse(Max, style, Constants.CurrentFloatFormat, out var result2) && value > result2)
        {
            return false;
        }
        return true;
    }

    public bool InRange(int value)
    {
        NumberStyles style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
        // With AllowDecimalPoint, int parsing accepts "2.0" as 2 but rejects "2.5". A fractional
        // bound is therefore ignored for integer checks.
        if (int.TryParse(Min, style, Constants.CurrentFloatFormat, out var result) && value < result)
        {
            return false;
        }
        if (int.TryParse(Max, style, Constants.CurrentFloatFormat, out var result2) && value > result2)
        {
            return false;
        }
        return true;
    }

    public double? ParsedMax
    {
        get
        {
            NumberStyles style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            // Null means Max is not a plain number, which keeps "no numeric bound" apart from 0.
            if (!double.TryParse(Max, style, Constants.CurrentFloatFormat, out var result))
            {
                return null;
            }
            return result;
        }
    }

    public double? ParsedMin
    {
        get
        {
            NumberStyles style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            if (!double.TryParse(Min, style, Constants.CurrentFloatFormat, out var result))
            {
                return null;
            }
            return result;
        }
    }

    public void SetValue(object values, string propertyName)
    {
        // Other types and propertyName are ignored. Enabled goes through its setter, so it raises
        // SetChanged twice. The expressions are replaced by clones without going through the Min
        // and Max setters, so they get no SetChanging and no trimming.
        GValueLimits gValueLimits = values as GValueLimits;
        if (gValueLimits != null)
        {
            Enabled = gValueLimits.Enabled;
            fMinExpr = gValueLimits.MinExpr.Clone() as GExpr;
            fMaxExpr = gValueLimits.MaxExpr.Clone() as GExpr;
            SetChanged("Enabled");
            SetChanged("Min");
            SetChanged("Max");
        }
    }

    [Browsable(false)]
    public virtual bool IsCommonPropertyEqual
    {
        get
        {
            return fIsCommonPropertyEqual;
        }
        set
        {
            if (fIsCommonPropertyEqual != value)
            {
                fIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
    }

    public virtual void CloneValidationEvents(object oTargetObject)
    {
    }

    [Browsable(false)]
    public bool HasError => false;

    /// <summary>
    /// Any text is accepted: the method returns true and leaves errors unchanged.
    /// </summary>
    public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
    {
        return true;
    }
}
