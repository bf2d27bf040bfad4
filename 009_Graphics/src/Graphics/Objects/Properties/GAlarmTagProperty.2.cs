/*
 * Value type that holds one alarm tag property: its index, name, group flag and subscription flag,
 * set by the constructor or by a data-contract serializer.
 */
using System;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Serialized data is matched on the contract name "GAlarmProperty", not the type name, so
    /// changing it stops stored payloads from being read.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "GAlarmProperty", Namespace = "Graphics.Objects.Properties")]
    public struct GAlarmTagProperty 
    {
        /// <summary>
        /// Callers that omit subscribe get true.
        /// </summary>
        public GAlarmTagProperty(int index, string name, bool isGroupProperty, bool subscribe = true)
        {
            Index = index;
            Name = name;
            IsGroupProperty = isGroupProperty;
            Subscribe = subscribe;
        }

        #region [Свойства]

        [System.Runtime.Serialization.DataMember(Name = "Index")]
        public int Index;

        [System.Runtime.Serialization.DataMember(Name = "Name")]
        public string Name;

        [System.Runtime.Serialization.DataMember(Name = "IsGroupProperty")]
        public bool IsGroupProperty;

        [System.Runtime.Serialization.DataMember(Name = "Subscribe")]
        public bool Subscribe;

        #endregion
    }
}
