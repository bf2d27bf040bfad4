/*
 * A search box for the ribbon: clicking the find button or pressing Enter turns the typed text
 * into a search entry and raises the bubbling EntryChanged routed event, whose handlers read
 * SearchEntry, SearchType and the match options. Text that does not begin with "@" or "SV" and
 * does not match a user function from ConfigHelper.AutoCompleteUserFunctions gets an "@" prefix.
 * IsSearching only switches the button caption between find and stop text, and because it is a
 * plain field, callers must call UpdateContent after changing it so bindings re-read
 * ButtonContent.
 */
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Microsoft.Win32;
using WPFHelpers.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Suite.Controls.RibbonControls
{
    /// <summary>
    /// Interaction logic for TagFinder.xaml
    /// </summary>
    public partial class TagFinder : UserControl, Microsoft.Windows.Controls.Ribbon.IRibbonControl, INotifyPropertyChanged
    {
        public enum SearchTypes
        {
            Current,
            Opened,
            Project
        }
        string searchEntry;
        bool isCaseSensitive;
        bool isMatchWholeWord;
        bool isOpenedDocs;
        SearchTypes mySearchType;
        /// <summary>
        /// Registered with bubbling routing, so containers above this control can handle
        /// EntryChanged without holding a reference to it.
        /// </summary>
        public static readonly RoutedEvent EntryChangedEvent = EventManager.RegisterRoutedEvent("EntryChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TagFinder));
        
        /// <summary>
        /// Plain field with no change notification; while true, find clicks do nothing and
        /// ButtonContent returns the stop text.
        /// </summary>
        public bool IsSearching = false;

        #region public properties
        public TagFinder()
        {
            searchEntry = "";
            // Project is the default scope, the same one IsOpenedDocs falls back to when it is
            // switched off.
            mySearchType = SearchTypes.Project;
            InitializeComponent();
        }


        public SearchTypes SearchType
        {
            get { return mySearchType; }
            set { mySearchType = value; }
        }
        public bool IsCaseSensitive
        {
            get { return isCaseSensitive; }
            set { isCaseSensitive = value; }
        }
        public bool IsMatchWholeWord
        {
            get { return isMatchWholeWord; }
            set { isMatchWholeWord = value; }
        }

        // Provide CLR accessors for the event
        public event RoutedEventHandler EntryChanged
        {
            add { AddHandler(EntryChangedEvent, value); }
            remove { RemoveHandler(EntryChangedEvent, value); }
        }

        public bool IsFocused
        {
            get { return this.tb_Entry.IsFocused || this.btnFind.IsFocused; }
        }

        public string SearchEntry
        {
            get
            {
                return searchEntry;
            }
            set
            {
                if (searchEntry != value || searchEntry != "")
                {
                    searchEntry = value;
                }
            }
        }
        /// <summary>
        /// Raises PropertyChanged for ButtonContent only, which is how a change to IsSearching
        /// reaches the bound button caption.
        /// </summary>
        public void UpdateContent()
        {
            OnPropertyChanged("ButtonContent");
        }
        public string ButtonContent
        {
            get
            {
                if (IsSearching == true)
                {
                    return StringTable.TagFinder_BtnStopText;
                }
                else
                {
                    return StringTable.TagFinder_BtnFindText;
                }
            }
        }
        #endregion

        #region Event Handlers
        void TagFinder_EntryChanged(object sender, RoutedEventArgs e)
        {
            
        }

        void SearchType_Click(object sender, RoutedEventArgs e)
        {
            // Each radio button's Tag must hold a SearchTypes member name such as "Opened";
            // Enum.Parse throws on any other text.
            mySearchType = (SearchTypes)Enum.Parse(typeof(SearchTypes), ((RadioButton)sender).Tag.ToString());
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // The box text is copied before the checks, so SearchEntry holds the raw text even
            // when nothing is raised.
            searchEntry = this.tb_Entry.Text;
            if (!string.IsNullOrEmpty(searchEntry) && IsSearching == false)
            {
                // Entries already starting with "@" or "SV" are passed on unchanged.
                if (!searchEntry.StartsWith("@") && !searchEntry.StartsWith("SV"))
                {
                    bool bFunction = false;
                    foreach (var item in ConfigHelper.AutoCompleteUserFunctions.Keys)
                    {
                        // An exact function key gets a trailing dot: with key "Foo", "Foo" becomes
                        // "Foo.".
                        if (item == searchEntry)
                        {
                            searchEntry = searchEntry + ".";
                            bFunction = true;
                            break;
                        }
                        else if (searchEntry.Contains("."))
                        {
                            foreach (var func in ConfigHelper.AutoCompleteUserFunctions[item])
                            {
                                string dotFunc = item + "." + func;
                                if (dotFunc.StartsWith(searchEntry) || dotFunc == searchEntry)
                                {
                                    bFunction = true;
                                    break;
                                }
                            }
                        }
                    }
                    // Anything that matched no function, for example "xyz", is sent as "@xyz".
                    if (!bFunction)
                    {
                        searchEntry = "@" + searchEntry;
                    }
                }
                if (EntryChangedEvent != null)
                {
                    RaiseEvent(new RoutedEventArgs(TagFinder.EntryChangedEvent));
                }
            }
        }

        public bool IsOpenedDocs
        {
            get { return isOpenedDocs; }
            set
            {
                // Only a real change runs the reset and notification, so setting the same value
                // again leaves the radio buttons alone.
                if (isOpenedDocs != value)
                {
                    isOpenedDocs = value;
                    if (isOpenedDocs == false)
                    {
                        // Turning off opened-documents search checks the Project radio button and
                        // sets the scope in code as well, keeping the UI and mySearchType in step.
                        rbProject.IsChecked = true;
                        mySearchType = TagFinder.SearchTypes.Project;
                    }
                    OnPropertyChanged("IsOpenedDocs");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(info);
                PropertyChanged(this, args);
            }
        }
        #endregion

        private void Entry_KeyUp(object sender, KeyEventArgs e)
        {
            this.tb_Entry.UpdateValue();
            // An entry of just "@" disables the button on any key, and Enter on an empty box does
            // the same, so no search starts.
            if ((e.Key == Key.Enter && string.IsNullOrEmpty(this.tb_Entry.Text)) || this.tb_Entry.Text == "@")
                this.btnFind.IsEnabled = false;
            else if (e.Key == Key.Enter)
            {
                if (this.tb_Entry != null)
                {
                    // On Enter, any pending autocomplete selection is completed first, so the find
                    // step reads the chosen text.
                    if (this.tb_Entry.ACBox != null)
                        this.tb_Entry.ACBox.RiseOnAdapterSelectionComplete();
                }
                // Enter reuses the click handler directly, with the find button passed as the
                // sender.
                btnFind_Click(this.btnFind, new RoutedEventArgs());
            }   
        }

        private void tb_Entry_tbTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.tb_Entry != null && this.btnFind != null)
            {
                // Mirrors the key-up rule: an empty box or a lone "@" leaves the button disabled,
                // and any other text enables it.
                if (string.IsNullOrEmpty(this.tb_Entry.Text) || this.tb_Entry.Text == "@")
                    this.btnFind.IsEnabled = false;
                else this.btnFind.IsEnabled = true;
            } 
        }

        public void GetFocus()
        {
            // When the first Focus call returns false, a layout pass is forced and focus is tried
            // once more; the second result is not checked.
            if (!this.tb_Entry.Focus())
            {
                this.UpdateLayout();
                this.tb_Entry.Focus();
            }
        }
    }
}
