/*
 * Holds one editable text value for a property grid, checks each assignment through an optional
 * chain of accept-value handlers and reports a rejected value through IDataErrorInfo. The Text
 * setter stores the handler's verdict in _isValidate, and the handler may also rewrite _tagName by
 * reference. The indexer later turns those two fields into the error message for the "Text"
 * column. Changes are announced through the base container's SetChanging/SetChanged calls, and
 * Clone, CompareTo and SetValue all go through Text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Editors.PropertyObjects;
using ConfigSuite.Internationalization;
using System.Runtime.Serialization;

namespace Editors.PropertyObjects
{
	[DataContract(Name = "PropEdit", Namespace = "Editors.PropertyObjects")]
	public partial class PropEdit : AbstractPropertyContainer, ICloneable, IComparable, ICommonTagProperty, IDataErrorInfo
	{
		#region Privates

		/// <summary>
		/// Null until the first Text assignment; while null, the indexer reports no error.
		/// </summary>
		private bool? _isValidate;
		/// <summary>
		/// Text is the only field marked as a DataMember, so the popup flag, names and handlers are
		/// not part of the contract.
		/// </summary>
		[DataMember(Name = "Text")] private string _text;
		private bool _showAcPopup;
		private string _propertyName;

		#region Optional members

		/// <summary>
		/// Written only through the lock-free add and remove accessors of AcceptValueEvent.
		/// </summary>
		private AcceptValueHandler _acceptValueEvent;
		private string _tagName;
		private bool _isCommonPropertyEqual;
		private bool _isSampleProperty;
		#endregion

		#endregion

        [HideProperty]
		public virtual string Text
		{
			// With no handler every value counts as valid. A rejected value is still stored and
			// still raises notifications, so the indexer can show the error next to it.
			set
			{
				if (_acceptValueEvent == null)
					_isValidate = true;
				else
					_isValidate = _acceptValueEvent(this, value, ref _tagName);

				// The equal-value shortcut applies only to valid values. Reassigning the same
				// rejected text runs the notifications again.
				if (_isValidate.Value == true)
				{
					if(_text != null)
						if(_text.Equals(value) == true)
							return;
				}

				// SetChanging is skipped while InUndoRedo is true, but SetChanged always fires.
				if(InUndoRedo == false)
					SetChanging("Text");
				_text = value;
				SetChanged("Text");
			}
			get
			{
				return _text;
			}
		}

		public override string ToString()
		{		
			return _text;
		}

		[Browsable(false)]
		public bool ShowAcPopup
		{
			get { return _showAcPopup; }
			set 
			{ 
				// Notifies only on a real change, and sends no SetChanging call first.
				if(_showAcPopup == value)
					return;

				_showAcPopup = value;
				SetChanged("ShowAcPopup");
			}
		}
	
		public PropEdit()
		{
			// Fields are set directly, so _isValidate stays null and the indexer reports nothing
			// until Text is first assigned.
			_text = "";
			_showAcPopup = true;
			_propertyName = "";
			_tagName = "";
			_isCommonPropertyEqual = true;
		}

		public string PropertyName
		{
			get { return _propertyName; }
			set 
			{
				_propertyName = value;
			}
		}
		public event AcceptValueHandler AcceptValueEvent
		{				
			add
			{
				Delegate comparand, snapshot;

				// Compare-and-swap loop. If another thread replaced the delegate between the
				// snapshot and the exchange, CompareExchange returns the newer value and the
				// combine is retried on it.
				do
				{
					snapshot = _acceptValueEvent;
					Delegate newComparand = Delegate.Combine(snapshot, value);
					comparand = System.Threading.Interlocked.CompareExchange(ref _acceptValueEvent, 
						newComparand as AcceptValueHandler, 
						snapshot as AcceptValueHandler);
				} while(comparand != snapshot);
			}	
			remove
			{

				Delegate comparand, snapshot;
				do
				{
					snapshot = _acceptValueEvent;

					Delegate newComparand = Delegate.Remove(snapshot, value);
					comparand = System.Threading.Interlocked.CompareExchange(ref _acceptValueEvent, newComparand as AcceptValueHandler,
						snapshot as AcceptValueHandler);
				} while(comparand != snapshot);
			}		
		}
		/// <summary>
		/// Removes earlier registrations first, so registering the same handler twice leaves one
		/// copy instead of two.
		/// </summary>
		public virtual void RegisteAcceptValueEvent(AcceptValueHandler handler)
		{
			if(_acceptValueEvent != null)
				UnregisterAcceptValueEvent(handler);

			AcceptValueEvent += handler;
		}
		public virtual void UnregisterAcceptValueEvent(AcceptValueHandler handler)
		{
			if(_acceptValueEvent == null)
				return;

			Delegate[] invokeList = _acceptValueEvent.GetInvocationList();
			int i = 0;
			Delegate d;
			while(i < invokeList.Length)
			{
				d = invokeList[i];
				// Matching is by Method alone, so a delegate from another instance using the same
				// method is removed too.
				if(d.Method == handler.Method)
				{
					AcceptValueEvent -= (d as AcceptValueHandler);
				}
				i++;
			}  // ~while	
		}

		#region IDataErrorInfo Members

		[Browsable(false)]
		public string Error
		{
			get { return null; }
		}

		public string this[string columnName]
		{
			get 
			{
				string result = null;
				
				try
				{
					// Only an explicit false counts; null (never validated) and true give no
					// message.
					if(_isValidate == false)
					{
						if(string.IsNullOrEmpty(_tagName))
							result = StringTable.InvalidTagRagerException_Number;
						else
							result = _tagName;
					}
				}
				catch(Exception ex)
				{
					result = ex.Message;
				}

				// A message is returned only for the "Text" column and only while a handler is
				// registered.
				if(columnName == "Text")
					if(_acceptValueEvent != null)
						return result;
				
				return null;
			}
		}

		#endregion	IDataErrorInfo Members

		#region ICloneable interface implementation

		public virtual object Clone()
		{
			// Creates the runtime type through its parameterless constructor. Only Text and
			// ShowAcPopup are copied; the handlers, PropertyName and tag name start fresh.
			Object clone = Activator.CreateInstance(this.GetType());
			(clone as PropEdit).Text = this.Text;
			(clone as PropEdit).ShowAcPopup = this.ShowAcPopup;
			return clone;
		}

		#endregion

		#region IComparable interface implementation

		public virtual int CompareTo(Object obj)
		{
			PropEdit obsPropEdit = obj as PropEdit;
			if(obsPropEdit == null)
				return 1;

			// Returns only 0 or 1, never negative. For example, texts "A" and "A" give 0, while
			// "A" and "B" give 1 in either order.
			return CompareToMeaning(obsPropEdit.Text) == true ? 0 : 1;
		}
		/// <summary>
		/// Compare 'Meaning' member of the text
		/// </summary>
		/// <param name="a">Candidate text</param>
		/// <returns><value>true</value>if itselfs' meaning member is same as 
		/// param's meaning member or both are null</returns>
		private bool CompareToMeaning(string a)
		{
			if(this.Text == null)
				return a == null;
			else if(a == null)
				return false;
			else
				return this.Text.CompareTo(a) == 0;
		}

		

		#endregion

		#region SetValue interface implementation
		public virtual void SetValue(object newValue, string propertyName)
		{
			
			if (newValue == null)
				return;

			PropEdit t = newValue as PropEdit ;

			// Goes through the setter, so validation and notifications run; propertyName is
			// ignored.
			Text = t.Text;
		}
		#endregion SetValue interface implementation

		#region ICommonTagProperty Members
		[Browsable(false)]
		public virtual bool IsCommonPropertyEqual
		{
			get { return this._isCommonPropertyEqual; }
			set
			{
				if(this._isCommonPropertyEqual != value)
				{
					this._isCommonPropertyEqual = value;
					SetChanged("IsCommonPropertyEqual");
				}	
			}
		}

		[Browsable(false)]
		public virtual bool IsSampleProperty
		{
			get
			{
				return this._isSampleProperty;
			}
			set
			{
				this._isSampleProperty = value;
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if(_disposed)
				return;
			
			if(disposing)
			{
				//Dispose managed resource		
				_text = null;
			}
			// The base class is disposed before _disposed is set, and the early return makes
			// repeated calls do nothing.
			base.Dispose(disposing);

			_disposed = true;
		}
		#endregion
	}
}
