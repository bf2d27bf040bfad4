/*
 * A string tag that reports EnumTagType.String and does no alarm checking. Clone copies each
 * public readable and writable property from this instance onto the base clone by reflection, then
 * calls Init(true) on the copy.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace TagTypes
{
	[DataContract(Name = "TagString", Namespace = "Kernel.Tag")]
	internal class TagString : Kernel.Tag.AbstractTag, Kernel.Tag.ITagString
	{
		public TagString(bool c) : base(c)
		{
        }

		public TagString() : base(false)
		{
		}

		public override Kernel.Tag.EnumTagType Type
		{
			get
			{
				return Kernel.Tag.EnumTagType.String;
			}
		}

		public override string StringType
		{
			get
			{
				return "String";
			}
		}

		protected override void CheckValueAlarm()
		{
		}

		public override object Clone()
		{
			TagString c = base.Clone() as TagString;
			PropertyInfo[] properties = c.GetType().GetProperties();
			for (int i = 0; i < properties.Length; i++)
			{
				PropertyInfo propertyInfo = properties[i];
				// Read-only and write-only properties are skipped and keep whatever base.Clone
				// gave them.
				if (propertyInfo.CanRead && propertyInfo.CanWrite)
				{
					propertyInfo.SetValue(c, propertyInfo.GetValue(this, null), null);
				}
			}
			c.Init(true);
			return c;
		}
	}
}
