/*
 * Shows a dialog listing the tag names affected when one or more data types are removed, and lets
 * the user cancel, move those tags to another type, or delete them. Both constructors fill the
 * list box with the tag keys in sorted order. TagTypes and TagTypesOnDelete supply candidate type
 * names with excluded entries removed. After the dialog closes, the choice is exposed through
 * DialogResult together with TypeSelected, DeleteTags and TypeSelectedOnDelete.
 */
using System.Windows;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using System.Collections.Generic;
using System.Linq;


namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for DeleteUDTdlg.xaml
    /// </summary>
    public partial class DeleteUDTdlg : Window
    {
        List<string> deletedDTs;
        string dtDeleted;
        bool tagsDeleted;
        string typeSelected;
        string typeSelectedOnDelete;
        /// <summary>
        /// Single-type variant: deletedDTs is set to null, so TagTypes excludes only dtDeleted.
        /// </summary>
        public DeleteUDTdlg(Dictionary<string, object> tagToChange, string dtDeleted) :base()
        {
            this.typeSelected = "";
            this.typeSelectedOnDelete = "";
            this.dtDeleted = dtDeleted;
            this.deletedDTs = null;
            InitializeComponent();
            // Only the dictionary keys are used and are ordered as strings; the values are
            // ignored.
            foreach (var str in tagToChange.Keys.OrderBy(oKey => oKey.ToString()))
            {
                lsbTagsChanged.Items.Add(str);
            }
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }
   
        /// <summary>
        /// Multi-type variant: dtDeleted is null, so TagTypes falls through to excluding every name
        /// in deletedDTs.
        /// </summary>
        public DeleteUDTdlg(Dictionary<string, object> tagToChange, List<string> deletedDTs) : base()
        {
            this.typeSelected = "";
            this.typeSelectedOnDelete = "";
            this.dtDeleted = null;
            this.deletedDTs = deletedDTs;
            InitializeComponent();
            foreach (var str in tagToChange.Keys.OrderBy(oKey => oKey.ToString()))
            {
                lsbTagsChanged.Items.Add(str);
            }
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        public List<string> DeletedDTs { get => deletedDTs; set => deletedDTs = value; }
        public string DTDeleted { get => dtDeleted; set => dtDeleted = value; }

        public bool DeleteTags { get => tagsDeleted; set => tagsDeleted = value; }
        public string TypeSelected { get => typeSelected; set => typeSelected = value; }
        public string TypeSelectedOnDelete { get => typeSelectedOnDelete; set => typeSelectedOnDelete = value; }

        public IList<string> TagTypes
        {
            get
            {
                var tagTypes = TagFactory.TagTypes;
                // DTDeleted takes priority, so if both are set the list is ignored; for example,
                // DTDeleted "A" with DeletedDTs ["B"] removes only "A".
                if (DTDeleted != null)
                {
                    tagTypes.Remove(DTDeleted);
                }
                else if (DeletedDTs != null && DeletedDTs.Count > 0)
                {
                    foreach(var dt in DeletedDTs)
                    {
                        tagTypes.Remove(dt);
                    }
                }
                return tagTypes;
            }
        }

        public IList<string> TagTypesOnDelete
        {
            get
            {
                // Every name in TagManager.UDTList is removed, so the delete combo offers only the
                // types that are not in that list.
                var tagTypes = TagFactory.TagTypes;

                IList<string> UDTList = TagManager.UDTList;
                foreach (var dt in UDTList)
                {
                    tagTypes.Remove(dt);
                }
                return tagTypes;
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If no radio button is checked, none of these branches runs and the dialog stays
            // open.
            if (this.rbCancel.IsChecked == true)
            {
                DialogResult = false;
            }
            else if (this.rbChange.IsChecked == true)
            {
                // SelectedValue is null when no item is picked in cmbTypes, so the dialog stays
                // open.
                if (this.cmbTypes.SelectedValue == null)
                {
                    return;
                }
                typeSelected = this.cmbTypes.SelectedValue.ToString();
                DialogResult = true;
            }
            else if (this.rbDelete.IsChecked == true)
            {
                // Same guard as the change branch: without a selection in cmbDelete the dialog
                // stays open.
                if (this.cmbDelete.SelectedValue == null)
                {
                    return;
                }
                if(CustomMessageBox.Show(this, StringTable.DeleteDTWarning, StringTable.Warning, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    tagsDeleted = true;
                    typeSelectedOnDelete = this.cmbDelete.SelectedValue.ToString();
                    DialogResult = true;
                }
                else
                {
                    // Answering No closes the dialog as a cancel, and tagsDeleted keeps its
                    // previous value.
                    DialogResult = false;
                }
            }
        }
    }
}
