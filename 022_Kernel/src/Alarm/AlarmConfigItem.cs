/*
 * Holds one alarm configuration entry: a tag name and a list of field configuration entries,
 * serializable as [Serializable] and as a data contract with TagName ordered before Fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Kernel.Alarm
{
    [Serializable]
    [DataContract(Name = "AlarmConfigItem", Namespace = "Kernel.Alarm")]
    public class AlarmConfigItem
    {
        [DataMember(Name = "TagName", Order = 1)]
        private string _TagName;
		public string TagName
		{
			get
			{
				return _TagName;
			}
			set
			{
				_TagName = value;
			}
		}
        [DataMember(Name = "Fields", Order = 2)]
        private List<AlarmFieldsConfigItem> _Fields;
		public List<AlarmFieldsConfigItem> Fields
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
		/// <summary>
		/// Starts Fields as an empty list so entries can be added at once; the setter can still
		/// replace it with null.
		/// </summary>
		public AlarmConfigItem()
		{
            _Fields = new List<AlarmFieldsConfigItem>();
        }
	}
}
