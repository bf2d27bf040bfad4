/*
 * Holds a list of string options, a selected index and an enabled flag, and reports each change by
 * name through SetChanged; HideProperty marks all three properties.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using System.Collections.Generic;

namespace TagsEditor.PropertyObjects
{
	/// <inheritdoc />
	public class TCombo : AbstractPropertyContainer
	{
		private List<string> _options;
		[HideProperty]
		public virtual List<string> Options
		{
			get
			{
				return _options;
			}
			set
			{
				_options = value;
				// Unlike the other setters, this one raises the notification even when the same
				// list is assigned again.
				SetChanged("Options");
			}
		}

		private int _selectedIndex;
		[HideProperty]
		public virtual int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				if (_selectedIndex != value)
				{
					_selectedIndex = value;
					SetChanged("SelectedIndex");
				}
			}
		}

		private bool _isEnabled;
		[HideProperty]
		public virtual bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					SetChanged("IsEnabled");
				}
			}
		}

		
		protected override void Dispose(bool disposing)
		{
			// A second call does nothing once _disposed is set.
			if (_disposed)
				return;
			if (disposing)
			{
				if (_options != null)
				{
					_options.Clear();
					_options = null;
				}
			}
			base.Dispose(disposing);
		}

		
		public TCombo()
		{
			// Starts enabled, while SelectedIndex keeps its default of 0.
			_isEnabled = true;
		}
	}
}
