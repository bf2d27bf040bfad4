/*
 * A WPF dialog for choosing which of five value types (Integer, Float, Boolean, String, DateTime)
 * to filter by, with a tri-state "all" checkbox kept in step with the five per-type boxes. The
 * constructor ticks boxes from the caller's list, OK copies the ticked boxes back into
 * SelectedTypes, and Cancel leaves that list empty. The shared _bNoSubChange flag keeps the
 * handlers from acting on each other's checkbox changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TagsEditor.Controls
{
    /// <summary>
    /// FilterTypeDlg.xaml 的交互逻辑
    /// </summary>
    public partial class FilterTypeDlg : Window
    {
        public FilterTypeDlg(List<string>? types)
        {
            InitializeComponent();
            this.SelectedTypes = new List<string>();
            // A null list means no filter yet, so every type starts ticked.
            if (types == null)
            {
                SetAllCkbChecked(true);
            }
            else
            {
                foreach (string type in types)
                {
                    // Names without a matching "ckb" element are skipped silently.
                    var ckb = this.FindName("ckb" + type) as CheckBox;
                    if (ckb != null)
                    {
                        ckb.IsChecked = true;
                    }
                }
            }

            // Syncs the all-box with the boxes just ticked; the handler does not use its null
            // arguments.
            ckbSub_SelectedChange(null, null);
        }

        /// <summary>
        /// The constructor replaces this with an empty list, and it is filled only when OK is
        /// pressed.
        /// </summary>
        public List<string> SelectedTypes = null;
        /// <summary>
        /// True while a method is changing checkboxes, so ckbAll_SelectedChange returns instead of
        /// reapplying the all-box state.
        /// </summary>
        private bool _bNoSubChange = false;

        private void btnChkAll_Click(object sender, RoutedEventArgs e)
        {
            SetAllCkbChecked(true);
        }

        private void btnChkNone_Click(object sender, RoutedEventArgs e)
        {
            SetAllCkbChecked(false);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            FillTypeByDlg();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }


        /// <summary>
        /// The output order is fixed, not the caller's, so boxes ticked from ["String", "Integer"]
        /// yield ["Integer", "String"].
        /// </summary>
        private void FillTypeByDlg()
        {
            this.SelectedTypes.Clear();
            if (this.ckbInteger.IsChecked == true)
            {
                this.SelectedTypes.Add("Integer");
            }
            if (this.ckbFloat.IsChecked == true)
            {
                this.SelectedTypes.Add("Float");
            }
            if (this.ckbBoolean.IsChecked == true)
            {
                this.SelectedTypes.Add("Boolean");
            }
            if (this.ckbString.IsChecked == true)
            {
                this.SelectedTypes.Add("String");
            }
            if (this.ckbDateTime.IsChecked == true)
            {
                this.SelectedTypes.Add("DateTime");
            }
        }

        private void ckbAll_SelectedChange(object sender, RoutedEventArgs e)
        {
            bool? bSelected = this.checkAll.IsChecked;
            if (_bNoSubChange)
                return;

            // Both false and the indeterminate null clear every box.
            if (bSelected == true)
                SetAllCkbChecked(true);
            else
                SetAllCkbChecked(false);

        }

        private void SetAllCkbChecked(bool bSel)
        {
            _bNoSubChange = true;
            ckbInteger.IsChecked = bSel;
            ckbFloat.IsChecked = bSel;
            ckbBoolean.IsChecked = bSel;
            ckbString.IsChecked = bSel;
            ckbDateTime.IsChecked = bSel;
            _bNoSubChange = false;
        }


        private void ckbSub_SelectedChange(object sender, RoutedEventArgs e)
        {
            _bNoSubChange = true;
            bool? bseli = this.ckbInteger.IsChecked;
            bool? bself = this.ckbFloat.IsChecked;
            bool? bsels = this.ckbString.IsChecked;
            bool? bselb = this.ckbBoolean.IsChecked;
            bool? bseld = this.ckbDateTime.IsChecked;
            // For example, if only Integer and Float are ticked, both tests fail and the all-box
            // shows the indeterminate null state.
            if ((bool)bseli && (bool)bself && (bool)bsels && (bool)bselb && (bool)bseld)
            {
                this.checkAll.IsChecked = true;
            }
            else if (!(bool)bseli && !(bool)bself && !(bool)bsels && !(bool)bselb && !(bool)bseld)
            {
                this.checkAll.IsChecked = false;
            }
            else
            {
                // The flag is raised here, so ckbAll_SelectedChange returns early instead of
                // treating null as "clear every box".
                this.checkAll.IsChecked = null;
            }
            _bNoSubChange = false;
        }
    }
}
