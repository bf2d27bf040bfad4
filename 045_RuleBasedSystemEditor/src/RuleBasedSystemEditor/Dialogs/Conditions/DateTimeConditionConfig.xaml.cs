/*
 * A WPF dialog for choosing how a date-time condition gets its value: the current time, a tag
 * name, or a fixed date. The constructor checks the radio button that matches the stored type and
 * loads the tag picker or date picker from the stored value. OK turns the checked option back into
 * SelectedType and SelectedValue, and Cancel closes without setting them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Editors.Controls;
using Editors.Dialogs;
using Microsoft.Windows.Controls;
using ConfigSuite.ProjectSettings;
using System.Globalization;
using WPFHelpers;

namespace RuleBasedSystemEditor.Dialogs.Conditions
{
    /// <summary>
    /// Interaction logic for DateTimeConditionConfig.xaml
    /// </summary>
    public partial class DateTimeConditionConfig
    {
        /// <summary>
        /// If type matches none of the three strings, the code checks no radio button, and OK then
        /// falls through to the DateTime branch.
        /// </summary>
        public DateTimeConditionConfig(string type, string value)
        {
            InitializeComponent();

            if (type == "Now")
            {
                rbNow.IsChecked = true;
                oDataTimePicker.Value = DateTime.Now;
            }
            else if (type == "Tag")
            {
                rbTag.IsChecked = true;
                oTagPicker.TPNameTag = value;
                // The date picker still gets the current time, so it has a value if the user
                // switches to the date option.
                oDataTimePicker.Value = DateTime.Now;
            }
            else if (type == "DateTime")
            {
                rbDate.IsChecked = true;

                // Parsed with the current culture and the same project format used on OK, so a
                // value written by this dialog reads back; if parsing fails, the picker keeps its
                // default.
                if (DateTime.TryParseExact(value, ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
                {
                    oDataTimePicker.Value = date;
                }
            }
        }


        private void oOK_Click(object sender, RoutedEventArgs e)
        {
            string selectedType;

            if (rbNow.IsChecked == true)
            {
                selectedType = "Now";
            }
            else if (rbTag.IsChecked == true)
            {
                selectedType = "Tag";
            }
            else
            {
                selectedType = "DateTime";
            }

            // Any state other than Now or Tag counts as DateTime, including no radio button
            // checked.
            SelectedType = selectedType;

            if (rbNow.IsChecked == true)
            {
                SelectedValue = "Now";
            }
            else if (rbTag.IsChecked == true)
            {
                SelectedValue = oTagPicker.TPNameTag;
            }
            else
            {
                // An empty picker falls back to the current time. The current-culture project
                // format matches the constructor's TryParseExact, so the string reads back.
                SelectedValue = oDataTimePicker.Value == null ? DateTime.Now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator) : oDataTimePicker.Value.Value.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// Set only by OK, so callers should read these only after a true dialog result.
        /// </summary>
        public string SelectedType;
        public string SelectedValue;

        private void oCancel_Click(object sender, RoutedEventArgs e)
        {

            this.DialogResult = false;
        }
    }
}
