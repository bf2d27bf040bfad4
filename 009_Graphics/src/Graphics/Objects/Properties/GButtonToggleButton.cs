/*
 * Holds a button's toggle settings as two child properties, a boolean toggle flag and an editable
 * tag, and is stored through a data contract. After SetNotificationChanges wires it to the
 * children's events, it turns their change notifications into its own PropertyChanged and
 * PropertyChanging events, keyed by property name. Along the way it puts an '@' in front of tag
 * expressions and keeps the tag's enabled state in step with the toggle value. Dispose unhooks and
 * releases both children, and the OnDeserialized callback rebuilds any child the stream left null
 * and re-applies display settings.
 */
using ConfigSuite.AttributeHelper;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;


namespace Graphics.Objects.Properties
{
	/// <summary>
	/// Both data members are optional, so data that lacks either one still loads, and Deserialized
	/// then creates the missing child.
	/// </summary>
	[DataContract(Name = "GButtonToggleButton", Namespace = "Graphics.Objects")]
	public class GButtonToggleButton : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
	{
		[DataMember(Name = "ToggleButton", IsRequired = false)]
		private GPropBool m_BToggleButton;
		[DataMember(Name = "Tag", IsRequired = false)]
		private GPropEditTag m_BTag;

		/// <summary>
		/// Set by SetNotificationChanges; when true, tag changes are reported as they are, without
		/// the '@' prefix step.
		/// </summary>
		private bool m_bSubscribed = false;

		/// <summary>
		/// Backing delegates for the custom event accessors below; SetChanged and SetChanging read
		/// them directly.
		/// </summary>
		private PropertyChangedEventHandler m_PropertyChanged;
		private PropertyChangingEventHandler m_PropertyChanging;

		public GButtonToggleButton()
		{
			m_BToggleButton = new GPropBool();
			m_BTag = new GPropEditTag();

			// The toggle flag is collapsed, and the tag starts enabled only if the toggle's
			// initial value is true.
			m_BToggleButton.IsVisible = Visibility.Collapsed;
			m_BTag.IsEnabled = m_BToggleButton.Value;
			m_BTag.PropertyName = "Tag";

			// Both flags start true; m_bInUndoRedo already has that value from its field
			// initializer.
			m_bIsCommonPropertyEqual = true;
			m_bInUndoRedo = true;
		}

		[AttributeDescription("Description_ToggleButton")]
		[AttributeDisplayName("DisplayName_ToggleButton")]
		[Order(0)]
		public GPropBool ToggleButton
		{
			get => m_BToggleButton;
			set => m_BToggleButton = value;
		}

		[AttributeDescription("Description_Tag")]
		[AttributeTooltip("PropertyGrid_Config_ToggleButton_Tag")]
		[Order(1)]
		[AttributeDisplayName("DisplayName_Tag")]
		public GPropEditTag Tag
		{
			get => m_BTag;
			set => m_BTag = value;
		}


		/// <summary>
		/// Set Notifications change
		/// </summary>
		/// <param name="subscribed"></param>
		public void SetNotificationChanges(bool subscribed)
		{
			// Changed handlers are always registered, but changing handlers are registered only
			// when subscribed is false.
			m_bSubscribed = subscribed;
			m_BToggleButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
			m_BTag.RegisterOnPropertyChanged(ProcessPropertyChanged);

			if (subscribed)
			{
				return;
			}

			m_BToggleButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
			m_BTag.RegisterOnPropertyChanging(ProcessPropertyChanging);
		}

		protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
		{
			// Error and IsCommonPropertyEqual notifications from the children are not forwarded.
			if (e.PropertyName == "Error")
			{
				return;
			}
			else if (e.PropertyName == "IsCommonPropertyEqual")
			{
				return;
			}
			else if (obj == m_BTag)
			{
				if (m_bSubscribed)
				{
					SetChanged("Tag");
					return;
				}
				// Examples: "Pump1" becomes "@Pump1"; "@Pump1" and any text containing '#' stay as
				// they are; the literal "?????" is left unchanged too. Each of these paths, and an
				// empty expression, reports "Tag".
				if (!string.IsNullOrEmpty(m_BTag.Expression))
				{
					string text = m_BTag.Expression;
					if (!text.StartsWith('@'.ToString()))
					{
						if (m_BTag.Expression.IndexOf('#') != -1)
						{
							SetChanged("Tag");
							return;
						}
						if (m_BTag.Expression != "?????")
						{
							// The rewrite is wrapped in InUndoRedo true/false on the tag, so the
							// tag's flag is false afterwards whatever it was before. If the
							// Expression setter raises a change, the re-entry finds the '@' prefix
							// and only reports Tag.
							m_BTag.InUndoRedo = true;
							m_BTag.Expression = "@" + m_BTag.Expression;
							m_BTag.InUndoRedo = false;
						}
					}
					SetChanged("Tag");
				}
				else
				{
					SetChanged("Tag");
				}
			}
			else
			{
				if (obj != m_BToggleButton)
				{
					return;
				}

				// The tag is editable only while the toggle is on, so both names are reported
				// because the tag's enabled state may have changed too.
				m_BTag.IsEnabled = m_BToggleButton.Value;
				SetChanged("Tag");
				SetChanged("ToggleButton");
			}
		}

		protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
		{
			// Changing notifications from any sender other than the two children are ignored.
			if (obj != m_BToggleButton)
			{
				if (obj == m_BTag)
				{
					SetChanging("BTag");
				}
				return;
			}

			SetChanging("ToggleButton");
		}

		#region event PropertyChanged
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// A lock-free add: the combined delegate is swapped in with CompareExchange, and
				// the loop retries if another thread replaced the field between the read and the
				// swap.
				var eventHandler = m_PropertyChanged;

				PropertyChangedEventHandler value2;

				do
				{
					value2 = eventHandler;

					var value3 = (PropertyChangedEventHandler)Delegate.Combine(value2, value);

					eventHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, value3, value2);
				}
				while (eventHandler != value2);
			}
			// The same retry loop, using Delegate.Remove.
			remove
			{
				var eventHandler = m_PropertyChanged;

				PropertyChangedEventHandler value2;

				do
				{
					value2 = eventHandler;

					var value3 = (PropertyChangedEventHandler)Delegate.Remove(value2, value);

					eventHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		protected void SetChanged(string name)
		{
			// Copying to a local means a handler removed on another thread between the null check
			// and the call cannot cause a null invocation.
			PropertyChangedEventHandler eventHandler = m_PropertyChanged;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, new PropertyChangedEventArgs(name));
		}

		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// While the application is being validated, no handler is attached.
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			// Existing handlers with the same method are removed first, so registering twice
			// leaves one subscription. Matching is by Method only, so a handler with that method
			// on another target instance is removed as well.
			if (m_PropertyChanged != null)
			{
				UnregisterOnPropertyChanged(handler);
			}
			PropertyChanged += handler;
		}

		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (m_PropertyChanged != null)
			{
				Delegate[] invocationList = m_PropertyChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate @delegate = invocationList[i];
					if (@delegate.Method == handler.Method)
					{
						PropertyChanged -= (PropertyChangedEventHandler)@delegate;
					}
				}
			}
		}
		#endregion


		#region event PropertyChanging

		/// <summary>
		/// Uses the same CompareExchange retry pattern as PropertyChanged.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging
		{
			add
			{
				PropertyChangingEventHandler eventHandler = m_PropertyChanging;

				PropertyChangingEventHandler value2;

				do
				{
					value2 = eventHandler;

					var value3 = (PropertyChangingEventHandler)Delegate.Combine(value2, value);

					eventHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanging, value3, value2);
				}
				while (eventHandler != value2);
			}
			remove
			{
				PropertyChangingEventHandler eventHandler = m_PropertyChanging;

				PropertyChangingEventHandler value2;

				do
				{
					value2 = eventHandler;

					var value3 = (PropertyChangingEventHandler)Delegate.Remove(value2, value);

					eventHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanging, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		protected void SetChanging(string name)
		{
			PropertyChangingEventHandler eventHandler = m_PropertyChanging;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, new PropertyChangingEventArgs(name));
		}

		/// <summary>
		/// Follows the same rules as RegisterOnPropertyChanged: nothing is attached during
		/// validation, and same-method handlers are replaced.
		/// </summary>
		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			if (m_PropertyChanging != null)
			{
				UnregisterOnPropertyChanging(handler);
			}
			PropertyChanging += handler;
		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (m_PropertyChanging != null)
			{
				Delegate[] invocationList = m_PropertyChanging.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate @delegate = invocationList[i];
					if (@delegate.Method == handler.Method)
					{
						PropertyChanging -= (PropertyChangingEventHandler)@delegate;
					}
				}
			}
		}
		#endregion


		/// <summary>
		/// Only the two children are copied, through their own Clone. The new instance's flags come
		/// from its constructor, and no subscriptions are carried over.
		/// </summary>
		public object Clone()
		{
			return new GButtonToggleButton
			{
				ToggleButton = (m_BToggleButton.Clone() as GPropBool),
				Tag = (m_BTag.Clone() as GPropEditTag)
			};
		}

		/// <summary>
		/// Returns 0 only when both children compare equal. Any difference, or an argument of
		/// another type, gives 1, so this acts as an equality test rather than an ordering.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is GButtonToggleButton gButtonToggleButton))
			{
				return 1;
			}
			if (m_BTag.CompareTo(gButtonToggleButton.m_BTag) != 0)
			{
				return 1;
			}
			if (m_BToggleButton.CompareTo(gButtonToggleButton.m_BToggleButton) != 0)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// A source that is not a GButtonToggleButton is ignored. "ToggleButton" copies only the
		/// flag, "Tag" copies only the tag, and null or empty copies both; any other name copies
		/// nothing.
		/// </summary>
		public void SetValue(object newValue, string propertyName)
		{
			GButtonToggleButton gbuttonToggleButton = newValue as GButtonToggleButton;
			if (gbuttonToggleButton == null)
			{
				return;
			}
			if (propertyName == "ToggleButton")
			{
				m_BToggleButton.SetValue(gbuttonToggleButton.m_BToggleButton, propertyName);
				return;
			}
			if (propertyName == "Tag")
			{
				m_BTag.SetValue(gbuttonToggleButton.m_BTag, propertyName);
				return;
			}
			if (propertyName == null || propertyName.Length == 0)
			{
				m_BToggleButton.SetValue(gbuttonToggleButton.m_BToggleButton, propertyName);
				m_BTag.SetValue(gbuttonToggleButton.m_BTag, propertyName);
			}
		}

		private bool m_bIsCommonPropertyEqual;

		[Browsable(false)]
		public virtual bool IsCommonPropertyEqual
		{
			get => m_bIsCommonPropertyEqual;
			set
			{
				// Raises a notification only when the value actually changes;
				// ProcessPropertyChanged drops this name when it comes from a child.
				if (m_bIsCommonPropertyEqual != value)
				{
					m_bIsCommonPropertyEqual = value;
					SetChanged("IsCommonPropertyEqual");
				}
			}
		}

		private bool m_bInUndoRedo = true;

		[Browsable(false)]
		public bool InUndoRedo
		{
			get => m_bInUndoRedo;
			// The value is only stored here; no notification is raised.
			set
			{
				if (m_bInUndoRedo != value)
				{
					m_bInUndoRedo = value;
				}
			}
		}

		/// <summary>
		/// Clone events
		/// </summary>
		/// <param name="oTargetObject"></param>
		public virtual void CloneValidationEvents(object oTargetObject)
		{
		}

		/// <summary>
		/// Validate object
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
		{
			// Validation always succeeds and adds no messages to errors.
			return true;
		}

		/// <summary>
		/// Error from validaion
		/// </summary>
		[Browsable(false)]
		public bool HasError => false;


		/// <summary>
		/// Dispose this object
		/// </summary>
		public void Dispose()
		{
			// The standard dispose pattern: managed cleanup runs in Dispose(true), and
			// finalization is suppressed.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool m_bDisposed;

		/// <summary>
		/// Dispose this object
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// A repeated call does nothing. After the first call both children are null, so the
			// ToggleButton and Tag getters return null.
			if (m_bDisposed)
			{
				return;
			}
			if (disposing)
			{
				// Handlers are unregistered before each child is disposed, so the child no longer
				// calls back into this object.
				if (m_BToggleButton != null)
				{
					m_BToggleButton.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					m_BToggleButton.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					m_BToggleButton.Dispose();
					m_BToggleButton = null;
				}
				if (m_BTag != null)
				{
					m_BTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					m_BTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					m_BTag.Dispose();
					m_BTag = null;
				}
			}
			m_bDisposed = true;
		}

		[OnDeserialized]
		public void Deserialized(StreamingContext context)
		{
			// Data contract deserialization does not run the constructor, so a child missing from
			// the stream would be null here. It is created, and the collapsed visibility and the
			// "Tag" property name are re-applied.
			if (m_BToggleButton == null)
			{
				m_BToggleButton = new GPropBool();
			}

			m_BToggleButton.IsVisible = Visibility.Collapsed;

			if (m_BTag == null)
			{
				m_BTag = new GPropEditTag();
			}

			m_BTag.PropertyName = "Tag";
		}
	}
}
