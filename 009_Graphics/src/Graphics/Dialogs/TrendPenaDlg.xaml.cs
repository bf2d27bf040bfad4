/*
 * Edits a trend pen in a WPF dialog by working on the object returned by Clone, exposed as Edited,
 * and leaving the passed pen as Original. The constructor sets up tag entry either as a combo box
 * restricted to a given tag list or as a tag picker fed with screen tags. Tag changes on Edited
 * are raised again as a change of Edited itself. On accept, the tag's type is checked against the
 * picker's type filter, and the pen's Min and Max are set from that type before the dialog closes
 * with a true result.
 */
using ConfigSuite.Internationalization;
using Graphics.Controls;
using Graphics.Objects.Trend;
using Kernel.Tag.Descriptor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Graphics.Dialogs
{
    public partial class TrendPenaDlg : Window, INotifyPropertyChanged
    {
        private Objects.Trend.Pena Original { get; set; }

        public Objects.Trend.Pena Edited { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public TrendPenaDlg(Objects.Trend.Pena pena,
                            Dictionary<string, string> dicScresnTags,
                            bool canEditTag,
                            List<string> limitedTags = null,
                            bool isScottPlot = false)
        {
            this.Original = pena;
            this.Edited = pena.Clone() as Objects.Trend.Pena;
            if (isScottPlot)
            {
                Edited.InitLinceStyleSourceForScottPlot();
            }

            Edited.PropertyChanged += Edited_PropertyChanged;

            Edited.IsTagEditEnabled = canEditTag;

            // A "var" tag is blanked before InitializeComponent. It is put back only in the
            // tag-picker branch, after the controls exist. In the limited-tags branch it stays
            // empty unless the list has entries.
            bool usedVar = false;
            if (Edited.Tag == "var")
            {
                Edited.Tag = "";
                usedVar = true;
            }

            InitializeComponent();

            if (limitedTags != null)
            {
                // The caller's list is sorted in place, so the first entry picked below is the
                // alphabetically first tag.
                limitedTags.Sort();
                cbTag.Visibility = System.Windows.Visibility.Visible;
                tagPicker.Visibility = System.Windows.Visibility.Hidden;

                this.cbTag.ItemsSource = limitedTags;
                this.cbTag.Items.Refresh();
                // With an empty list nothing is selected, and Edited keeps its current tag, which
                // is empty for a former "var".
                if (limitedTags.Count > 0)
                {
                    cbTag.SelectedIndex = 0;
                    this.Edited.Tag = limitedTags[0];
                }
            }
            else
            {
                if (dicScresnTags != null)
                {
                    tagPicker.ScreenTagsDictionary = dicScresnTags;
                }
                if (usedVar)
                {
                    this.Edited.Tag = pena.Tag;
                    this.Edited.UpdateIsEnabled();
                }
            }

            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Graphics");

            this.Edited.SetNotificationChanges();
        }

        private void Edited_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Tag changes are forwarded, so anything bound through Edited is told to re-read
            // it when the tag changes.
            if (e.PropertyName == "Tag")
            {
                NotifyPropertyChanged("Edited");
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void aceptBtn_Clik(object sender, RoutedEventArgs e)
        {
            string type = Kernel.Tag.ViewerTagManager.GetTagType(this.Edited.Tag);
            // The check runs in both branches, but only when the picker is hidden does a failure
            // also set DialogResult to false and close the dialog. When the picker is visible the
            // dialog stays open for correction.
            if ((this.tagPicker.Visibility == System.Windows.Visibility.Visible) && (!this.tagPicker.TagsTypeFilter.Contains(type)))
            {
                CustomMessageBox.Show(string.Format(StringTable.Pena_InvalidType, type));
                this.tagPicker.Focus();
                return;
            }
            else if ((this.tagPicker.Visibility != System.Windows.Visibility.Visible))
            {
                if (!(this.tagPicker.TagsTypeFilter.Contains(type)))
                {
                    CustomMessageBox.Show(string.Format(StringTable.Pena_InvalidType, type));
                    this.tagPicker.Focus();
                    this.DialogResult = false;
                    return;
                }


            }

            // Boolean tags get a fixed range with 0.2 of margin around 0 and 1.
            if (type == "Boolean")
            {
                Edited.InitialMin = -0.2;
                Edited.InitialMax = 1.2;
            }
            else if (type == "Integer" || type == "Float")
            {
                double min;
                double max;


                // Tag property 9 gives the minimum and property 10 the maximum. If either fails to
                // parse, the dialog still closes with true, using whatever Initial values are set
                // by then. For example, min "0" and max "abc" give InitialMin 0, and Max keeps the
                // previous InitialMax.
                if (double.TryParse(Kernel.Tag.ViewerTagManager.GetTagProperty(Edited.Tag, 9).Value.ToString(), out min) == false)
                {
                    Edited.Max = Edited.InitialMax;
                    Edited.Min = Edited.InitialMin;

                    DialogResult = true;
                    return;
                }

                Edited.InitialMin = min;

                if (double.TryParse(Kernel.Tag.ViewerTagManager.GetTagProperty(Edited.Tag, 10).Value.ToString(), out max) == false)
                {
                    Edited.Max = Edited.InitialMax;
                    Edited.Min = Edited.InitialMin;

                    DialogResult = true;
                    return;
                }

                Edited.InitialMax = max;
            }
            // Types other than Boolean, Integer and Float keep their existing Initial values as
            // the range.
            Edited.Min = Edited.InitialMin;
            Edited.Max = Edited.InitialMax;

            DialogResult = true;
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BtSelPenColor_Click(object sender, RoutedEventArgs e)
        {
            // After Config runs, the dynamic option of the pen color is hidden.
            Edited.GPenColor.Config(sender, e);
            Edited.GPenColor.ShowDynamic = Visibility.Collapsed;
        }
    }
}
