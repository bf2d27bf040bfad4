namespace Editors.PropertyObjects
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Делегат проверки допустимости нового значения
	/// </summary>
	/// <param name="oOwner">Свойство, значение которого меняется</param>
	/// <param name="bValue">Новое значение</param>
	/// <returns>true, если значение допустимо</returns>
	public delegate bool AcceptValueBoolHandler(PropBool oOwner, bool bValue);

	/// <summary>
	/// Boolean property whose switch to true can be refused by AcceptValueBoolEvent subscribers.
	/// </summary>
	public class ValidatedPropBool : PropBool
	{
		#region Fields

		/// <summary>
		/// Передаваемые параметры, возможно заменить на lock если значения переменной 
		/// может быть изменено из разных потоков
		/// </summary>
		private Boolean m_AcceptedValue = true;

		/// <summary>
		/// Делегат проверки допустимости нового значения
		/// </summary>
		private AcceptValueBoolHandler m_UserAcceptValueBoolHandler = null;
		#endregion Fields

		#region Property

		/// <summary>
		/// Значение свойства типа Boolean
		/// </summary>
		[HideProperty]
		public override bool Value
		{
			get
			{
				return m_bValue;
			}
			set
			{
				// Если задали true, то проверяем на валидность
				if (value)
				{
					// The check runs even when the value is already true. With several subscribers
					// the delegate call returns only the last one's answer. With no subscribers
					// the value is accepted.
					m_AcceptedValue = m_UserAcceptValueBoolHandler == null || m_UserAcceptValueBoolHandler(this, value);
				}

				if (m_bValue == value)
				{
					return;
				}

				// m_AcceptedValue keeps the result of the last check for true. An assignment of
				// false is not checked.
				if (value && !m_AcceptedValue)
				{
					return;
				}

				// During undo/redo replay the pre-change notice is skipped, so replaying a step
				// does not record a new one.
				if (!InUndoRedo)
				{
					SetChanging("Value");
				}

				m_bValue = value;
				SetChanged("Value");
			}
		}
		#endregion Property

		#region Validation
		#region Matching events

		/// <summary>
		/// Подключение к указателю события
		/// </summary>
		public event AcceptValueBoolHandler AcceptValueBoolEvent
		{
			add
			{
				AcceptValueBoolHandler oldValue;
				AcceptValueBoolHandler newValue;
				// Lock-free subscribe: if another thread replaced the delegate between the read
				// and the swap, the combine is retried against the fresh value.
				do
				{
					oldValue = m_UserAcceptValueBoolHandler;
					newValue = (AcceptValueBoolHandler)Delegate.Combine(oldValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref m_UserAcceptValueBoolHandler, newValue, oldValue) != oldValue);
			}
			remove
			{
				AcceptValueBoolHandler oldValue;
				AcceptValueBoolHandler newValue;
				// Same retry loop for unsubscribe. Removing a handler that was never added leaves
				// the delegate unchanged.
				do
				{
					oldValue = m_UserAcceptValueBoolHandler;
					newValue = (AcceptValueBoolHandler)Delegate.Remove(oldValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref m_UserAcceptValueBoolHandler, newValue, oldValue) != oldValue);
			}
		}
		#endregion Matching events

		#endregion Validation

		#region Methods

		/// <summary>
		/// Клонировать себя
		/// </summary>
		public override object Clone()
		{
			// The copy comes from the base class, so validation subscribers are not carried over
			// to it.
			return base.Clone();
		}

		/// <summary>
		/// Сравнить себя с другим объектом
		/// </summary>
		public override int CompareTo(object obj)
		{
			return base.CompareTo(obj);
		}

		/// <summary>
		/// Присвоить значение объекту
		/// </summary>
		/// <param name="newValue">Новое значение свойства</param>
		/// <param name="propertyName">значение</param>
		public override void SetValue(object newValue, string propertyName)
		{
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

		/// <summary>
		/// Конструктор
		/// </summary>
		public ValidatedPropBool()
			: base()
		{
		}
	}
}
