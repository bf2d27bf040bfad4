using System;
using System.Threading;

namespace Kernel.Tag
{
    /// <summary>
    ///  Defines a read-only characteristic element of a tag (e.g., data type N, tag type, scan class, units, or description).
    ///  <remarks>
    ///   Properties differ from ConfigElements because they can be used for run-time interaction. All properties are saved with
    ///   the containing tag.
    ///  </remarks>
    /// </summary>
    public partial class TagProperty : ITagProperty, IComparable, IDisposable, ICloneable
    {
        #region Public Events

        public event PropertyChangingHandler Changing
        {
            add
            {
                // Handlers are added and removed with a compare-exchange retry loop, so concurrent
                // subscribers never lose each other's updates and no lock is taken. The loop
                // repeats whenever another thread replaced the delegate between the read and the
                // swap.
                PropertyChangingHandler current = _propertyChanging;
                PropertyChangingHandler previous;
                do
                {
                    previous = current;
                    var combined = (PropertyChangingHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref _propertyChanging, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                PropertyChangingHandler current = _propertyChanging;
                PropertyChangingHandler previous;
                do
                {
                    previous = current;
                    var reduced = (PropertyChangingHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref _propertyChanging, reduced, previous);
                }
                while (current != previous);
            }
        }

        public event CanChangingHandler CanChanging
        {
            add
            {
                // This uses the same lock-free retry pattern as Changing.
                CanChangingHandler current = _canChanging;
                CanChangingHandler previous;
                do
                {
                    previous = current;
                    var combined = (CanChangingHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref _canChanging, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                CanChangingHandler current = _canChanging;
                CanChangingHandler previous;
                do
                {
                    previous = current;
                    var reduced = (CanChangingHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref _canChanging, reduced, previous);
                }
                while (current != previous);
            }
        }

        #endregion Public Events

        #region Public Properties

        /// <summary>

        /// Id клиента инициировавшего запись
        /// </summary>

        public string FromViewerId {
            get { return _clientId; }
            set { _clientId = value; }
        }

        /// <summary>
        /// Требует ли изменившееся свойство полной синхронизации
        /// </summary>
        public bool NeedsSync
        {
            // The getter and setter lock on this instance. Any other code that locks the same
            // TagProperty therefore serializes with them.
            get { lock (this) { return _needsSync; } }
            set { lock (this) { _needsSync = value; } }
        }

        /// <summary>
        /// Изменение свойства вызвано обновлением его состояния/качества
        /// </summary>
        public bool UpdateQuality
        {
            get { return _updateQuality; }
        }

        /// <summary>
        /// Sets a property value from a communication driver's worker thread. Raised *_ChangingEvent, then *_ChangedEvent is raised.
        /// <value>Any value (float, int, bool, string or DateTime) depending on the TagProperty.Type.</value>
        /// </summary>
        public object ValueComm
        {
            set
            {
                // This flag marks the write as a driver state/quality update for the duration of
                // the call, so UpdateQuality is true only while SetValue and the follow-up run on
                // this thread. It is cleared afterwards, and it stays set if SetValue throws.
                _updateQuality = true;
                SetValue(value, true, true); // true- syn (set ChangedEvent), true - isRead (Коммуникационные драйверы работают с любыми свойствами)
                // The follow-up call is made only when the _valueChanged field is false.
                if (!_valueChanged)
                {
                    RefreshOwnerQualityTimestamp();
                }
                _updateQuality = false;
            }
        }


        /// <summary>
        /// Sets a property value from client
        /// </summary>
        /// <param name="value">Any value (float, int, bool, string or DateTime) depending on the TagProperty.Type.</param>
        /// <param name="clientId">Id of viewer client</param>
        public void SetValueFromClient(object value, string clientId)
        {
            // The client id is stored before the write so that handlers raised by SetValue can see
            // which viewer initiated it. It is not cleared afterwards, so it remains set for later
            // writes that come from other sources.
            _clientId = clientId;
            SetValue(value,false, true); //false - async ( raise Events Changing and Changed), isRead = true (Если изменения tag статические, то его могут менять из вьюверов)
        }

        /// <summary>
        /// Sets a property value from Kernel duplicate server
        /// </summary>
        /// <param name="value">Any value (float, int, bool, string or DateTime) depending on the TagProperty.Type.</param>
        public void SetValueFromRedundantServer(object value)
        {
            // A replicated write passes false as the third argument, unlike application, driver
            // and client writes, which all pass true. The Changing handlers are still raised.
            SetValue(value, true, false); //  true - syn (set ChangedEvent), isRead = false  но вызываются Changingобработчики !!!!
        }

        /// <summary>
        /// A tag property value to be accessed by user DLL functions and events and by client applications.
        /// <value>Any value (float, int, bool, string or DateTime) depending on the TagProperty.Type.</value>
        /// </summary>
        public object Value
        {
            get
            {
                // Float tags are returned through ValueReal, so readers always get a double no
                // matter whether the raw value was stored as text, a float or an int.
                if (_type == EnumTagType.Float)
                {
                    return ValueReal;
                }
                return _value;
            }
            set
            {
                SetValue(value, true, true); //  sync = true (mean OnChanged for all subscribers) , isRead = true (application can set properties)
            }
        }

        /// <summary>
        /// Converts a property value to int.
        /// </summary>
        public Int32 ValueInt
        {
            get
            {
                var Temp = 0;

                try
                {
                    // The conversion is based on Value, so Float tags are rounded from the parsed
                    // double. Null gives 0, and values that are unparsable or out of range also
                    // give 0 instead of throwing.
                    Temp = Convert.ToInt32(Value);
                }
                catch
                {
                    Temp = 0;
                }

                return Temp;
            }
            set
            {
                SetValue(value, true, true); //  true - syn (set ChangedEvent), true – для записи из приложений
            }
        }

        /// <summary>
        /// Converts a property value to its float.
        /// </summary>
        public double ValueReal
        {
            get
            {
                double Temp = 0;

                try
                {
                    // Boolean raw values are converted directly (true gives 1.0, false gives 0.0),
                    // because their text form would not parse as a number.
                    if (Type == EnumTagType.Boolean)
                    {
                        Temp = Convert.ToDouble(_value);
                    }
                    else
                    {
                        // Non-Boolean values go through their text form. The separator swap lets
                        // "3,5" and "3.5" both parse under either culture, but a value that has
                        // thousands separators will have them swapped as well.
                        var sTemp = _value.ToString();

                        if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "." && sTemp.Contains(","))
                            sTemp = sTemp.Replace(",", ".");

                        if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," && sTemp.Contains("."))
                            sTemp = sTemp.Replace(".", ",");

                        // Any parse failure, or a null raw value (ToString throws), makes the
                        // getter return 0.
                        Temp = Convert.ToDouble(sTemp);
                    }
                }
                catch
                {
                    Temp = 0;
                }

                return Temp;
            }
            set
            {
                SetValue(value, true, true); //  true - syn (set ChangedEvent), true – для записи из приложений
            }
        }

        /// <summary>
        /// Converts a property value to bool.
        /// </summary>
        public bool ValueBool
        {
            get
            {
                bool Temp = false;

                try
                {
                    // A null value gives false, and text other than "True" or "False" also gives
                    // false.
                    Temp = Convert.ToBoolean(Value);
                }
                catch
                {
                    Temp = false;
                }

                return Temp;
            }
            set
            {
                SetValue(value, true, true); //  true - syn (set ChangedEvent), true – для записи из приложений
            }
        }

        /// <summary>
        /// Converts a property value to string.
        /// </summary>
        public string ValueString
        {
            get
            {
                var Temp = "";

                try
                {
                    var o = Value;
                    // A null value is reported as an empty string, never as null.
                    if (o == null)
                        o = "";
                    Temp = o.ToString();
                }
                catch
                {
                    Temp = "";
                }

                return Temp;
            }
            set
            {
                SetValue(value, true, true); //  true - syn (set ChangedEvent), true – для записи из приложений
            }
        }

        /// <summary>
        /// Converts a property value to date and time.
        /// </summary>
        public DateTime ValueDateTime
        {
            get
            {
                var Temp = new DateTime();

                //Try and convert to DateTime
                try
                {
                    Temp = Kernel.Helpers.TimeZoneHelper.GetDateFromTimeZone(Convert.ToDateTime(Value));
                }
                catch
                {
                    Temp = DateTime.MinValue;
                }

                return Temp;
            }
            set
            {
                SetValue(value, true, true);
            }
        }

        /// <summary>
        /// Номер, по которому совершается обращение к конфигурации внешнего оборудования для определения формата этого свойства. (Для асинхронных драйверов).
        /// </summary>
        public byte Index
        {
            // Index is a byte, so it only holds values from 0 to 255.
            get => _propIndex;
            set => _propIndex = value;
        }

        /// <summary>
        /// Введенный пользователем тег использный в коде модулей пользователей, библиотеки клиента (viewer/dlls), скриптах.
        /// </summary>
        public object Tag {
            get => _tag;
            set => _tag = value;
        }
        #endregion Public Properties
    }
}
