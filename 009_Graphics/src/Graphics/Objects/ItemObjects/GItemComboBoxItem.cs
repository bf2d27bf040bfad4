using System.ComponentModel;
using System.Runtime.Serialization;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// One entry of a multi-tag viewer combo box cell: declared nowhere in the first commit, written from
    /// its callers (the cell's list, the viewer filling it from an enumerated tag's values, the studio's
    /// column editor, which edits an entry in place while IsEditing).
    /// </summary>
    [DataContract(Name = "GItemComboBoxItem", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemComboBoxItem : INotifyPropertyChanged
    {
        [DataMember(Name = "ItemValue")]
        private string itemValue;

        private bool isEditing;

        public event PropertyChangedEventHandler PropertyChanged;

        public GItemComboBoxItem()
        {
            itemValue = "";
        }

        public GItemComboBoxItem(string value)
        {
            itemValue = value ?? "";
        }

        /// <summary>
        /// The text shown and written to the row's tag when the entry is chosen.
        /// </summary>
        public string ItemValue
        {
            get { return itemValue; }
            set
            {
                if (itemValue == value) return;
                itemValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemValue"));
            }
        }

        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                if (isEditing == value) return;
                isEditing = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEditing"));
            }
        }

        public override string ToString()
        {
            return itemValue;
        }
    }
}
