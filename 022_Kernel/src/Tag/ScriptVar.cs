/*
 * Wraps a boxed value together with a declared Type, so script code can carry values whose type is
 * only known at run time and mix them in arithmetic, comparison and conversion. Implicit operators
 * wrap each primitive, string, bool, char and DateTime into a ScriptVar tagged with its exact
 * type. They unwrap back through System.Convert, and a failed conversion is logged through
 * RuntimeLogger with a StringTable message and yields a default such as 0, "" or DateTime.MinValue
 * instead of throwing. The arithmetic and comparison operators pick a branch from the declared
 * type via IsNumeric, IsBoolean, IsString and IsDateTime, then compute on values fetched through
 * those same implicit conversions, so two Int32 operands stay Int32 while any other numeric mix is
 * done in double. The IConvertible members let System.Convert accept a boxed ScriptVar. The Is*
 * checks read ScriptVarType.Name, so operators that reach them need a ScriptVar whose declared
 * type is set; the default struct value has none.
 */
using System;
using Kernel.Helpers;
using Kernel.Messages;
using System.Linq;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Kernel.Tag
{
    /// <summary>
    /// Lightweight variable structure. Use it when data type is not clear.
    /// </summary>
    public struct ScriptVar : IComparable, IConvertible
    {
        /// <summary>
        /// Variable value assigned to the system
        /// </summary>
        private object scriptVarValue;

        /// <summary>
        /// Variable type assigned to the system
        /// </summary>
        private Type scriptVarType;

        /// <summary>
        /// The variable type assigned to the system
        /// </summary>
        /// <value>The type of the script variable.</value>
        internal Type ScriptVarType { get => scriptVarType; set => scriptVarType = value; }

        /// <summary>
        /// The variable value assigned to the system
        /// </summary>
        /// <value>The script variable value.</value>
        public Object ScriptVarValue { get => scriptVarValue; set => scriptVarValue = value; }

        /// <summary>
        /// Type of the value held: the declared script type, else the value's own type.
        /// </summary>
        public Type GetValueType()
        {
            // The declared type set by the constructor or a from-conversion takes precedence, even
            // when it disagrees with the runtime type of the stored value.
            if (scriptVarType != null)
                return scriptVarType;
            // Without a declared type the runtime type is used, and a null value reports
            // typeof(object), so this method never returns null.
            return scriptVarValue != null ? scriptVarValue.GetType() : typeof(object);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Kernel.Tag.ScriptVar"/> structure.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="type">Type.</param>
        public ScriptVar(object value, Type type)
        {
            // Nothing checks that type matches value.GetType(): new ScriptVar("5", typeof(int))
            // makes IsNumeric true while the stored value is still a string. The Is* checks,
            // GetTypeCode and ToBoolean go by the declared type, while the Convert-based
            // conversions go by the stored value.
            this.scriptVarValue = value;
            this.scriptVarType = type;
        }

        /// <summary>
        /// Convert to int.
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator Int32(ScriptVar var)
        {
            try
            {
                // ToString() yields "" for a null value, so a null value, or one whose text is
                // empty or exactly "?????", returns 0 without calling Convert. Other values go
                // through Convert.ToInt32, which rounds a double to the nearest even integer: 2.5
                // gives 2 and 3.5 gives 4.
                return var.ToString() != "?????" && !string.IsNullOrEmpty(var.ToString()) ? Convert.ToInt32(var.scriptVarValue) : 0;
            }
            catch (Exception e)
            {
                // Any failure, such as FormatException for "abc" or OverflowException for
                // 3000000000L, is logged at error severity. The message carries the declared type
                // name (or "var" when none is set), the target name and the exception, and the
                // method returns 0.
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "int", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);

                return 0;
            }
        }

        /// <summary>
        /// Convert to short.
        /// </summary>
        /// <returns>The short.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator Int16(ScriptVar var)
        {
            // Unlike the int conversion there is no text guard. Convert.ToInt16 returns 0 for a
            // null value, while "" or a value outside -32768..32767 throws, is caught below and
            // leaves this initial 0.
            Int16 convertedVar = 0;
            try
            {
                convertedVar = Convert.ToInt16(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                   var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "short", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
            }
            return convertedVar;
        }

        /// <summary>
        /// Convert to long.
        /// </summary>
        /// <returns>The long.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator Int64(ScriptVar var)
        {
            Int64 retVal = 0;
            try
            {
                // Convert.ToInt64 accepts any IConvertible value, so a Double 7.5 rounds to 8 and
                // a string "12" parses with the current culture; a non-numeric value keeps the
                // initial 0.
                retVal = Convert.ToInt64(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                   var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "long", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
            }
            return retVal;
        }

        /// <summary>
        /// Convert to float.
        /// </summary>
        /// <returns>The float.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator Single(ScriptVar var)
        {
            Single retVal = 0;
            try
            {
                // A double outside float range becomes infinity rather than throwing, so failures
                // here come from text that does not parse or from types such as DateTime or Char
                // that Convert cannot turn into a number.
                retVal = Convert.ToSingle(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "float", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
            }
            return retVal;
        }

        /// <summary>
        /// Convert to double.
        /// </summary>
        /// <returns>The double.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator Double(ScriptVar var)
        {
            Double retVal = 0.0;
            try
            {
                // The numeric operators call this for every operand pair that is not Int32/Int32,
                // so a failure here feeds 0.0 into their arithmetic after the error is logged.
                retVal = Convert.ToDouble(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                   var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "double", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                retVal = 0.0;
            }
            return retVal;
        }

        /// <summary>
        /// Convert to uint.
        /// </summary>
        /// <returns>The uint.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator UInt32(ScriptVar var)
        {
            UInt32 convertedVar = 0;
            try
            {
                // Convert.ToUInt32 throws OverflowException for negative input, so an Int32 -1 is
                // logged and yields 0 rather than wrapping to 4294967295.
                convertedVar = Convert.ToUInt32(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "uint", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                convertedVar = 0;
            }
            return convertedVar;
        }

        /// <summary>
        /// Convert to ushort.
        /// </summary>
        /// <returns>The ushort.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator UInt16(ScriptVar var)
        {
            UInt16 convertedVar = 0;
            try
            {
                // The accepted range is 0..65535; a value such as 70000 or -1 overflows, is logged
                // and gives 0.
                convertedVar = Convert.ToUInt16(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "ushort", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                convertedVar = 0;
            }
            return convertedVar;
        }

        /// <summary>
        /// Convert to ulong.
        /// </summary>
        /// <returns>The ulong.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator UInt64(ScriptVar var)
        {
            UInt64 convertedVar = 0;
            try
            {
                // Negative values overflow here as well, while a Double 1.9 is first rounded to 2
                // and then range-checked.
                convertedVar = Convert.ToUInt64(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "ulong", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                convertedVar = 0;
            }
            return convertedVar;
        }

        /// <summary>
        /// Convert to datetime.
        /// </summary>
        /// <returns>The DateTime.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator DateTime(ScriptVar var)
        {
            DateTime retVal;
            try
            {
                // Convert.ToDateTime parses strings with the current culture and passes a DateTime
                // straight through. A numeric value throws InvalidCastException, and a null value
                // gives DateTime.MinValue without an error.
                retVal = Convert.ToDateTime(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "DateTime", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                // MinValue marks a failed conversion; the DateTime arithmetic below also turns
                // results under one tick into this same default.
                retVal = DateTime.MinValue;
            }
            return retVal;
        }

        /// <summary>
        /// Convert to PhiDateTime.
        /// </summary>
        /// <returns>The DateTime.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator PhiDateTime(ScriptVar var)
        {
            // Two locals keep the outcomes apart: retVal is filled only when Convert succeeds, and
            // invalidRetVal only on the failure path.
            PhiDateTime retVal, invalidRetVal;

            try
            {
                // Only the wrapped _inner DateTime is set. The DateTime operators below cast
                // through here and read _inner, so they share this conversion and its MinValue
                // fallback.
                retVal._inner = Convert.ToDateTime(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                        var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "DateTime", e),
                    RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                // A failed conversion yields a wrapper around DateTime.MinValue, whose Ticks are
                // 0.
                invalidRetVal._inner = DateTime.MinValue;
                return invalidRetVal;
            }
            return retVal;
        }

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator String(ScriptVar var)
        {
            String retVal = "";
            try
            {
                // A null value gives an empty string here, as in ToString(). If the value's own
                // conversion throws, the initial "" is returned after logging.
                retVal = Convert.ToString(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "string", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
            }
            return retVal;
        }

        /// <summary>
        /// Convert to boolean.
        /// </summary>
        /// <returns><c>true</c>, if bool was converted, <c>false</c> otherwise.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator Boolean(ScriptVar var)
        {
            Boolean retVal = false;
            try
            {
                // Same guard as the int conversion: a null, empty or "?????" text gives false
                // without calling Convert. Convert.ToBoolean accepts "true"/"false" in any case
                // and any number (non-zero is true), but a string such as "1" throws
                // FormatException and ends as false. The ToBoolean method, which the operators
                // use, reads that "1" as true instead.
                if (var.ToString() != "?????" && !string.IsNullOrEmpty(var.ToString()))
                {
                    retVal = Convert.ToBoolean(var.scriptVarValue);
                }
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "bool", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Convert to char.
        /// </summary>
        /// <returns>The char.</returns>
        /// <param name="var">Variable.</param>
        public static implicit operator Char(ScriptVar var)
        {
            Char retVal = '\0';
            try
            {
                // Convert.ToChar takes a one-character string or an integer in 0..65535. Longer
                // strings throw FormatException, and float, double, bool and DateTime values throw
                // InvalidCastException, all ending as '\0'.
                retVal = Convert.ToChar(var.scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                    var.ScriptVarType != null ? var.ScriptVarType.Name : "var", "char", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                retVal = '\0';
            }
            return retVal;
        }

        /// <summary>
        /// Convert from int.
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(Int32 value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // Each from-conversion stores the value boxed and tags it with its exact type,
                // which is what IsNumeric, IsBoolean, IsString and IsDateTime later test by name.
                newVar = new ScriptVar
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(Int32)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                    string.Format(StringTable.ScriptVarException, "int",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                // The fallback goes through the Int32 from-conversion, so this path yields an
                // Int32 zero tagged typeof(Int32).
                newVar = 0;
            }
            return newVar;
        }

        /// <summary>
        /// Convert from short.
        /// </summary>
        /// <returns>The short.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(Int16 value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(Int16)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                    string.Format(
                        StringTable.ScriptVarException, "short",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Convert from long.
        /// </summary>
        /// <returns>The long.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(Int64 value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // Int64 is tagged apart from Int32, so arithmetic mixing it with anything runs in
                // double, where a long above 2^53 loses precision: 9007199254740993 becomes
                // 9007199254740992.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(Int64)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                    string.Format(StringTable.ScriptVarException, "long",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }
            return newVar;
        }

        /// <summary>
        /// Convert from float.
        /// </summary>
        /// <returns>The float.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(Single value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // A float is widened to double for arithmetic, so 0.1f + 0 gives about
                // 0.10000000149 rather than 0.1.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(Single)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                    string.Format(StringTable.ScriptVarException, "float",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Convert from double.
        /// </summary>
        /// <returns>The double.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(Double value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // Double is the tag every mixed numeric result carries, since the operators return
                // a double for any numeric pair that is not Int32/Int32.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(Double)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                    string.Format(StringTable.ScriptVarException, "double",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Convert from uint.
        /// </summary>
        /// <returns>The uint.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(UInt32 value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // UInt32 counts as numeric and joins the double path, so uint 3 + int 2 yields a
                // Double 5, not a UInt32.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(UInt32)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                string.Format(StringTable.ScriptVarException, "uint",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Convert from ushort.
        /// </summary>
        /// <returns>The ushort.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(UInt16 value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // Tagged UInt16, which ToBoolean handles through Convert.ToDecimal rather than a
                // direct cast.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(UInt16)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                string.Format(StringTable.ScriptVarException, "ushort",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Convert from ulong.
        /// </summary>
        /// <returns>The ulong.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(UInt64 value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // A ulong above Int64.MaxValue still converts to double for arithmetic and loses
                // its low digits, as large longs do.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(UInt64)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                string.Format(StringTable.ScriptVarException, "ulong",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Convert from DateTime.
        /// </summary>
        /// <returns>The DateTime.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(DateTime value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // Tagged DateTime, so IsDateTime sends it to the tick arithmetic in + and -;
                // ToBoolean treats a stored DateTime as true because its text is never empty.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(DateTime)
                };
            }
            catch (Exception e)
            {

                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                string.Format(StringTable.ScriptVarException, "DateTime",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }
            return newVar;
        }

        /// <summary>
        /// Convert from string.
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(String value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // A null string is stored as a null value still tagged typeof(string), so IsString
                // stays true, ToString returns "" and ToBoolean gives true.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(string)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                string.Format(StringTable.ScriptVarException, "string",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }
            return newVar;
        }

        /// <summary>
        /// Convert from boolean.
        /// </summary>
        /// <returns>The boolean.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(Boolean value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // Tagged Boolean; in + and - a boolean operand overrides the numeric and DateTime
                // rules and yields true or false outright.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(Boolean)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                string.Format(StringTable.ScriptVarException, "bool",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Convert from char.
        /// </summary>
        /// <returns>The char.</returns>
        /// <param name="value">Value.</param>
        public static implicit operator ScriptVar(Char value)
        {
            ScriptVar newVar = new ScriptVar();
            try
            {
                // Char is neither numeric nor boolean to the Is* checks and maps to false in
                // ToBoolean, so in the operators it falls to the text-comparison or error paths.
                newVar = new ScriptVar()
                {
                    scriptVarValue = value,
                    scriptVarType = typeof(Char)
                };
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.error, new MessageData(
                string.Format(StringTable.ScriptVarException, "char",
                        "ScriptVar", e), RuntimeSource.System.ToString(), e));
                newVar = 0;
            }

            return newVar;
        }

        /// <summary>
        /// Compare ScriptVar and ScriptVar.
        /// </summary>
        /// <returns>The to.</returns>
        /// <param name="obj">Object.</param>
        public int CompareTo(object obj)
        {
            // Only the stored values are compared; the declared types play no part here.
            IComparable target = this.scriptVarValue as IComparable;
            if (target == null)
            {
                // A null value, or one that is not IComparable, sorts after everything, so ==
                // between two ScriptVars of the same declared type is false whenever the left
                // value is null.
                return 1;
            }
            try
            {
                // Boxed primitives only compare with the same runtime type: Int32 5 against Int64
                // 5 makes Int32.CompareTo throw ArgumentException, which the catch turns into 1. A
                // ScriptVar argument is unwrapped to its value first; any other object is compared
                // as it is.
                return obj is ScriptVar ? target.CompareTo(((ScriptVar)obj).scriptVarValue) : target.CompareTo(obj);
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Converts variable value as its string value.
        /// </summary>
        /// <returns>The to.</returns>
        public override string ToString()
        {
            // Uses the value's own ToString, so numbers and dates follow the current culture. This
            // text drives the text comparisons in the relational operators and the guards in the
            // int and bool conversions.
            return scriptVarValue != null ? scriptVarValue.ToString() : "";
        }

        /// <summary>
        /// Return value if var is numeric
        /// </summary>
        /// <returns><c>true</c>, if numeric was ised, <c>false</c> otherwise.</returns>
        public bool IsNumeric()
        {
            // Matching is on Type.Name, not the Type object, and reading Name throws
            // NullReferenceException when no declared type is set. Byte, SByte, Decimal and Char
            // are not numeric here, so the operators treat them as non-numbers.
            string type = ScriptVarType.Name.ToString();
            switch (type)
            {
                case "Int16":
                    return true;
                case "Int32":
                    return true;
                case "Int64":
                    return true;
                case "Single":
                    return true;
                case "Double":
                    return true;
                case "UInt16":
                    return true;
                case "UInt32":
                    return true;
                case "UInt64":
                    return true;

                default: return false;
            }
        }

        /// <summary>
        /// Return value is boolean
        /// </summary>
        /// <returns><c>true</c>, if boolean was ised, <c>false</c> otherwise.</returns>
        public bool IsBoolean()
        {
            // Same name test on the declared type, so a string "true" is not boolean here even
            // though ToBoolean reads it as true.
            return (ScriptVarType.Name.ToString() == "Boolean");
        }

        /// <summary>
        /// Return value is datetable
        /// </summary>
        /// <returns><c>true</c>, if date time was ised, <c>false</c> otherwise.</returns>
        public bool IsDateTime()
        {
            // True only for a declared DateTime; a string holding date text stays a string to the
            // operators.
            return (ScriptVarType.Name.ToString() == "DateTime");
        }

        /// <summary>
        /// Return value is string
        /// </summary>
        /// <returns><c>true</c>, if string was ised, <c>false</c> otherwise.</returns>
        public bool IsString()
        {
            // Decides the concatenation branch of + and the "" results of -, * and / when the left
            // operand is a string.
            return (ScriptVarType.Name.ToString() == "String");
        }

        /// <summary>
        /// Int32 stays Int32, while other numeric types come back as Double: an Int64 5 yields a
        /// Double 6. Strings, Byte, Char and other types outside IsNumeric and Boolean come back
        /// unchanged.
        /// </summary>
        public static ScriptVar operator ++(ScriptVar var)
        {
            // Only numeric values are incremented; a boolean becomes true
            if (var.IsNumeric())
            {
                // The casts use the implicit conversions, so a value whose conversion fails is
                // logged, read as 0, and the result is 1.
                return var.ScriptVarType == typeof(Int32) ? (ScriptVar)((int)var + 1) : (ScriptVar)((Double)var + 1);
            }
            else if (var.ScriptVarType.Name.ToString() == "Boolean")
            {
                return true;
            }
            else
            {
                return var;
            }
        }

        /// <summary>
        /// Mirrors ++: an UInt32 0 becomes the Double -1 instead of wrapping, and an Int32 stays
        /// Int32.
        /// </summary>
        public static ScriptVar operator --(ScriptVar var)
        {
            // Only numeric values are decremented; a boolean becomes false
            if (var.IsNumeric())
            {
                return var.ScriptVarType == typeof(Int32) ? (ScriptVar)((int)var - 1) : (ScriptVar)((Double)var - 1);
            }
            else if (var.ScriptVarType.Name.ToString() == "Boolean")
            {
                return false;
            }
            else
            {
                return var;
            }
        }

        /// <summary>
        /// Branch order decides the result when operand kinds differ: string first, then boolean,
        /// then DateTime, then numeric. So "a" + 1 gives "a1", int 1 + string "2" gives "12", and
        /// true + 5 gives true.
        /// </summary>
        public static ScriptVar operator +(ScriptVar var1, ScriptVar var2)
        {
            if (var1.IsString() || var2.IsString())
            {
                // Concatenates the ToString texts; a null value contributes nothing, so a null
                // string plus "x" gives "x".
                return var1.ToString() + var2.ToString();
            }
            else if (var1.IsBoolean() || var2.IsBoolean())
            {
                // Any boolean operand, on either side and whatever its value, makes the sum true,
                // unless the other side is a string.
                return true;
            }
            else if (var1.IsDateTime())
            {
                if (var2.IsDateTime())
                {
                    // Adding two DateTimes sums their raw tick counts, each measured from
                    // DateTime.MinValue; a sum below one tick yields default(DateTime).
                    long checkVal = ((PhiDateTime)var1)._inner.Ticks + ((PhiDateTime)var2)._inner.Ticks;
                    if (checkVal < 1)
                    {
                        return default(DateTime);
                    }

                    return new DateTime(checkVal);
                }
                else if (var2.IsNumeric())
                {
                    // A number is taken as seconds at 10,000,000 ticks per second, so 1.5 adds
                    // 15,000,000 ticks. The cast to long truncates toward zero, so 0.00000005 s
                    // adds 0 ticks.
                    long addTicks = (long)((double)var2 * 10000000.0);
                    // A result that would fall below one tick, such as adding a large negative
                    // number of seconds, returns default(DateTime) instead of calling AddTicks.
                    if (((PhiDateTime)var1)._inner.Ticks + addTicks < 1)
                    {
                        return default(DateTime);
                    }

                    return ((PhiDateTime)var1)._inner.AddTicks(addTicks);
                }
            }
            else if (var2.IsDateTime())
            {
                if (var1.IsNumeric())
                {
                    // With the number on the left the same seconds rule applies, so 60 + date
                    // equals date + 60.
                    long addTicks = (long)((double)var1 * 10000000.0);
                    if (((PhiDateTime)var2)._inner.Ticks + addTicks < 1)
                    {
                        return default(DateTime);
                    }

                    return ((PhiDateTime)var2)._inner.AddTicks(addTicks);
                }
            }
            else if (var1.IsNumeric())
            {
                if (var2.IsNumeric())
                {
                    // Only an Int32/Int32 pair stays integral; int 2 + long 3 is computed as a
                    // double and returned as a Double 5.
                    if (var1.ScriptVarType == typeof(Int32) && var2.ScriptVarType == typeof(Int32))
                    {
                        return (int)var1 + (int)var2;
                    }
                    else
                    {
                        return (double)var1 + (double)var2;
                    }
                }
            }
            // Reached for pairs no branch handles, such as Char + Int32 or DateTime + Char. The
            // message names both declared types, and the result is an Int32 0.
            MessageData m = new MessageData(string.Format(StringTable.InvalidOperator, "+",
                var1.ScriptVarType.Name, var2.ScriptVarType.Name), "");
            RuntimeLogger.Log(MessageSeverity.error, m);
            return 0;
        }
        public static ScriptVar operator -(ScriptVar var1, ScriptVar var2)
        {
            // Booleans are checked first, and - has no string branch, so a string minus a number
            // reaches the error path below.
            if (var1.IsBoolean() || var2.IsBoolean())
            {
                return false;
            }
            else if (var1.IsDateTime())
            {
                if (var2.IsDateTime())
                {
                    // Subtracting DateTimes yields a DateTime holding the tick difference, not a
                    // TimeSpan: two dates 30 seconds apart give a DateTime 30 seconds after
                    // DateTime.MinValue. Equal or reversed dates give a difference under one tick
                    // and so default(DateTime).
                    long checkVal = ((PhiDateTime)var1)._inner.Ticks - ((PhiDateTime)var2)._inner.Ticks;
                    if (checkVal < 1)
                    {
                        return default(DateTime);
                    }

                    return new DateTime(checkVal);
                }
                else if (var2.IsNumeric())
                {
                    // The number is in seconds here too, so date - 2 moves back 20,000,000 ticks,
                    // and a result under one tick becomes default(DateTime).
                    long subTicks = (long)((double)var2 * 10000000.0);
                    if (((PhiDateTime)var1)._inner.Ticks - subTicks < 1)
                    {
                        return default(DateTime);
                    }

                    return ((PhiDateTime)var1)._inner.AddTicks(-subTicks);
                }
            }
            else if (var2.IsDateTime())
            {
                if (var1.IsNumeric())
                {
                    // With the number on the left the subtraction still runs from the DateTime, so
                    // 5 - date equals date - 5 seconds.
                    long subTicks = (long)((double)var1 * 10000000.0);
                    if (((PhiDateTime)var2)._inner.Ticks - subTicks < 1)
                    {
                        return default(DateTime);
                    }

                    return ((PhiDateTime)var2)._inner.AddTicks(-subTicks);
                }
            }
            else if (var1.IsNumeric())
            {
                if (var2.IsNumeric())
                {
                    // The result is integral only for Int32/Int32: 7 - 10 gives Int32 -3, while
                    // long 7 - int 10 gives a Double -3.
                    if (var1.ScriptVarType == typeof(Int32) && var2.ScriptVarType == typeof(Int32))
                    {
                        return (int)var1 - (int)var2;
                    }
                    else
                    {
                        return (Double)var1 - (double)var2;
                    }
                }
            }
            MessageData m = new MessageData(string.Format(StringTable.InvalidOperator, "-",
                    var1.ScriptVarType.Name, var2.ScriptVarType.Name), "");
            RuntimeLogger.Log(MessageSeverity.error, m);
            // On failure a string left operand yields "" and anything else an Int32 0, so the
            // error result keeps the left side's kind only for strings.
            if (var1.IsString())
            {
                return "";
            }
            return 0;
        }

        public static ScriptVar operator *(ScriptVar var1, ScriptVar var2)
        {
            if (var1.IsBoolean() || var2.IsBoolean())
            {
                // ToBoolean handles the integer types, float, double, bool, DateTime and string.
                // Other types such as Char always read as false here.
                if (var1.ToBoolean(null) && var2.ToBoolean(null))
                {
                    // With both sides true, the non-boolean side is returned unchanged, left
                    // checked first: true * 7 gives Int32 7, 3.5 * true gives Double 3.5, true *
                    // "abc" gives "abc", and true * true gives Int32 1. A false, zero, "0" or Char
                    // on either side gives Int32 0.
                    if (!var1.IsBoolean())
                    {
                        return var1;
                    }
                    else if (!var2.IsBoolean())
                    {
                        return var2;
                    }
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else if (var1.IsNumeric() && var2.IsNumeric())
            {
                // Int32/Int32 multiplies as int, and any other numeric pair multiplies as double,
                // so int 100000 * long 100000 gives a Double 1E+10.
                if (var1.ScriptVarType == typeof(Int32) && var2.ScriptVarType == typeof(Int32))
                {
                    return (int)var1 * (int)var2;
                }
                else
                {
                    return (double)var1 * (double)var2;
                }
            }
            else
            {
                // Pairs with no boolean that are not both numeric, such as string * int or
                // DateTime * int, are logged. A string left operand returns "" and any other an
                // Int32 0.
                MessageData m = new MessageData(string.Format(StringTable.InvalidOperator, "*",
                    var1.ScriptVarType.Name, var2.ScriptVarType.Name), "");
                RuntimeLogger.Log(MessageSeverity.error, m);
                if (var1.IsString())
                {
                    return "";
                }
                return 0;
            }
        }
        public static ScriptVar operator /(ScriptVar var1, ScriptVar var2)
        {
            if (var1.IsNumeric())
            {
                if (var2.IsNumeric())
                {
                    // The divisor is tested after conversion to double, so Int32 0, Double 0.0 and
                    // -0.0 all count as zero, as does a divisor whose conversion fails and falls
                    // back to 0.0.
                    if ((Double)var2 != 0)
                    {
                        if (var1.ScriptVarType == typeof(Int32) && var2.ScriptVarType == typeof(Int32))
                        {
                            // Int32 division truncates toward zero, so 7 / 2 gives 3 and -7 / 2
                            // gives -3; long 7 / int 2 takes the double path and gives 3.5.
                            return (int)var1 / (int)var2;
                        }
                        else
                        {
                            return (double)var1 / (double)var2;
                        }

                    }
                    else
                    {
                        // Division by zero is logged with its own message rather than
                        // InvalidOperator, and returns Int32 0 whatever the operand types.
                        MessageData m = new MessageData(StringTable.DivideByZero, "");
                        RuntimeLogger.Log(MessageSeverity.error, m);
                        return 0;
                    }
                }
                else
                {
                    // A numeric dividend with a non-numeric divisor, e.g. 6 / "2", is logged and
                    // returns Int32 0.
                    MessageData m = new MessageData(string.Format(StringTable.InvalidOperator, "/",
                        var1.ScriptVarType.Name, var2.ScriptVarType.Name), "");
                    RuntimeLogger.Log(MessageSeverity.error, m);
                    return 0;
                }
            }
            else
            {
                // A non-numeric dividend returns "" for a string and Int32 0 otherwise; the
                // divisor only appears in the message.
                MessageData m = new MessageData(string.Format(StringTable.InvalidOperator, "/",
                    var1.ScriptVarType.Name, var2.ScriptVarType.Name), "");
                RuntimeLogger.Log(MessageSeverity.error, m);
                if (var1.IsString())
                {
                    return "";
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses three tiers. Equal declared types compare the values with CompareTo, differing
        /// numeric types compare as doubles, and anything else compares the ToString texts with
        /// string.CompareTo, which is culture-sensitive. So int 10 &gt; string "9" is false,
        /// because "10" sorts before "9".
        /// </summary>
        public static Boolean operator >(ScriptVar var1, ScriptVar var2)
        {
            if (var1.ScriptVarType == var2.ScriptVarType)
            {
                // CompareTo returns 1 for a null or non-comparable left value, so such a value is
                // greater than anything of its own declared type.
                return var1.CompareTo(var2) > 0;
            }
            else if (var1.IsNumeric())
            {
                if (var2.IsNumeric())
                {
                    return (double)var1 > (double)var2;
                }
            }
            // Also reached when the left side is numeric and the right is not, and when a boolean
            // or DateTime meets a different type.
            return var1.ToString().CompareTo(var2.ToString()) > 0;
        }

        /// <summary>
        /// Same three tiers as &gt;, so equal texts of differing types count as equal: int 5 &gt;=
        /// string "5" is true.
        /// </summary>
        public static Boolean operator >=(ScriptVar var1, ScriptVar var2)
        {
            if (var1.ScriptVarType == var2.ScriptVarType)
            {
                return var1.CompareTo(var2) >= 0;
            }
            else if (var1.IsNumeric())
            {
                if (var2.IsNumeric())
                {
                    return (double)var1 >= (double)var2;
                }
                else
                {
                    return var1.ToString().CompareTo(var2.ToString()) >= 0;
                }
            }
            else
            {
                return var1.ToString().CompareTo(var2.ToString()) >= 0;
            }
        }

        /// <summary>
        /// Same tiers as &gt;, so a DateTime against a string compares the DateTime's
        /// current-culture text, not the instant it holds.
        /// </summary>
        public static Boolean operator <(ScriptVar var1, ScriptVar var2)
        {
            if (var1.ScriptVarType == var2.ScriptVarType)
            {
                // A value that is null or not IComparable makes CompareTo return 1, so < is false
                // for it against anything of the same declared type.
                return var1.CompareTo(var2) < 0;
            }
            else if (var1.IsNumeric())
            {
                if (var2.IsNumeric())
                {
                    return (double)var1 < (double)var2;
                }
                else
                {
                    return var1.ToString().CompareTo(var2.ToString()) < 0;
                }
            }
            else
            {
                return var1.ToString().CompareTo(var2.ToString()) < 0;
            }
        }

        /// <summary>
        /// Same tiers as &lt;. An Int64 2 &lt;= Double 2.0 is true through the double comparison,
        /// where CompareTo on the raw boxed values would throw and return 1.
        /// </summary>
        public static Boolean operator <=(ScriptVar var1, ScriptVar var2)
        {
            if (var1.ScriptVarType == var2.ScriptVarType)
            {
                return var1.CompareTo(var2) <= 0;
            }
            else if (var1.IsNumeric())
            {
                if (var2.IsNumeric())
                {
                    return (double)var1 <= (double)var2;
                }
                else
                {
                    return var1.ToString().CompareTo(var2.ToString()) <= 0;
                }
            }
            else
            {
                return var1.ToString().CompareTo(var2.ToString()) <= 0;
            }

        }

        /// <summary>
        /// Uses four tiers. The same declared type compares values through CompareTo, two numeric
        /// types compare as doubles, a boolean on either side compares truthiness via ToBoolean,
        /// and anything else compares ToString texts. So int 5 == long 5, int 7 == true, string
        /// "false" == false and int 5 == string "5" are all true.
        /// </summary>
        public static Boolean operator ==(ScriptVar var1, ScriptVar var2)
        {
            if (var1.ScriptVarType == var2.ScriptVarType)
            {
                // With equal declared types, a null left value makes CompareTo return 1, so the
                // result is false.
                return var1.CompareTo(var2) == 0;
            }
            else if (var1.IsNumeric() && var2.IsNumeric())
            {
                return (double)var1 == (double)var2;
            }
            else if (var1.IsBoolean() || var2.IsBoolean())
            {
                // A boolean against a string uses the string rules of ToBoolean: "0" and "false"
                // are false and any other text, "" included, is true, so "" == true holds.
                return var1.ToBoolean(null) == var2.ToBoolean(null);
            }
            else
            {
                // The text comparison with string.CompareTo is culture-sensitive, unlike
                // ValueEqualsTo, which compares strings ordinally and ignores case.
                return var1.ToString().CompareTo(var2.ToString()) == 0;
            }
        }

        /// <summary>
        /// Negates == tier by tier, so whenever neither throws, exactly one of == and != is true
        /// for a given pair.
        /// </summary>
        public static Boolean operator !=(ScriptVar var1, ScriptVar var2)
        {

            if (var1.ScriptVarType == var2.ScriptVarType)
            {
                return var1.CompareTo(var2) != 0;
            }
            else if (var1.IsNumeric() && var2.IsNumeric())
            {
                return (double)var1 != (double)var2;
            }
            else if (var1.IsBoolean() || var2.IsBoolean())
            {
                return var1.ToBoolean(null) != var2.ToBoolean(null);
            }
            else
            {
                return var1.ToString().CompareTo(var2.ToString()) != 0;
            }

        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Uses ValueType's default hash, which does not follow the mixed-type equality of ==:
            // int 5 and long 5 are == but need not hash alike.
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="obj" /> is an instance 
        /// of <see cref="ScriptVar" /> and equal to the value of this instance;
        /// otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // ValueType.Equals compares the two fields directly, so it differs from ==: an Int32 5
            // and an Int64 5 are == but not Equals, and so are a string "5" and an int 5.
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns the <see cref="T:System.TypeCode" /> for the value of this instance.
        /// </summary>
        /// <returns>
        /// The <see cref="T:System.TypeCode" /> constant that identifies the type of value
        /// stored in the current <see cref="T:System.ValueType" />
        /// implementation.
        /// </returns>
        public TypeCode GetTypeCode()
        {
            // Answers from the declared type, not the stored value, so a ScriptVar typed Int32 but
            // holding a string reports Int32.
            if (ScriptVarType == typeof(Object))
            {
                return TypeCode.Object;
            }
            else if (ScriptVarType == typeof(Byte))
            {
                return TypeCode.Byte;
            }
            else if (ScriptVarType == typeof(SByte))
            {
                return TypeCode.SByte;
            }
            else if (ScriptVarType == typeof(Int16))
            {
                return TypeCode.Int16;
            }
            else if (ScriptVarType == typeof(UInt16))
            {
                return TypeCode.UInt16;
            }
            else if (ScriptVarType == typeof(Int32))
            {
                return TypeCode.Int32;
            }
            else if (ScriptVarType == typeof(UInt32))
            {
                return TypeCode.UInt32;
            }
            else if (ScriptVarType == typeof(Int64))
            {
                return TypeCode.Int64;
            }
            else if (ScriptVarType == typeof(UInt64))
            {
                return TypeCode.UInt64;
            }
            else if (ScriptVarType == typeof(Single))
            {
                return TypeCode.Single;
            }
            else if (ScriptVarType == typeof(Double))
            {
                return TypeCode.Double;
            }
            else if (ScriptVarType == typeof(Decimal))
            {
                return TypeCode.Decimal;
            }
            else if (ScriptVarType == typeof(DateTime))
            {
                return TypeCode.DateTime;
            }
            else if (ScriptVarType == typeof(Char))
            {
                return TypeCode.Char;
            }
            else if (ScriptVarType == typeof(String))
            {
                return TypeCode.String;
            }
            else if (ScriptVarType == typeof(Boolean))
            {
                return TypeCode.Boolean;
            }

            // A null declared type, or any type not listed such as a custom class, gives
            // TypeCode.Empty.
            return TypeCode.Empty;

        }

        /// <summary>
        /// Compares the stored value with text by parsing the text into the value's runtime type,
        /// not the declared type; a null stored value makes GetType throw NullReferenceException.
        /// </summary>
        public Boolean ValueEqualsTo(String input)
        {

            Object convertedInput = this.scriptVarValue;
            TypeCode typeCode = Type.GetTypeCode(convertedInput.GetType());
            String strConverted;

            int intConvert = 0;
            int intRetVal = 0;

            long longConvert = 0;
            double doubleConvert = 0;
            float floatConvert = 0;

            bool boolConvert = false;

            DateTime dateTimeConverted;

            switch (typeCode)
            {
                case TypeCode.Int32:
                    // Parsing uses the current culture and allows surrounding whitespace, so " 5 "
                    // matches an Int32 5 but "5.0" fails to parse and gives false.
                    if (!Int32.TryParse(input, out intRetVal))
                    {
                        return false;
                    }
                    return intRetVal == (int)convertedInput;

                case TypeCode.Int64:
                    if (!Int64.TryParse(input, out longConvert))
                    {
                        return false;
                    }
                    return longConvert == (long)convertedInput;

                case TypeCode.Single:
                    if (!Single.TryParse(input, out floatConvert))
                    {
                        return false;
                    }
                    // Equality is exact after parsing, so text that parses to a neighbouring float
                    // does not match.
                    return floatConvert == (Single)convertedInput;

                case TypeCode.Double:
                    if (!Double.TryParse(input, out doubleConvert))
                    {
                        return false;
                    }
                    // Doubles also compare exactly, and a stored NaN never matches, since NaN ==
                    // NaN is false.
                    return doubleConvert == (Double)convertedInput;


                case TypeCode.DateTime:
                    if (!DateTime.TryParse(input, out dateTimeConverted))
                    {
                        return false;
                    }
                    // DateTime.TryParse reads the text with the current culture; == compares
                    // ticks, so a parsed date without a time matches only a stored value at
                    // midnight.
                    return dateTimeConverted == (DateTime)convertedInput;

                case TypeCode.Boolean:
                    // bool.TryParse accepts "true" and "false" in any letter case; other text
                    // falls back to an integer parse.
                    if (!bool.TryParse(input, out boolConvert))
                    {
                        if (!Int32.TryParse(input, out intConvert))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return boolConvert == (bool)convertedInput;
                    }

                    // 1 or 0 should work as true or false
                    if (intConvert == 1 || intConvert == 0)
                    {
                        return (intConvert == 1) == (bool)convertedInput;
                    }

                    // Integers other than 0 and 1, such as "2", never match a boolean.
                    return false;

                default:
                    // Types without a case, including Int16, UInt32, Char and Decimal, arrive here
                    // with strConverted null, so they match only a null or empty input; a UInt32 5
                    // does not equal "5".
                    strConverted = (convertedInput as string);

                    if (string.IsNullOrEmpty(input) && string.IsNullOrEmpty(strConverted))
                    {
                        return true;
                    }
                    else if (input != null && strConverted != null)
                    {
                        // Strings match ordinally ignoring case, so "ABC" equals "abc"; a null
                        // stored string matches "" through the branch above.
                        return string.Equals(input, strConverted, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// The value is cast according to ScriptVarType. If the stored value has another runtime
        /// type, the unboxing cast throws InvalidCastException, and nothing here catches it.
        /// Declared types not listed here, such as Char, always give false.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            bool retVal = false;
            if(ScriptVarType == typeof(Int32))
            {
                // Int32 is tested with a direct unboxing cast, while the other integer types go
                // through Convert.ToDecimal, which also accepts convertible values of other
                // runtime types.
                retVal = ((int)scriptVarValue != 0);
            }
            else if (ScriptVarType == typeof(Int16) || ScriptVarType == typeof(Int64) || ScriptVarType == typeof(UInt16) ||
                     ScriptVarType == typeof(UInt32) || ScriptVarType == typeof(UInt64))
            {
                // Convert.ToDecimal widens these integer types without loss, so a UInt64 above
                // Int64.MaxValue still tests correctly against 0.
                retVal = (Convert.ToDecimal(scriptVarValue) != 0);
            }
            else if (ScriptVarType == typeof(float))
            {
                retVal = ((float)scriptVarValue != 0);
            }
            else if (ScriptVarType == typeof(double))
            {
                retVal = ((double)scriptVarValue != 0);
            }
            else if (ScriptVarType == typeof(bool))
            {
                retVal =  ((bool)scriptVarValue);
            }
            else if (ScriptVarType == typeof(DateTime))
            {
                // A stored DateTime always has non-empty text, so DateTime.MinValue counts as true
                // too.
                retVal = (ToString() != "");
            }
            else if (ScriptVarType == typeof(string))
            {
                // Only "0" and "false" in any letter case (via culture-sensitive ToUpper) are
                // false; "", "no", "00" and " false" are all true.
                if (ToString() == "0")
                {
                    return false;
                }
                else if (ToString().ToUpper() == "FALSE")
                {
                    return false;
                }

                return true;
            }
            // Byte, Decimal and a null declared type also keep the initial false.
            return retVal;
        }
        public byte ToByte(IFormatProvider provider)
        {
            return 0;
        }

        public char ToChar(IFormatProvider provider)
        {
            char retVal = '\0';
            try
            {
                // Follows the same rules as the implicit Char conversion; the provider is ignored,
                // and failures log with target "char" and return '\0'.
                retVal = Convert.ToChar(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                    ScriptVarType != null ? ScriptVarType.Name : "var", "char", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
            }
            return retVal;
        }
        public DateTime ToDateTime(IFormatProvider provider)
        {
            DateTime retVal = DateTime.MinValue;
            try
            {
                // The provider argument is not passed on, so strings parse with the current
                // culture; any failure is logged and DateTime.MinValue is kept.
                retVal = Convert.ToDateTime(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                    ScriptVarType != null ? ScriptVarType.Name : "var", "DateTime", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                retVal = DateTime.MinValue;
            }
            return retVal;
        }
        public decimal ToDecimal(IFormatProvider provider)
        {
            return 0;
        }
        public double ToDouble(IFormatProvider provider)
        {
            double retVal = 0.0;
            try
            {
                // The provider is not forwarded, so text such as "1,5" is read with the current
                // culture's separators; a failure logs with target "double" and returns 0.0.
                retVal = Convert.ToDouble(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                    ScriptVarType != null ? ScriptVarType.Name : "var",
                    "double", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                retVal = 0.0;
            }
            return retVal;
        }
        public short ToInt16(IFormatProvider provider)
        {
            return 0;
        }
        public int ToInt32(IFormatProvider provider)
        {
            int retVal = 0;
            try
            {
                // Reached when System.Convert.ToInt32 is given a boxed ScriptVar. There is no
                // "?????" or empty-text guard as in the implicit int conversion, so "" throws
                // FormatException, is logged and gives 0, while a null value gives 0 directly.
                retVal = Convert.ToInt32(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                      ScriptVarType != null ? ScriptVarType.Name : "var", "Int32", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                retVal = 0;
            }

            return retVal;
        }
        public long ToInt64(IFormatProvider provider)
        {
            Int64 retVal = 0;
            try
            {
                // Failures log with the target name "Int64" and return 0; the provider is ignored.
                retVal = Convert.ToInt64(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                      ScriptVarType != null ? ScriptVarType.Name : "var", "Int64", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                retVal = 0;
            }
            return retVal;
        }
        public sbyte ToSByte(IFormatProvider provider)
        {
            return 0;
        }
        public float ToSingle(IFormatProvider provider)
        {
            return 0f;
        }
        public string ToString(IFormatProvider provider)
        {
            // A null value is not mapped to "" here as in ToString(), so calling ToString on it
            // throws NullReferenceException. The provider is ignored, so formatting follows the
            // value's own ToString.
            return scriptVarValue.ToString();
        }
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return null;
        }
        public UInt16 ToUInt16(IFormatProvider provider)
        {
            UInt16 convertedVar = 0;
            try
            {
                // Follows the range rule of the implicit UInt16 conversion: anything outside
                // 0..65535 is logged and returns 0.
                convertedVar = Convert.ToUInt16(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                        ScriptVarType != null ? ScriptVarType.Name : "var", "Uint16", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                convertedVar = 0;
            }
            return convertedVar;
        }
        public UInt32 ToUInt32(IFormatProvider provider)
        {
            UInt32 convertedVar = 0;
            try
            {
                // Values that are negative or above 4294967295 are logged and return 0.
                convertedVar = Convert.ToUInt32(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(
                    string.Format(StringTable.ScriptVarException,
                        ScriptVarType != null ? ScriptVarType.Name : "var", "UInt32", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                convertedVar = 0;
            }
            return convertedVar;
        }
        public UInt64 ToUInt64(IFormatProvider provider)
        {
            UInt64 convertedVar = 0;
            try
            {
                // Negative values, or doubles that round outside UInt64's range, are logged with
                // target "UInt64" and return 0.
                convertedVar = Convert.ToUInt64(scriptVarValue);
            }
            catch (Exception e)
            {
                var m = new MessageData(string.Format(StringTable.ScriptVarException,
                    ScriptVarType != null ? ScriptVarType.Name : "var", "UInt64", e), RuntimeSource.System.ToString(), e);
                RuntimeLogger.Log(MessageSeverity.error, m);
                convertedVar = 0;
            }
            return convertedVar;
        }
    }
}
