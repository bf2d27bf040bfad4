/*
 * Dialog that edits a clone of a trend pen (Pena), and the caller reads the result from Edited
 * after OK. The constructor chooses between a combo box limited to a given list of tags and the
 * free tag picker. It also re-raises Tag changes on the pen as a change of Edited. On OK the
 * dialog rejects tag types listed in the picker's filter and derives the initial axis limits from
 * the tag type. It copies those limits into Min and Max only when the free picker is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using WPFHelpers;

namespace Graphics.Dialogs
{
    /// <summary>
    /// Lógica de interacción para TrendPenaDlg.xaml
    /// </summary>
    public partial class TrendPenaDlg : Window, INotifyPropertyChanged
    {
        HashSet<string> TagType = new() { "DateTime", "String" };
        private Objects.Trend.Pena _previous;
        private Objects.Trend.Pena _edited;

        public TrendPenaDlg(Objects.Trend.Pena pena, Dictionary<string, string> dicScresnTags,  bool canEditTag, List <string> limitedTags = null, bool isScottPlot = false)
        {
            _previous = pena;
            // Edits go to the clone, while _previous keeps the reference that was passed in.
            Edited = (Objects.Trend.Pena)(pena.Clone());
            if (isScottPlot)
                Edited.InitLinceStyleSourceForScottPlot();

            Edited.PropertyChanged += Edited_PropertyChanged;
            Edited.IsTagEditEnabled = canEditTag;
            bool _emptyTag = false;
            // A "var" tag is blanked before InitializeComponent. The free-picker path then
            // restores pena.Tag. The limited path replaces it with the first allowed tag, or
            // leaves it empty if the list is empty.
            if (Edited.Tag == "var")
            {
                Edited.Tag = "";
                _emptyTag = true;
            }
            InitializeComponent();
            
            if (limitedTags != null)
            {
                // Sort reorders the caller's list in place, so the combo box and the caller both
                // see alphabetical order.
                limitedTags.Sort();
                this.cbTag.Visibility = System.Windows.Visibility.Visible;
                this.tagPicker.Visibility = System.Windows.Visibility.Collapsed;
                this.cbTag.ItemsSource = limitedTags;
                this.cbTag.Items.Refresh();

                // With an empty list nothing is selected, and Tag keeps its earlier value.
                if (limitedTags.Count > 0)
                { 
                    cbTag.SelectedIndex = 0;
                    this.Edited.Tag = limitedTags[0];
                }
            }
            else
            { 
                if(dicScresnTags != null )
                    tagPicker.ScreenTagsDictionary = dicScresnTags;    
                if (_emptyTag)
                {
                    Edited.Tag = pena.Tag;
                    Edited.UpdateIsEnabled();
                }
            }
            ConfigurationHelper.SetWindowImage(this, "Graphics");
            Edited.SetNotificationChanges();
        }

        private void Edited_PropertyChanged(object arg1, PropertyChangedEventArgs arg2)
        {
            // Only Tag changes are relayed. Raising "Edited" makes bindings that go through Edited
            // read it again.
            if(arg2.PropertyName == "Tag")
            {
                NotifyPropertyChanged("Edited");
            }
        }

        private void OkDll_Click(object sender, RoutedEventArgs e)
        {
            string type = Kernel.Tag.ViewerTagManager.GetTagType(Edited.Tag);
            // The filter is checked even when the picker is collapsed on the limited-tags path. A
            // rejected type keeps the dialog open and moves focus to the picker.
            if (tagPicker.TagsTypeFilter.Contains(type))
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(String.Format(ConfigSuite.Internationalization.StringTable.Pena_InvalidType, type));
                tagPicker.Focus();
                return;
            }
            // Integer limits come from the tag's MinValue and MaxValue properties, read as Int32
            // and parsed as double. For example, 0 and 100 give InitialMin 0 and InitialMax 100.
            // If parsing fails, the previous value stays.
            if(type == "Integer")
            {
                double min;
                if (double.TryParse(((Int32)Kernel.Tag.ViewerTagManager.GetTagProperty(Edited.Tag, (byte)Kernel.Tag.PropArrayNames.MinValue, false).Value).ToString(), out min))
                {
                    Edited.InitialMin = min;
                }
                double max;
                if (double.TryParse(((Int32)Kernel.Tag.ViewerTagManager.GetTagProperty(Edited.Tag, (byte)Kernel.Tag.PropArrayNames.MaxValue, false).Value).ToString(), out max))
                {
                    Edited.InitialMax = max;
                }
            }
            else if(type == "Float")
            {
                // Float and Boolean both use -0.2 to 1.2, which leaves a margin around the 0 to 1
                // range. Any other type keeps its earlier initial limits.
                Edited.InitialMin = -0.2;
                Edited.InitialMax = 1.2;              
            }
            else if(type == "Boolean")
            {
                Edited.InitialMin = -0.2;
                Edited.InitialMax = 1.2;
            }
            // Only on the free-picker path are Min and Max reset to the initial limits. With
            // limited tags the pen's existing Min and Max are kept.
            if(tagPicker.Visibility == System.Windows.Visibility.Visible)
            {
                Edited.Min = Edited.InitialMin;
                Edited.Max = Edited.InitialMax;
            }
            DialogResult = true;
        }



        private void CancelDll_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Color_Click(object sender, RoutedEventArgs e)
        {
            Edited.GPenColor.Config(sender, e);
            Edited.GPenColor.ShowDynamic = System.Windows.Visibility.Visible;
        }

        public Objects.Trend.Pena Edited
        {
            get { return _edited; }
            private set { _edited = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
