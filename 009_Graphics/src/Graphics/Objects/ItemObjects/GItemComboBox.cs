using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// A combo box cell of a multi-tag viewer column: declared nowhere in the first commit, written here
    /// with what the core calls (its selection expressions, which AbstractGObject's expression check
    /// compares); the composite slice adds the rest its callers use.
    /// </summary>
    [DataContract(Name = "GItemComboBox", Namespace = "Graphics.Objects.ItemObjects")]
    public partial class GItemComboBox : AbstractItemGraphicObject
    {
        [DataMember(Name = "SelectedIndex")]
        private GItemExpr selectedIndex = new GItemExpr(false);

        [DataMember(Name = "SelectedItem")]
        private GItemExpr selectedItem = new GItemExpr(false);

        private ComboBox comboBox;

        [OnDeserialized]
        private void OnSelectionDeserialized(StreamingContext context)
        {
            if (selectedIndex == null) selectedIndex = new GItemExpr(false);
            if (selectedItem == null) selectedItem = new GItemExpr(false);
        }

        /// <summary>
        /// The expression the selected index is read from and written to.
        /// </summary>
        public GExpr SelectedIndex
        {
            get { return selectedIndex; }
        }

        /// <summary>
        /// The expression the selected item's text is read from and written to.
        /// </summary>
        public GExpr SelectedItem
        {
            get { return selectedItem; }
        }

        [Browsable(false)]
        public override FrameworkElement Component
        {
            get { return comboBox ??= new ComboBox(); }
        }

        [Browsable(false)]
        public override string ObjectType
        {
            get { return StringTable.ItemObject_Combobox; }
        }

        public override void LoadContainer()
        {
            selectedIndex.Container = this;
            selectedItem.Container = this;
        }

        public override void CleanContainer()
        {
            selectedIndex.Container = null;
            selectedItem.Container = null;
        }

        public override object Clone()
        {
            GItemComboBox clone = (GItemComboBox)base.Clone();
            clone.selectedIndex = selectedIndex.Clone() as GItemExpr;
            clone.selectedItem = selectedItem.Clone() as GItemExpr;
            clone.comboBox = null;
            return clone;
        }
    }
}
