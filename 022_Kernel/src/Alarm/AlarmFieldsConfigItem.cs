/*
 * Holds a field number and an array of indexes, serialized as a data contract with Fields before
 * Indexes; Fields starts at zero and Indexes at null until set.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Kernel.Alarm
{
    [Serializable]
    [DataContract(Name = "AlarmFieldsConfigItem", Namespace = "Kernel.Alarm")]
    public class AlarmFieldsConfigItem
    {
        [DataMember(Name = "Fields", Order = 1)]
        private int _Fields;
		public int Fields
		{
			get
			{
				return _Fields;
			}
			set
			{
				_Fields = value;
			}
		}
        [DataMember(Name = "Indexes", Order = 2)]
        private int[] _Indexes;
		public int[] Indexes
		{
			get
			{
				return _Indexes;
			}
			set
			{
				_Indexes = value;
			}
		}
	}
}
