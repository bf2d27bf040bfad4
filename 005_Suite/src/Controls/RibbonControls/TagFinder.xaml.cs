/*
 * A ribbon search box: the user types an entry, and a click on the find button or Return in it
 * adjusts the entry and raises the bubbling EntryChanged routed event, so an ancestor can read
 * SearchEntry, SearchType, IsCaseSensitive and IsMatchWholeWord and run the search. The radio
 * buttons set SearchType, and text changes enable or disable the button. IsSearching is a public
 * field that this class never changes; while it is true, clicks do nothing.
 */
using ConfigSuite.Internationalization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using ConfigSuite.Configuration;
using WPFHelpers.Controls;

namespace Suite.Controls.RibbonControls
{

	public partial class TagFinder : UserControl, Microsoft.Windows.Controls.Ribbon.IRibbonControl, INotifyPropertyChanged
	{
		private string entry = "";
		private bool isCaseSensitive = false;
		private bool isMatchWholeWord = false;
		private SearchTypes _SearchType = SearchTypes.Project;

		public enum SearchTypes { Current, Opened, Project };

		#region Routed Events

		/// <summary>
		/// The event raised when the entry changed.
		/// </summary>
		public static readonly RoutedEvent EntryChangedEvent = EventManager.RegisterRoutedEvent("EntryChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TagFinder));

		/// <summary>
		/// Raised when the entry changed.
		/// </summary>
		public event RoutedEventHandler EntryChanged
		{
			add { AddHandler(EntryChangedEvent, value); }
			remove { RemoveHandler(EntryChangedEvent, value); }
		}

		#endregion

		#region Public Events
		/// <summary>
		/// Reports focus for the whole control: true when either the text box or the find button
		/// has it.
		/// </summary>
		public bool IsFocused
		{
			get
			{
				if (this.tb_Entry.IsFocused) return true;
				return this.btnFind.IsFocused;
			}
		}

		#endregion

		#region Public Properties
		public string SearchEntry
		{
			get { return this.entry; }
			set
			{
				if (this.entry != value)
				{
					this.entry = value;
				}

			}
		}

		public SearchTypes SearchType
		{
			get { return this._SearchType; }
			set
			{
				this._SearchType = value;
			}
		}

		public bool IsCaseSensitive
		{
			get { return this.isCaseSensitive; }
			set
			{
				this.isCaseSensitive = value;
			}
		}

		public bool IsMatchWholeWord
		{
			get { return this.isMatchWholeWord; }
			set
			{
				this.isMatchWholeWord = value;
			}
		}

		public void UpdateContent()
		{
			// ButtonContent has no setter, so this call is the only way bindings learn that
			// IsSearching changed.
			this.NotifyPropertyChanged("ButtonContent");
		}

		public string ButtonContent
		{
			get
			{
				if (this.IsSearching)
					return StringTable.TagFinder_BtnStopText;
				else return StringTable.TagFinder_BtnFindText;
			}
		}
		#endregion

		#region Events

		public bool IsSearching = false;
		#endregion

		public TagFinder()
		{
			InitializeComponent();
		}

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
			// Each radio's Tag must hold the exact name of a SearchTypes member, or Enum.Parse
			// throws.
			SearchType = Enum.Parse<SearchTypes>(((RadioButton)sender).GetValue(FrameworkElement.TagProperty).ToString());
		}

        bool isOpenedDocs = false;
		public bool IsOpenedDocs
		{
            get { return isOpenedDocs; }
            set
			{
                if (isOpenedDocs != value)
				{
                    isOpenedDocs = value;
                    // Turning opened-documents mode off falls back to Project scope and checks its
                    // radio, so the UI and the field agree.
                    if (!isOpenedDocs)
				    {
                        rbProject.IsChecked = true;
                        _SearchType = SearchTypes.Project;
                    }
                    NotifyPropertyChanged("IsOpenedDocs");
                }
            }
        }

		private void NotifyPropertyChanged(string info)
		{
			if (this.PropertyChanged != null)
			{
				PropertyChangedEventArgs propertyChangedEventArgs = new PropertyChangedEventArgs(info);
				this.PropertyChanged(this, propertyChangedEventArgs);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void btnFind_Click(object sender, RoutedEventArgs e)
		{
			bool flag = false;
			// The entry is read straight from the text box into the field, without going through
			// SearchEntry.
			this.entry = tb_Entry.Text;
			if (string.IsNullOrEmpty(this.entry))
			{
				return;
			}
			if (this.IsSearching)
			{
				return;
			}
			// Entries already starting with "@" or "SV" pass unchanged. Otherwise, with a user
			// function key "Math" holding "Abs", "Math" becomes "Math.", "Math.A" stays as typed
			// because "Math.Abs" starts with it, and "Pump1" matches nothing and becomes "@Pump1".
			if (!this.entry.StartsWith('@'.ToString()) && !this.entry.StartsWith("SV"))
			{
				foreach (string str in ConfigHelper.AutoCompleteUserFunctions.Keys)
				{
					if (str == this.entry)
					{
						this.entry = string.Concat(this.entry, ".");
						flag = true;
						// Stops the key scan at once, since the entry was just extended with a
						// dot.
						break;
					}
					if (!this.entry.Contains("."))
					{
						continue;
					}
					foreach (string str1 in ConfigHelper.AutoCompleteUserFunctions[str])
					{
						if ((str + "." + str1).StartsWith(this.entry))
						{
							flag = true;
							// This break only leaves the inner loop; the outer scan goes on over
							// the remaining keys.
							break;
						}
						if (str + "." + str1 == this.entry)
						{
							flag = true;
							break;
						}
					}
				}
				if (!flag)
				{
					this.entry = "@" + this.entry;
				}
			}
			if (EntryChangedEvent != null)
			{
				base.RaiseEvent(new RoutedEventArgs(EntryChangedEvent));
			}
		}

		private void btnFind_KeyDown(object sender, KeyEventArgs e)
		{
			this.tb_Entry.UpdateValue();
			if (e.Key == Key.Return)
			{
				// Return on an empty entry or a bare "@" only disables the button, which is the
				// same rule TextChanged applies.
				if (string.IsNullOrEmpty(tb_Entry.Text) || tb_Entry.Text == "@")
				{
					this.btnFind.IsEnabled = false;
					return;
				}
				if (tb_Entry.ACBox != null)
				{
					// Lets the autocomplete box finish its pending selection before the click
					// logic reads the text.
					tb_Entry.ACBox.RiseOnAdapterSelectionComplete();
				}
				this.btnFind_Click(this.btnFind, new RoutedEventArgs());
			}
		}

		private void tb_Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			// TextChanged can fire during InitializeComponent, before the named elements are
			// assigned.
			if (tb_Entry == null || btnFind == null)
			{
				return;
			}
			if (!string.IsNullOrEmpty(tb_Entry.Text))
			{
				if (tb_Entry.Text != "@")
				{
					this.btnFind.IsEnabled = true;
					return;
				}
			}
			this.btnFind.IsEnabled = false;

		}

		public void GetFocus()
		{
			// Focus returns false when the box cannot take focus yet, so the layout is updated and
			// focus is tried once more.
			if (!tb_Entry.Focus())
			{
				this.UpdateLayout();
				tb_Entry.Focus();
			}
		}
	}
}
