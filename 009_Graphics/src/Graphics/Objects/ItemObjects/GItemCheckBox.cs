using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// A check box cell of a multi-tag viewer column: declared nowhere in the first commit, written from
    /// its callers. Value gives the check for the row (0 and false uncheck it); Text the caption. When
    /// Value is the row's value itself ("val"), checking the box writes the row's tag.
    /// </summary>
    [DataContract(Name = "GItemCheckBox", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemCheckBox : AbstractItemGraphicObject
    {
        [DataMember(Name = "Text")]
        private GItemExpr text;

        [DataMember(Name = "Value")]
        private GItemExpr value;

        private CheckBox checkBox;

        public GItemCheckBox()
        {
            text = new GItemExpr(false) { Expression = "val" };
            value = new GItemExpr(false) { Expression = "val" };
        }

        [OnDeserialized]
        private void OnCheckDeserialized(StreamingContext context)
        {
            if (text == null) text = new GItemExpr(false) { Expression = "val" };
            if (value == null) value = new GItemExpr(false) { Expression = "val" };
        }

        public GItemExpr Text
        {
            get { return text; }
            set { SetChanging("Text"); text = value; SetChanged("Text"); }
        }

        public GItemExpr Value
        {
            get { return value; }
            set { SetChanging("Value"); this.value = value; SetChanged("Value"); }
        }

        [Browsable(false)]
        public override FrameworkElement Component
        {
            get { return checkBox ??= new CheckBox(); }
        }

        [Browsable(false)]
        public override string ObjectType
        {
            get { return StringTable.ItemObject_CheckBox; }
        }

        protected override IEnumerable<GExpr> GetExpressions()
        {
            if (text != null) yield return text;
            if (value != null) yield return value;
        }

        public override object Clone()
        {
            GItemCheckBox clone = (GItemCheckBox)base.Clone();
            clone.text = text?.Clone() as GItemExpr;
            clone.value = value?.Clone() as GItemExpr;
            clone.checkBox = null;
            return clone;
        }
    }
}
