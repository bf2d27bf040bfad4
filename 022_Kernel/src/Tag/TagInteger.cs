/*
 * Mirrors the float tag for integers: an internal numeric tag that also implements IIntegerTag,
 * treats the Float type name as compatible, and clones through a property copy followed by
 * initialization.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.Serialization;
namespace Kernel.Tag
{
    /// <summary>
    /// 整型变量
    /// </summary>
    [DataContract(Name = "TagInteger", Namespace = "Kernel.Tag")]
    class TagInteger : TagNumeric, IIntegerTag
    {
        public override EnumTagType Type { get { return EnumTagType.Integer; } }

        public override string StringType { get { return EnumTagType.Integer.ToString(); } }

        protected override bool IsTypeCompatible(string s)
        {
            // The comparison ignores case, so "FLOAT" also matches; any other name goes to the
            // base check.
            if (string.Compare(s, EnumTagType.Float.ToString(), true) == 0)
            {
                return true;
            }
            return base.IsTypeCompatible(s);
        }

        public TagInteger(bool bInit)
            : base(bInit)
        {
        }
        public TagInteger()
            : base(false)
        {
        }

        public override object Clone()
        {
            TagInteger t = base.Clone() as TagInteger;
            var properties = t.GetType().GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                var property = properties[i];
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(t, property.GetValue(this, null), null);
                }
            }
            // Called only after the property copy and before Init(true) and InitLocal(), so those
            // two steps run on a copy that already holds this tag's values.
            initClone(t);

            t.Init(true);
            t.InitLocal();

            return t;
        }
    }
}
