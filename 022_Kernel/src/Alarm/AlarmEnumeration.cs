/*
 * Holds a named list of alarm enumeration items and a hex formatting flag, and converts the whole
 * set to and from JSON with Json.NET. Clone builds a copy in which every item is itself cloned.
 * Dispose releases the items the set owns, so disposing a clone leaves the original's items
 * intact.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kernel.Alarm
{
    public class AlarmEnumeration
    {
        // 枚举名称
        private string _name;
        // 格式化为16进制? 仅当数值类型为整数时有效
        private bool _int_as_hex;
        /// <summary>
        /// Starts as an empty list, but the Items setter and Dispose can both leave it null, and
        /// Clone treats null as an empty list.
        /// </summary>
        private List<AlarmEnumerationConfig> _enumeration_items = new List<AlarmEnumerationConfig>();

        /// <summary>
        /// 枚举名称。例如 LimitSwitchState
        /// </summary>
        public string Name
        {
            get { return _name; }
            // Skips the assignment when the name is unchanged; unlike the item properties, it
            // raises no change notification.
            set { if (_name == value) { return; } _name = value;  }
        }

        /// <summary>
        /// 枚举项列表
        /// </summary>
        public List<AlarmEnumerationConfig> Items
        {
            get
            {
                return _enumeration_items;
            }
            set
            {
                _enumeration_items = value;
            }
        }

        /// <summary>
        /// 格式化为16进制? 仅当数值类型为整数时有效
        /// </summary>
        public bool IntAsHex
        {
            get
            {
                return _int_as_hex;
            }
            set
            {
                _int_as_hex = value;
            }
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
        public static AlarmEnumeration Deserialize(string json)
        {
            AlarmEnumeration config;
            // A null or empty string yields a fresh default object, with an empty item list and
            // IntAsHex false, instead of being passed to Json.NET.
            if (String.IsNullOrEmpty(json))
            {
                config = new AlarmEnumeration();
            }
            else
            {
                config = JsonConvert.DeserializeObject<AlarmEnumeration>(json);
            }
            return config;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public AlarmEnumeration Clone()
        {
            // Items are cloned one by one into a new list, so editing or disposing the copy's
            // items leaves the source's items untouched.
            var ret = new AlarmEnumeration() { Name = this._name, IntAsHex = this._int_as_hex, Items = Items == null? new List<AlarmEnumerationConfig>() : this.Items.Select(item => item.Clone()).ToList() };
            return ret;
        }

        #region 释放资源
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool _disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    this._name = null;
                    // Disposes each item before clearing the list and then drops it, so Items
                    // reads null afterwards and a later Clone returns an empty list.
                    if (this._enumeration_items != null)
                    {
                        foreach (var item in this._enumeration_items)
                        {
                            item.Dispose();
                        }
                        this._enumeration_items.Clear();
                        this._enumeration_items = null;
                    }

                }
                _disposed = true;
            }
        }
        #endregion

    }
}
