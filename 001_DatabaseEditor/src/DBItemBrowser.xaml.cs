/*
 * Dialog for choosing a query and one of its keys from a DBDocument, shown as a combined
 * "query/key" Item string. The bindable properties raise PropertyChanged, and changing Query also
 * refreshes the Keys list. OK or Enter sets the dialog result to true, writes Item to the
 * notification and closes.
 */
using Kernel;
using Kernel.Helpers;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using WPFHelpers;

namespace DatabaseEditor
{
	/// <summary>
	/// Interaction logic for DBItemBrowser.xaml
	/// </summary>
	public partial class DBItemBrowser : Window, INotifyPropertyChanged
	{
		private string _query = "";
		private string _key = "";
		private DBDocument mDoc = null;
		public DBItemBrowser(DBDocument doc, string item)
		{
			var dbe = new DBEditor(); // NOTE: DBEditor needs to have been initialized first!
			mDoc = doc;
			Item = item;
			WPFHelpers.MockHelper.Mock.notification.Item = Item;
			InitializeComponent();
			this.PreviewKeyDown += DBItemBrowser_PreviewKeyDown;
			ConfigurationHelper.SetWindowImage(this, "Suite");
		}

		public string[] Queries
		{
			get
			{
				return mDoc.Queries.Keys.ToArray();
			}
		}
		public string[] Keys
		{
			get
			{
				// An empty query name means nothing is selected, so an empty key list is returned.
				if (_query.Length > 0)
				{
					return mDoc.Queries[_query].GetKeys();
				}
				return new string[0];
			}
		}
		public string Query
		{
			get
			{
				return _query;
			}
			set
			{
				_query = value;
				// Keys is computed from _query, so it is signalled too so the key list refreshes.
				SetChanged("Keys");
				SetChanged("Query");
			}
		}
		public string Key
		{
			get
			{
				return _key;
			}
			set
			{
				_key = value;
				SetChanged("Key");
			}
		}
		public string Item
		{
			get
			{
				return _query + "/" + _key;
			}
			set
			{
				// Element 0 before the slash is the query, element 1 the key, e.g. "Q1/K2" gives
				// query "Q1", key "K2".
				_key = StringLine.GetElement(value, 1, '/');
				_query = StringLine.GetElement(value, 0, '/');
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void SetChanged(string prop)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			WPFHelpers.MockHelper.Mock.SetDialogResult(this, true);
			WPFHelpers.MockHelper.Mock.notification.Item = Item;
			Close();
		}

		private void DBItemBrowser_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Enter)
			{
				// Enter takes the same path as clicking OK, and Handled stops further handling of
				// the key.
				btnOk.Focus();
				btnOk_Click(sender, e);
				e.Handled = true;
			}
		}
	}
}
