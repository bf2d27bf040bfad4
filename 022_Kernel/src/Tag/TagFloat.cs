/*
 * Provides the float kind of numeric tag: it reports Float as its type, accepts the Integer type
 * name as compatible, and clones by copying properties onto the base clone before initializing it
 * again.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Kernel.Tag
{
    /// <summary>
    /// 浮点数变量
    /// </summary>
    [DataContract(Name = "TagFloat", Namespace = "Kernel.Tag")]
    public class TagFloat : TagNumeric
    {
        public override EnumTagType Type { get { return EnumTagType.Float; } }

        public override string StringType { get { return EnumTagType.Float.ToString(); } }

        protected override bool IsTypeCompatible(string s)
        {
            // The comparison ignores case, so "integer" also matches; any other name falls back to
            // the numeric base rule.
            if (string.Compare(s, EnumTagType.Integer.ToString(), true) == 0)
            {
                return true;
            }
            return base.IsTypeCompatible(s);
        }

        public TagFloat(bool bInit)
            : base(bInit)
        {
        }

        public TagFloat()
            : base(false)
        {
        }

        public override object Clone()
        {
            TagFloat t = base.Clone() as TagFloat;
            var properties = t.GetType().GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                var property = properties[i];
                // Only public properties with both a getter and a setter are copied from this
                // instance; the others keep what the base clone set.
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(t, property.GetValue(this, null), null);
                }
            }
            initClone(t);

            t.Init(true);
            t.InitLocal();
            
            return t;
        }
    }
}
