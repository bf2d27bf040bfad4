using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// A button cell of a multi-tag viewer column: declared nowhere in the first commit, written from its
    /// callers. Its caption is its expression's value for the row; pressing it runs the cell's mouse
    /// scripts on the row's value (after the viewer's electronic signature, when one is configured).
    /// </summary>
    [DataContract(Name = "GItemButton", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemButton : AbstractItemGraphicObject
    {
        [DataMember(Name = "Text")]
        private GItemExpr text;

        private Button button;

        public GItemButton()
        {
            text = new GItemExpr(false) { Expression = "val" };
        }

        [OnDeserialized]
        private void OnTextDeserialized(StreamingContext context)
        {
            if (text == null) text = new GItemExpr(false) { Expression = "val" };
        }

        public GItemExpr Text
        {
            get { return text; }
            set { SetChanging("Text"); text = value; SetChanged("Text"); }
        }

        [Browsable(false)]
        public override FrameworkElement Component
        {
            get { return button ??= new Button(); }
        }

        [Browsable(false)]
        public override string ObjectType
        {
            get { return StringTable.ItemObject_Button; }
        }

        protected override IEnumerable<GExpr> GetExpressions()
        {
            if (text != null) yield return text;
        }

        public override object Clone()
        {
            GItemButton clone = (GItemButton)base.Clone();
            clone.text = text?.Clone() as GItemExpr;
            clone.button = null;
            return clone;
        }
    }
}
