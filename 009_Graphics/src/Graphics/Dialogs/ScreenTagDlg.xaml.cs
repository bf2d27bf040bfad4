/*
 * Dialog window that turns a tag-name-to-type dictionary into a list of ScreenTagDetails rows when
 * it is built, and turns that list back into a dictionary whenever ScreenTags is read. The
 * constructor fills the list before InitializeComponent runs, so the list already exists when the
 * window's components are created. OK and Cancel only set DialogResult.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics.Dialogs
{
    /// <summary>
    /// Lógica de interacción para ScreenTagDlg.xaml
    /// </summary>
    public partial class ScreenTagDlg : Window
    {


        private List<ScreenTagDetails> _listDetails;

        public List<ScreenTagDetails> ListDetails
        {
            get { return _listDetails; }
            private set { _listDetails = value; }
        }

        public ScreenTagDlg(Dictionary<string, string> screenTags)
        {
            ScreenTags = screenTags;
            InitializeComponent();
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        public Dictionary<string, string> ScreenTags
        {
            get
            {
                Dictionary<string, string> returnDictionary = new();
                // The getter builds a new dictionary on every read. If two rows share a TagName,
                // the later row's type wins because the indexer overwrites the earlier entry.
                foreach (var animation in ListDetails)
                {
                    returnDictionary[animation.TagName] = animation.TagType;
                }
                return returnDictionary;
            }
            private set
            {
                // The setter replaces the whole list instead of appending to it, so each
                // assignment starts from an empty set of rows.
                ListDetails = new List<ScreenTagDetails>();
                foreach (var animation in value)
                {
                    ListDetails.Add(new ScreenTagDetails() { TagName = animation.Key, TagType = animation.Value });
                }
            }
        }
        private void OkDll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;

        }

        private void CancelDll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

    }


    /// <summary>
    /// A mutable name/type pair that holds one dictionary entry as one row.
    /// </summary>
    public class ScreenTagDetails
    {
        private string _tagName;
        private string _tagType;

        public string TagName
        {
            get { return _tagName; }
            set { _tagName = value; }
        }
        public string TagType
        {
            get { return _tagType; }
            set { _tagType = value; }
        }
    }
}
