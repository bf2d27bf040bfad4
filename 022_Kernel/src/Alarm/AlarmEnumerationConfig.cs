/*
 * Describes one alarm enumeration entry: the raw value to match, plus the message, priority, state
 * and type attached to it. Each property setter ignores an unchanged value and otherwise raises
 * PropertyChanged with the property name. Entries round-trip through Json.NET, are copied with
 * Clone, rendered as a readable rule by GetLabelInfo and cleared by Dispose.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Kernel.Alarm
{
    public class AlarmEnumerationConfig : INotifyPropertyChanged
    {

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Comparing first means writing the same value again raises no change event; the
                // other setters follow the same pattern.
                if (_value == value)
                {
                    return;
                }
                _value = value;
                this.SetChanged("Value");
            }
        }
        private string _value;

        /// <summary>
        /// 描述信息
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message == value)
                {
                    return;
                }
                _message = value;
                this.SetChanged("Message");
            }
        }
        private string _message;


        /// <summary>
        /// 级别
        /// </summary>
        public int Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                if (_priority == value)
                {
                    return;
                }
                _priority = value;
                this.SetChanged("Priority");
            }
        }
        private int _priority;

        /// <summary>
        /// 状态
        /// </summary>
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state == value)
                {
                    return;
                }
                _state = value;
                this.SetChanged("State");
            }
        }
        private string _state;

        /// <summary>
        /// 类型
        /// </summary>
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type == value)
                {
                    return;
                }
                _type = value;
                this.SetChanged("Type");
            }
        }
        private string _type;

        public bool IsEmptyValue()
        {
            // Null and empty both count as no value, and after Dispose this returns true because
            // the value has been nulled.
            return String.IsNullOrEmpty(_value);
        }


        public AlarmEnumerationConfig()
        {
            // Sets the field directly, so a new entry starts as Active without raising
            // PropertyChanged.
            _state = AlarmEnumeratorStates.Active.ToString();
        }


        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this); ;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static AlarmEnumerationConfig Deserialize(string json)
        {
            AlarmEnumerationConfig config;
            // Null or empty input gives a new entry with only State set to Active; otherwise
            // Json.NET builds the entry through the parameterless constructor and then assigns the
            // properties found in the JSON, so a missing State stays Active.
            if (String.IsNullOrEmpty(json))
            {
                config = new AlarmEnumerationConfig();
            }
            else
            {
                config = JsonConvert.DeserializeObject<AlarmEnumerationConfig>(json);
            }
            return config;
        }

        public string GetLabelInfo()
        {
            // Doubled braces print literal braces. With Value 3, Message Open, Priority 2, State
            // Active and Type Limit, the result is: if value == 3  { "Message": "Open",
            // "Priority": "2", "State": "Active", "Type": "Limit" }. The value is unquoted, but
            // the priority is quoted.
            return string.Format("if value == {0}  {{ \"Message\": \"{1}\", \"Priority\": \"{2}\", \"State\": \"{3}\", \"Type\": \"{4}\" }}",
                this._value, this._message, this._priority, this._state, this._type);
        }

        public AlarmEnumerationConfig Clone()
        {
            // Values go through the setters, but the new entry has no subscribers yet, so nothing
            // is notified, and event handlers are not copied.
            var ret = new AlarmEnumerationConfig() { Value = this.Value, Priority = this.Priority, Message = this.Message, State = this.State, Type = this.Type };
            return ret;
        }

        #region 发送属性变更通知
        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void SetChanged(string prop)
        {
            // The event is null while nobody has subscribed, so this check prevents a
            // NullReferenceException.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion

        #region 释放资源
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool _disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls harmless; when disposing is false, only the flag is
            // set.
            if (!_disposed)
            {
                if (disposing)
                {
                    this._value = null;
                    this._message = null;
                    this._type = null;
                    this._state = null;
                }
                _disposed = true;
            }
        }
        #endregion
    }
}
