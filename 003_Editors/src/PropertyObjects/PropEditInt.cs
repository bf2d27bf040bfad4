namespace Editors.PropertyObjects
{
	using System;
	using System.Runtime.Serialization;
	using System.Security.Cryptography;
	using System.Windows;

	using WPFHelpers.InterfacesWpf;
	using Kernel.Helpers;

	/// <summary>
	/// Класс для коллекции редактируемых свойств.
	/// </summary>
	[DataContract(Name = "PropEditInt", Namespace = "Editors.PropertyObjects")]
	public class PropEditInt : AbstractPropertyContainer, ICloneable, IComparable, ICommonTagProperty, IPGVisibility, ICommonProperty
	{
		#region Fields

		/// <summary>
		/// Встроенное свойства
		/// </summary>
		[DataMember(Name = "Value")]
		protected int m_nValue;

		// Флаг доступности свойства
		private bool m_bEnabled = true;

		// Флаг видимости свойства
		private Visibility m_Visibility;

		// Флаг, что свойство со значением общим для многих переменных
		private bool m_bCommonPropertyEqual = true;

		// Флаг отображения свойства
		private bool m_bSampleProperty;

		#endregion Fields

		#region Property

		/// <summary>
		/// Undoable integer value. Every change is reported twice: once before it is applied and
		/// once after.
		/// </summary>
		[HideProperty]
		public virtual int Value
		{
			get
			{
				return m_nValue;
			}
			set
			{
				// Assigning the current value does nothing, so no undo step is recorded.
				if (m_nValue == value)
				{
					return;
				}

				// During undo/redo replay the pre-change notice is skipped, so replaying a step
				// does not record a new one. The post-change notice is still sent so bindings
				// refresh.
				if (!InUndoRedo)
				{
					SetChanging("Value");
				}

				m_nValue = value;

				SetChanged("Value");
			}
		}

		public bool IsEnable
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
				{
					return;
				}
				m_bEnabled = value;
				SetChanged("IsEnable");
			}
		}

		public Visibility Visibility
		{
			get { return m_Visibility; }
			set
			{
				if (m_Visibility == value)
				{
					return;
				}

				m_Visibility = value;
				SetChanged("Visibility");
			}
		}

		#endregion Property

		#region Методы

		/// <summary>
		/// Клонировать себя
		/// </summary>
		/// <returns>Копия себя</returns>
		public virtual object Clone()
		{
			// GetType() makes the copy the same runtime type as this object, so every subclass
			// needs a public parameterless constructor. Only Value, IsEnable and Visibility are
			// copied here. IsCommonPropertyEqual and IsSampleProperty keep their defaults in the
			// copy.
			Object obj = Activator.CreateInstance(this.GetType());
			(obj as PropEditInt).Value = Value;
			(obj as PropEditInt).IsEnable = IsEnable;
			(obj as PropEditInt).Visibility = Visibility;

			return obj;
		}

		/// <summary>
		/// Сравнить себя с другим объектом
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			// A null argument, or any object that is not a PropEditInt, sorts after this one.
			PropEditInt objCompare = obj as PropEditInt;
			if (objCompare == null)
			{
				return 1;
			}

			// The other object's value is compared against this one. For example, this = 3 and
			// other = 5 gives 1.
			int nValue = objCompare.Value;
			return nValue.CompareTo(Value);
		}
		/// <summary>
		/// Присвоить значение объекту
		/// </summary>
		/// <param name="newValue">значение</param>
		/// <param name="propertyName">имя свойства</param>
		public virtual void SetValue(object newValue, string propertyName)
		{
			// propertyName is ignored here. Only Value is taken from the source, and anything that
			// is not a PropEditInt is silently ignored.
			PropEditInt propEditInt = (newValue as PropEditInt);
			if (propEditInt == null)
			{
				return;
			}

			Value = propEditInt.Value;
		}

		/// <summary>
		/// Флаг, что свойство со значением общим для многих переменных
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public virtual bool IsCommonPropertyEqual
		{
			get { return m_bCommonPropertyEqual; }
			set
			{
				if (m_bCommonPropertyEqual == value)
				{
					return;
				}

				m_bCommonPropertyEqual = value;
				SetChanged("IsCommonPropertyEqual");
			}
		}

		/// <summary>
		/// Это свойство должно отображаться или нет 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public virtual bool IsSampleProperty
		{
			get { return m_bSampleProperty; }
			// No change notification is raised, unlike the other flags.
			set { m_bSampleProperty = value; }
		}

		#endregion Методы

		public void CloneValidationEvents(Object oTargetObject)
		{
		}

		public PropEditInt()
			: base()
		{
		}
	}

	/// <summary>
	/// Редактируемое свойство - описывающее int со доступными полями
	/// </summary>
	public class PropEditIntEnabled : PropEditInt, IPropertyEnabled, IDisposable
	{
		#region Property

		// Признак доступности переменной
		private bool m_IsEnabled;

		// Признак доступности переменной
		public bool IsEnabled
		{
			get { return m_IsEnabled; }
			set
			{
				if (m_IsEnabled == value)
				{
					return;
				}
				m_IsEnabled = value;
				SetChanged("IsEnabled");
			}
		}

		#endregion Property

		#region Ctor

		/// <summary>
		/// Needed by Clone, which creates copies through Activator.
		/// </summary>
		public PropEditIntEnabled()
			: base()
		{
		}

		#endregion Ctor

		#region Methods

		/// <summary>
		/// Clone
		/// </summary>
		public override object Clone()
		{
			// The base class already created this runtime type, so the cast holds. The base also
			// copied Value, IsEnable and Visibility.
			PropEditIntEnabled enumItem = (PropEditIntEnabled)base.Clone();
			enumItem.IsEnabled = IsEnabled;

			return enumItem;
		}

		/// <summary>
		/// Сравнить себя с другим объектом
		/// </summary>
		public override int CompareTo(object obj)
		{
			// This only tests for equality: 0 means Value and IsEnabled both match, and 1 means
			// anything else. It never returns -1.
			PropEditIntEnabled objCompare = obj as PropEditIntEnabled;
			if (objCompare == null)
			{
				return 1;
			}

			if (base.CompareTo(objCompare) != 0)
			{
				return 1;
			}

			bool bIsEnabled = objCompare.IsEnabled;
			if (bIsEnabled.CompareTo(IsEnabled) != 0)
			{
				return 1;
			}

			return 0;
		}
		/// <summary>
		/// Изменить значения переменной
		/// </summary>
		/// <param name="newValue">Новое значение</param>
		/// <param name="propertyName">имя свойства</param>
		public override void SetValue(object newValue, string propertyName)
		{
			PropEditIntEnabled enumValue = newValue as PropEditIntEnabled;
			if (enumValue == null)
			{
				return;
			}

			// A change to IsEnabled copies just that flag and leaves Value untouched. Every other
			// property name falls through to copying Value.
			if (propertyName == "IsEnabled")
			{
				IsEnabled = enumValue.IsEnabled;
				return;
			}

			base.SetValue(newValue, propertyName);
		}

		/// <summary>
		/// Флаг, что свойство со значением общим для многих переменных
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override bool IsCommonPropertyEqual
		{
			get { return base.IsCommonPropertyEqual; }
			set { base.IsCommonPropertyEqual = value; }
		}

		/// <summary>
		/// Это свойство должно отображаться или нет 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override bool IsSampleProperty
		{
			get { return base.IsSampleProperty; }
			set { base.IsSampleProperty = value; }
		}

		#endregion Methods
	}
}
