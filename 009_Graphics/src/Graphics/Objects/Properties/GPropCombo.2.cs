/*
 * Holds a combo-box style property: a list of option strings, a selected index into it, size
 * limits and the text and state of an enable checkbox, each raising change notifications through
 * SetChanging and SetChanged from AbstractPropertyContainer. Clone copies the values into a new
 * instance of the runtime type, and SetValue copies all values or one named value from another
 * GPropCombo. The serialization hooks record the loaded index as InitialValue and re-run Validate
 * before saving when the error flag is set.
 */
using Editors;
using Kernel;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
	public class GPropCombo : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty
	{
		/// <summary>
		/// Can become null after Dispose or when Options is assigned null, which is why
		/// SelectedValue and SetValue check for null.
		/// </summary>
		protected List<string> m_lsOptions = new List<string>();
		protected int m_nSelectedIndex;

		/// <summary>
		/// Only this field and m_bHasError carry DataMember in this file.
		/// </summary>
		[DataMember(Name = "PropComboEnabled")]
		bool m_bPropComboEnabled = true;
		
		protected double m_dMinWidth = 10;
		protected double m_dMinHeight = 20;

		/// <summary>
		/// Set only in OnDeserialized, so it holds the index as loaded and is not changed by later
		/// selections.
		/// </summary>
		int m_nInitialValue;

		[HidePropertyAttribute]
		public virtual List<string> Options
		{
			get { return m_lsOptions; }
			set
			{
				// Keeps the caller's list reference rather than copying it, and raises the
				// notification even when the same list is assigned again.
				m_lsOptions = value;
				SetChanged("Options");
			}
		}

		[HidePropertyAttribute]
		public virtual int SelectedIndex
		{
			get { return m_nSelectedIndex; }
			set
			{
				// Repeating the current index returns early, except when the index is -1. With
				// index 2, setting 2 raises nothing; with index -1, setting -1 raises every
				// notification again.
				if (m_nSelectedIndex != -1 && m_nSelectedIndex == value)
					return;

				// During undo or redo only SetChanged is raised, not SetChanging.
				if (!InUndoRedo)
					SetChanging("SelectedIndex");
				m_nSelectedIndex = value;
				SetChanged("SelectedIndex");
				// SelectedValue is computed from the index, so bindings to it are told to refresh
				// as well.
				SetChanged("SelectedValue");
			}
		}

		public bool PropComboEnabled
		{
			get { return m_bPropComboEnabled; }
			set
			{
				if (m_bPropComboEnabled == value)
					return;

				m_bPropComboEnabled = value;
				SetChanged("PropComboEnabled");
			}

		}

		[HidePropertyAttribute]
		public virtual double MinWidth
		{
			get { return m_dMinWidth; }
			// Has no equality check, so every assignment raises MinWidth, unlike the guarded
			// setters.
			set { m_dMinWidth = value; SetChanged("MinWidth"); }
		}

		[HidePropertyAttribute]
		public virtual double MinHeight
		{
			get { return m_dMinHeight; }
			set { m_dMinHeight = value; SetChanged("MinHeight"); }
		}

		[Browsable(false)]
		public int InitialValue
		{
			get { return m_nInitialValue; }
		}

		Visibility m_visibility = Visibility.Collapsed;
		public Visibility GroupBoxVisibility
		{
			get { return m_visibility; }
			set
			{
				if (m_visibility == value)
					return;

				m_visibility = value;
				SetChanged("GroupBoxVisibility");
			}
		}

		string m_strIsEnabledText = "";
		public string IsEnabledText
		{
			get { return m_strIsEnabledText; }
			set
			{
				if (m_strIsEnabledText != value)
				{
					m_strIsEnabledText = value;
					SetChanged("IsEnabledText");
				}
			}
		}

		bool m_bIsEnabledChecked = true;
		public bool IsEnabledChecked
		{
			get { return m_bIsEnabledChecked; }
			set
			{
				if (m_bIsEnabledChecked == value)
					return;

				if (!InUndoRedo)
					SetChanging("IsEnabledChecked");
				m_bIsEnabledChecked = value;
				SetChanged("IsEnabledChecked");
			}
		}

		Thickness m_margin = new Thickness(0);
		public Thickness Margin
		{
			get { return m_margin; }
			set
			{
				if (m_margin == value)
					return;

				if (!InUndoRedo)
					SetChanging("Margin");
				m_margin = value;
				SetChanged("Margin");
			}
		}

		public string SelectedValue
		{
			get
			{
				if (m_lsOptions == null)
					return string.Empty;

				// With options ["A","B"], index 1 gives "B", while index 2 or -1 gives an empty
				// string.
				if (m_nSelectedIndex > -1 && m_nSelectedIndex < m_lsOptions.Count)
					return m_lsOptions[m_nSelectedIndex];

				return string.Empty;
			}
		}

		public virtual object Clone()
		{
			// Creates the runtime type, so a derived class needs a public parameterless
			// constructor. PropComboEnabled, IsCommonPropertyEqual and HasError are not copied,
			// and Options is copied into a new list so the clone does not share it.
			object obj = Activator.CreateInstance(GetType());
			((GPropCombo)obj).SelectedIndex = SelectedIndex;
			((GPropCombo)obj).MinWidth = MinWidth;
			((GPropCombo)obj).MinHeight = MinHeight;
			((GPropCombo)obj).GroupBoxVisibility = GroupBoxVisibility;
			((GPropCombo)obj).IsEnabledChecked = IsEnabledChecked;
			((GPropCombo)obj).IsEnabledText = IsEnabledText;
			((GPropCombo)obj).Margin = Margin;
			((GPropCombo)obj).Options = new System.Collections.Generic.List<string>();
			foreach (string m_strOption in Options)
				((GPropCombo)obj).Options.Add(m_strOption);
			return obj;
		}

		public virtual object Clone(object obj)
		{
			// Returns null when the other object is not a GPropCombo.
			if (!(obj is GPropCombo))
				return null;

			object objClone = Activator.CreateInstance(GetType()); ;

			((GPropCombo)objClone).SelectedIndex = SelectedIndex;
			((GPropCombo)objClone).MinWidth = MinWidth;
			((GPropCombo)objClone).MinHeight = MinHeight;
			((GPropCombo)objClone).GroupBoxVisibility = GroupBoxVisibility;
			((GPropCombo)objClone).IsEnabledChecked = IsEnabledChecked;
			((GPropCombo)objClone).IsEnabledText = IsEnabledText;
			((GPropCombo)objClone).Margin = Margin;

			// Keeps the selection only when this and obj agree. If this has index 3 and obj has 1,
			// the clone gets -1.
			if (SelectedIndex != ((GPropCombo)obj).SelectedIndex)
				((GPropCombo)objClone).SelectedIndex = -1;

			((GPropCombo)objClone).Options = new System.Collections.Generic.List<string>();
			foreach (string m_strOption in Options)
				((GPropCombo)objClone).Options.Add(m_strOption);

			return objClone;
		}

		/// <summary>
		/// Returns 0 only for another GPropCombo with the same SelectedIndex and 1 otherwise, never
		/// -1, so it works as an equality test rather than an ordering.
		/// </summary>
		public int CompareTo(object obj)
		{
			GPropCombo objContent = obj as GPropCombo;

			if (objContent == null)
				return 1;

			if(objContent.SelectedIndex != this.SelectedIndex)
				return 1;

			return 0;
		}

		public void SetValue(object newValue, string propertyName)
		{
			GPropCombo oSourceObject = newValue as GPropCombo;

			if (oSourceObject == null)
				return;

			// An empty name copies Options, SelectedIndex, MinWidth, GroupBoxVisibility,
			// IsEnabledChecked, IsEnabledText and Margin.
			if (string.IsNullOrEmpty(propertyName))
			{
				if (oSourceObject.Options != null)
				{
					// The list is replaced only when the contents differ element by element.
					if (this.Options == null || !Options.SequenceEqual(oSourceObject.Options))
					{
						if (this.Options != null)
							this.Options.Clear();
						// The old list is cleared first, so any other holder of that reference
						// sees it empty.
						this.Options = new List<string>();
						foreach (string option in oSourceObject.Options)
							this.Options.Add(option);
						SetChanged("Options");
					}
				}

				this.SelectedIndex = oSourceObject.SelectedIndex;
				// The explicit SetChanged calls raise the notification even when the setter
				// returned early for an equal value, so some changes are notified twice.
				SetChanged("SelectedIndex");
				this.MinWidth = oSourceObject.MinWidth;
				SetChanged("MinWidth");
				this.GroupBoxVisibility = oSourceObject.GroupBoxVisibility;
				SetChanged("GroupBoxVisibility");
				this.IsEnabledChecked = oSourceObject.IsEnabledChecked;
				SetChanged("IsEnabledChecked");
				this.IsEnabledText = oSourceObject.IsEnabledText;
				SetChanged("IsEnabledText");
				this.Margin = oSourceObject.Margin;
				SetChanged("Margin");
				return;
			}

			if (propertyName == "Options")
			{
				// Here the existing list is refilled in place, and nothing happens when either
				// list is null.
				if (this.Options == null)
					return;

				if (oSourceObject.Options == null)
					return;

				if (!Options.SequenceEqual(oSourceObject.Options))
				{
					this.Options.Clear();
					foreach (string option in oSourceObject.Options)
						this.Options.Add(option);
					SetChanged("Options");
				}
			}
			else if (propertyName == "SelectedIndex")
			{
				this.SelectedIndex = oSourceObject.SelectedIndex;
				SetChanged("SelectedIndex");
			}
			else if (propertyName == "MinWidth")
			{
				this.MinWidth = oSourceObject.MinWidth;
				SetChanged("MinWidth");
			}
			else if (propertyName == "Margin")
			{
				this.Margin = oSourceObject.Margin;
				SetChanged("Margin");
			}
			else if (propertyName == "IsEnabledChecked")
			{
				this.IsEnabledChecked = oSourceObject.IsEnabledChecked;
				SetChanged("IsEnabledChecked");
			}
			else if (propertyName == "IsEnabledText")
			{
				this.IsEnabledText = oSourceObject.IsEnabledText;
				SetChanged("IsEnabledText");
			}
			else if (propertyName == "MinHeight")
			{
				this.MinHeight = oSourceObject.MinHeight;
				SetChanged("MinHeight");
			}
			else if (propertyName == "GroupBoxVisibility")
			{
				GroupBoxVisibility = oSourceObject.GroupBoxVisibility;
				SetChanged("GroupBoxVisibility");
			}
		}

		protected bool m_bIsCommonPropertyEqual = true;
		[Browsable(false)]
		public virtual bool IsCommonPropertyEqual
		{
			get
			{
				return m_bIsCommonPropertyEqual;
			}
			set
			{
				if (m_bIsCommonPropertyEqual == value)
					return;

				m_bIsCommonPropertyEqual = value;
				SetChanged("IsCommonPropertyEqual");
			}
		}

		public virtual void CloneValidationEvents(Object oTargetObject)
		{

		}

		[OnSerializing]
		void OnSeriealizing(StreamingContext context)
		{
			// Re-runs Validate with a temporary error list that is then discarded. The base
			// Validate returns true and does nothing, so only an override has any effect here.
			if(m_bHasError)
			{
				List<MessageData> errList = new List<MessageData>();
				Validate("", ref errList);
				errList.Clear();
				errList = null;
			}
		}

		[DataMember(Name = "HasError")]
		protected bool m_bHasError = false;
		[Browsable(false)]
		public bool HasError
		{
			get { return m_bHasError; }
		}

		public virtual bool Validate(string text, ref List<MessageData> errors
								   , string propertyName = ""
								   , string objectName = ""
								   , string fileName = ""
								   , string filePath = "")
		{ 
			return true; 
		}

		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			// Records the deserialized index as the baseline that InitialValue reports.
			m_nInitialValue = m_nSelectedIndex;
		}

		bool _bDisposed;
		
		protected override void Dispose(bool disposing)
		{
			// Repeated calls return early. After disposal Options returns null and SelectedValue
			// returns an empty string.
			if (_bDisposed)
				return;

			if (disposing)
			{
				if (m_lsOptions != null)
				{
					for (int i = 0; i < m_lsOptions.Count; ++i)
						m_lsOptions[i] = null;

					m_lsOptions.Clear();
					m_lsOptions = null;
				}
				m_strIsEnabledText = null;
			}

			base.Dispose(disposing);
			_bDisposed = true;
		}
	}
}
