/*
 * A WPF dialog that lists tag replacements from a dictionary, shows localized text explaining the
 * Yes and No choices, and records which button closed it. After the window closes, callers read
 * Result: true for OK, false for Cancel, and null for the close button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using ConfigSuite.Internationalization;

namespace TagsEditor.Controls
{
    public partial class TagsToReplaceDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until a button handler sets it, so closing the window any other way also
        /// leaves Result null.
        /// </summary>
        private bool? _result;

        public bool? Result => _result;


        private string _message;

        public string Message
        {
            get => _message; 
            
            set
            {
                _message = value;
                // Raising PropertyChanged here lets bindings to Message refresh when it is set.
                OnPropertyChanged(nameof(Message));
            }
        }



        public TagsToReplaceDialog()
        {

            _message = "";

            InitializeComponent();
        }

        public TagsToReplaceDialog(Dictionary<string,string> tagstoReplace, bool isDTE)
        {
            _message = "";
            InitializeComponent();
            // Binding the dictionary directly makes each list item a KeyValuePair<string,string>.
            tagsToReplaceList.ItemsSource = tagstoReplace;

            // isDTE picks member-list or tags-list wording; both branches build bold Yes, its
            // explanation and a line break, then bold No and its explanation.
            if (isDTE)
            {
                infoTextBlock.Inlines.Add(new Bold(new Run(StringTable.Yes)));
                infoTextBlock.Inlines.Add(StringTable.ReplaceTags_MemberList2 + Environment.NewLine);
                infoTextBlock.Inlines.Add(new Bold(new Run(StringTable.No)));
                infoTextBlock.Inlines.Add(StringTable.ReplaceTags_MemberList3);
            }
            else
            {
                infoTextBlock.Inlines.Add(new Bold(new Run(StringTable.Yes)));
                infoTextBlock.Inlines.Add(StringTable.ReplaceTags_TagsList2 + Environment.NewLine);
                infoTextBlock.Inlines.Add(new Bold(new Run(StringTable.No)));
                infoTextBlock.Inlines.Add(StringTable.ReplaceTags_TagsList3);
            }

        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _result = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _result = false;
            Close();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Null keeps closing without a choice distinct from Cancel's false.
            _result = null;
            Close();
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
