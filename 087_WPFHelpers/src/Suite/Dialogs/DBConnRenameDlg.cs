/*
 * WPF dialog for naming a connection, choosing a custom or default suffix and setting a
 * relative-path flag. The constructor fills the controls and the public fields from the caller's
 * values. The OK handler validates the input, writes the accepted values back to connName, suffix,
 * isRelativePath and isDefaultSuffix, and sets DialogResult to true. Callers read those fields
 * after the dialog returns true. Cancel sets DialogResult to false and leaves the fields as the
 * constructor set them.
 */
using ConfigSuite.Internationalization;
using static Kernel.Helpers.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers;
using WPFHelpers.Dialogs;
namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DBConnRenameDlg.xaml
    /// </summary>
    public partial class DBConnRenameDlg : Window, IDisposable
    {
        public bool isRelativePath;
        public bool isDefaultSuffix;
        public string suffix;
        public string connName;
        private List<string> reservedNames;
        public DBConnRenameDlg(string defaultName, bool hasRelative, bool relative, bool isEditing, List<string> reservedNames, bool defaultSuffix, string suffixName)
        {
            isDefaultSuffix = true;
            suffix = "";
            connName = "";
            this.reservedNames = new List<string>();
            InitializeComponent();
            this.SetWindowImage("WPFHelpers");
            if (isEditing) btnCancel.Visibility = System.Windows.Visibility.Visible;
            if (hasRelative) spRelativePath.Visibility = Visibility.Visible;
            // The suffix panel is editable only when the default suffix is off, the same rule
            // cbDefaultSuffix_Click applies later.
            if (!defaultSuffix) spSuffix.IsEnabled = true;
            // A null list is treated as empty, so no name is reserved.
            reservedNames ??= new List<string>();
            // Reserved names are stored in lower case so that isValidName matches them
            // case-insensitively, for example reserved "Main" also blocks "MAIN".
            foreach (var n in reservedNames) this.reservedNames.Add(n.ToLower());
            cbRelative.IsChecked = relative;
            connName = defaultName;
            tbName.Text = defaultName;
            cbDefaultSuffix.IsChecked = defaultSuffix;
            isDefaultSuffix = defaultSuffix;
            tbSuffix.Text = suffixName;
            tbName.Focus();
            tbName.SelectAll();
        }
        bool isValidName()
        {
            if (reservedNames.Contains(tbName.Text.ToLower()))
                return false;
            if (string.IsNullOrWhiteSpace(tbName.Text)) return false;
            // \w+ permits only letters, digits and underscores, so "conn_1" passes and "my conn"
            // fails.
            var regularExp = new Regex("^\\w+$");
            if (!regularExp.IsMatch(tbName.Text))
                return false;
            return true;
        }

        bool isCorrectPathSintax(string path)
        {
            // The suffix must match the ValidPathSintax pattern imported from
            // Kernel.Helpers.RegularExpressions.
            if (!ValidPathSintax.IsMatch(path))
                return false;
            return true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            isDefaultSuffix = cbDefaultSuffix.IsChecked.Value;
            if (string.IsNullOrWhiteSpace(tbName.Text))
            {
                CustomMessageBox.Show(StringTable.InvalidItem);
                return;
            }
            if (!isDefaultSuffix)
            {
                if (string.IsNullOrWhiteSpace(tbSuffix.Text))
                {
                    CustomMessageBox.Show(StringTable.InvalidSuffix);
                    return;
                }
                if (!isCorrectPathSintax(tbSuffix.Text))
                {
                    CustomMessageBox.Show(StringTable.InvalidSuffixName);
                    return;
                }
            }
            // If the name is the current one ignoring case, for example "Sales" typed as "SALES",
            // and the suffix is default or equal to the suffix field, the dialog is accepted with
            // connName unchanged and without the reserved-name check.
            if (tbName.Text.ToLower() == connName.ToLower() && (isDefaultSuffix || tbSuffix.Text.ToLower() == suffix.ToLower()))
            {
                isRelativePath = cbRelative.IsChecked.GetValueOrDefault();
                isDefaultSuffix = cbDefaultSuffix.IsChecked.GetValueOrDefault();
                DialogResult = true;
                return;
            }
            // The name is unchanged but the suffix differs, so only the suffix is stored, with its
            // spaces removed.
            if (tbName.Text.ToLower() == connName.ToLower())
            {
                isRelativePath = cbRelative.IsChecked.GetValueOrDefault();
                suffix = tbSuffix.Text.Trim().Replace(" ", "");
                isDefaultSuffix = cbDefaultSuffix.IsChecked.GetValueOrDefault();
                DialogResult = true;
                return;
            }
            // A new name must pass the reserved, non-blank and word-character checks before any
            // field is overwritten.
            if (isValidName())
            {
                connName = tbName.Text.Trim().Replace(" ", "");
                suffix = tbSuffix.Text.Trim().Replace(" ", "");
                isRelativePath = cbRelative.IsChecked.GetValueOrDefault();
                isDefaultSuffix = cbDefaultSuffix.IsChecked.GetValueOrDefault();
                DialogResult = true;
            }
            else
            {
                CustomMessageBox.Show(StringTable.Invalid_DocumentName);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private bool disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Nothing is released here, only the disposed flag is set so that repeated calls return
        /// early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
        }
        private void cbDefaultSuffix_Click(object sender, RoutedEventArgs e)
        {
            spSuffix.IsEnabled = !cbDefaultSuffix.IsChecked.Value;
        }
    }
}
