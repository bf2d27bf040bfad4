/*
 * Holds an enable flag and a pair of limit expressions for an analog value, serialized by data
 * contract, with the Min and Max strings backed by the Expression text of two GExpr objects. The
 * setters trim the text and, unless an undo or redo is under way, call SetChanging before the
 * change and SetChanged after it. InitExpr and the Container setter configure whichever expression
 * objects are held at that moment, while Clone and SetValue put copies in their place. InRange,
 * ParsedMin and ParsedMax use a limit only when its text parses as a number in the current float
 * format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Editors;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// An object in charge of handling analog variable limits
    /// </summary>
    [DataContract(Name = "GValueLimits", Namespace = "Graphics")]
    public class GValueLimits : AbstractPropertyContainer, ICloneable, System.IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Only the three DataMember fields are serialized; HasErr and IsCommonPropertyEqual1 are
        /// runtime state.
        /// </summary>
        [DataMember(Name = "Enabled")]
        bool _Enabled = false;

        [DataMember(Name = "MinExpr")]
        GExpr _MinExpr = new GExpr();

        [DataMember(Name = "MaxExpr")]
        GExpr _MaxExpr = new GExpr();

        /// <summary>
        /// Backing field of IsPropEnabled, which reads and writes it under that name and raises a
        /// change notice only when the value differs.
        /// </summary>
        bool HasErr = true;

        bool IsCommonPropertyEqual1 = true;

        /// <summary>
        /// Whether the property is enabled or not
        /// </summary>
        public bool IsPropEnabled { get { return HasErr; } set { if (HasErr != value) { HasErr = value; SetChanged("IsPropEnabled"); } } }
        /// <summary>
        /// Min value expression
        /// </summary>
        public GExpr MinExpr { get { return _MinExpr; } }
        /// <summary>
        /// Max value expression
        /// </summary>
        public GExpr MaxExpr { get { return _MaxExpr; } }
        /// <summary>
        /// Initializes the Expression properties
        /// </summary>
        public void InitExpr()
        {
            //the value limits accepts other double tags
            _MinExpr.AcceptDoubleTagIdentifier = true;
            // Both expressions get identical settings apart from PropertyName, which names the
            // bound each one holds.
            _MinExpr.AcceptValue = true;
            _MinExpr.AddressesITag = true;
            _MinExpr.PropertyName = "MinValue";
            _MinExpr.AcceptReservedWords = true;
            _MinExpr.AcceptStringConstants = true;
            _MinExpr.AcceptNumericConstants = false;
            _MaxExpr.AcceptDoubleTagIdentifier = true;
            _MaxExpr.AcceptValue = true;
            _MaxExpr.AddressesITag = true;
            _MaxExpr.PropertyName = "MaxValue";
            _MaxExpr.AcceptReservedWords = true;
            _MaxExpr.AcceptStringConstants = true;
            _MaxExpr.AcceptNumericConstants = false;
        }
        /// <summary>
        /// Write-only: it hands one container to both current expressions, and expressions put in
        /// place later by SetValue are not touched by it.
        /// </summary>
        public IPropertyContainer Container
        {
            set
            {
                _MinExpr.Container = value;
                _MaxExpr.Container = value;
            }
        }
        /// <summary>
        /// Wether value limits are enabled or not
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // During undo or redo the value is stored with only a SetChanged notice; otherwise
                // SetChanging is raised first. SetChanged fires even when the value does not
                // change.
                if (InUndoRedo)
                {
                    _Enabled = value;
                    SetChanged("Enabled");
                }
                else
                {
                    this.SetChanging("Enabled");
                    _Enabled = value;
                    SetChanged("Enabled");
                }
            }
        }
        /// <summary>
        /// Min value limit
        /// </summary>
        public string Min
        {
            get
            {
                return _MinExpr.Expression;
            }
            set
			{
				// Trimming makes " 10 " and "10" compare equal in CompareTo; a null value throws
				// here before anything is changed.
				value = value.Trim();
                if (InUndoRedo)
                {
                    _MinExpr.Expression = value;
                    SetChanged("Min");
                }
                else
                {
                    this.SetChanging("Min");
                    _MinExpr.Expression = value;
                    SetChanged("Min");
                }
            }
        }
        /// <summary>
        /// Max value limit
        /// </summary>
        public string Max
        {
            get
            {
                return _MaxExpr.Expression;
            }
            set
			{
				// Same trimming and notice order as Min.
				value = value.Trim();
                if (InUndoRedo)
                {
                    _MaxExpr.Expression = value;
                    SetChanged("Max");
                }
                else
                {
                    this.SetChanging("Max");
                    _MaxExpr.Expression = value;
                    SetChanged("Max");
                }
            }
        }

        #region ICloneable Membres

        /// <summary>
        /// Copies the enable flag and clones of both expressions; HasErr and IsCommonPropertyEqual1
        /// start at their defaults of true in the copy.
        /// </summary>
        public object Clone()
        {
            GValueLimits RetValue = new GValueLimits();
            RetValue._Enabled = _Enabled;
            RetValue._MinExpr = _MinExpr.Clone() as GExpr;
            RetValue._MaxExpr = _MaxExpr.Clone() as GExpr;
            return RetValue;
        }

        #endregion


        #region IComparable Membres

        /// <summary>
        /// Not an ordering: -1 for null or a non-GValueLimits object, 1 for any difference in
        /// Enabled, Min or Max (case-sensitive string comparison), 0 only when all three match.
        /// </summary>
        public int CompareTo(object obj)
        {
            GValueLimits d = obj as GValueLimits;
            if (d == null)
                return -1;
            if (Enabled != d.Enabled) return 1;
            if (Min != d.Min) return 1;
            if (Max != d.Max) return 1;
            return 0;
        }

        #endregion

        /// <summary>
        /// Returns true if value is between the limits
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool InRange(double value)
        {
            // Bounds are inclusive and each is checked only if its text parses; e.g. with Min "10"
            // and Max "abc", 5 returns false while 12 and 1e9 return true because Max is skipped.
            // When neither bound parses, every value passes, NaN included.
            NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            double minValue = 0, maxValue;
            if (double.TryParse(Min, styles, Constants.CurrentFloatFormat, out minValue))
                if (value < minValue)
                    return false;
            if (double.TryParse(Max, styles, Constants.CurrentFloatFormat, out maxValue))
                if (value > maxValue)
                    return false;
            return true;
        }
        /// <summary>
        /// Returns true if value is between the limits
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool InRange(int value)
        {
            // Integer variant: each bound must parse as an int with the same styles or it is
            // skipped, e.g. Min "0" and Max "100" reject -1 and 101 but accept 0 and 100.
            NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            int minValue, maxValue;
            if (int.TryParse(Min, styles, Constants.CurrentFloatFormat, out minValue))
                if (value < minValue)
                    return false;
            if (int.TryParse(Max, styles, Constants.CurrentFloatFormat, out maxValue))
                if (value > maxValue)
                    return false;
            return true;
        }

        /// <summary>
        /// Gets the maximum value. Returns null if the maximum value is not valid
        /// </summary>
        public double? ParsedMax
        {
            get
            {
                // Unlike InRange, a bound that does not parse yields null instead of being
                // ignored, so callers can tell a missing limit from a real one.
                NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
                double maxValue;
                if (!double.TryParse(Max, styles, Constants.CurrentFloatFormat, out maxValue))
                    return null;
                return maxValue;
            }
        }

        /// <summary>
        /// Gets the minimum value. Returns null if the minimum value is not valid
        /// </summary>
        public double? ParsedMin
        {
            get
            {
                NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
                double minValue;
                if (!double.TryParse(Min, styles, Constants.CurrentFloatFormat, out minValue))
                    return null;
                return minValue;
            }
        }

        /// <summary>
        /// Takes all three settings from another GValueLimits and ignores any other object as well
        /// as propertyName. Enabled goes through its setter, so SetChanging applies to it alone;
        /// the expressions are swapped for clones directly, then notices go out for all three,
        /// Enabled a second time.
        /// </summary>
        public void SetValue(object values, string propertyName)
        {
            if (values is GValueLimits ValueLimits)
            {
                Enabled = ValueLimits.Enabled;
                _MinExpr = ValueLimits.MinExpr.Clone() as GExpr;
                _MaxExpr = ValueLimits.MaxExpr.Clone() as GExpr;
                SetChanged("Enabled");
                SetChanged("Min");
                SetChanged("Max");
            }
        }

        /// <summary>
        /// Hidden from property grids; raises a change notice only when the flag actually changes.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual { get { return IsCommonPropertyEqual1; } set { if (IsCommonPropertyEqual1 != value) { IsCommonPropertyEqual1 = value; SetChanged("IsCommonPropertyEqual"); } } }

        public virtual void CloneValidationEvents(object oTargetObject) { }

        /// <summary>
        /// Fixed to false, and Validate accepts any text, so this object reports no errors of its
        /// own.
        /// </summary>
        [Browsable(false)]
        public bool HasError => false;

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
    }
}
