using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// A text cell of a multi-tag viewer column (the kind a column has unless it says otherwise):
    /// declared nowhere in the first commit, written from its callers. It shows its expression's value
    /// for the row ("val": the row's value) and, where the column takes input, writes what is typed to
    /// the row's tag. A column read from a screen without a cell gets one flagged WasDefaulColumn, which
    /// shows the tag's value as it stands.
    /// </summary>
    [DataContract(Name = "GItemText", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemText : AbstractItemGraphicObject
    {
        [DataMember(Name = "Text")]
        private GItemExpr text;

        [DataMember(Name = "WasDefaulColumn", IsRequired = false)]
        private bool wasDefaulColumn;

        private bool isDynamic;
        private TextBox textBox;

        public GItemText()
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
        public bool WasDefaulColumn
        {
            get { return wasDefaulColumn; }
            set { wasDefaulColumn = value; }
        }

        /// <summary>
        /// True when the column's background or foreground is dynamic (the cell is then redrawn with the
        /// row's colours).
        /// </summary>
        [Browsable(false)]
        public bool IsDynamic
        {
            get { return isDynamic; }
            set { isDynamic = value; SetChanged("IsDynamic"); }
        }

        [Browsable(false)]
        public override FrameworkElement Component
        {
            get { return textBox ??= new TextBox(); }
        }

        [Browsable(false)]
        public override string ObjectType
        {
            get { return StringTable.ItemObject_Text; }
        }

        protected override IEnumerable<GExpr> GetExpressions()
        {
            if (text != null) yield return text;
        }

        public override object Clone()
        {
            GItemText clone = (GItemText)base.Clone();
            clone.text = text?.Clone() as GItemExpr;
            clone.textBox = null;
            return clone;
        }
    }
}
