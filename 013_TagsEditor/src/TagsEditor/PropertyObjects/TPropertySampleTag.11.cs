using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.ComponentModel;
using Kernel.Tag;
using Kernel.Log;
using Memento;
using ConfigSuite.AttributeHelper;

using Editors.PropertyObjects;
using Kernel.Helpers;

namespace TagsEditor.PropertyObjects
{
	/// <summary>
	/// PropertyObject для свойств семплов тегов
	/// </summary>
	[AttributeDisplayName("DisplayName_GViewSelectedItems")]
	public partial class TPropertySampleTag : TProperty, ICommonObject
	{
		private BeginPropertiesChangedHandler beginChangedHandler;

		public event BeginPropertiesChangedHandler BeginPropertiesChangedEvent
		{
			add { beginChangedHandler += value; }
			remove { beginChangedHandler -= value; }
		}

		/// <summary>
		/// Добавляет EventHandler BeginPropertyChanged, в который можно добавить методы,
		/// которые будут вызваны перед применением изменений к редактируемому семплу. 
		/// Первый параметр методов при их вызове - выбранные пользователем теги, второй - имя
		/// изменённого в настройках поля, третий - его новое значение, четвёртый - старое.
		/// </summary>
		/// <param name="handler"> </param>
		public void RegisterBeginPropertiesChanged(BeginPropertiesChangedHandler handler)
		{
			// Subscribers are matched by MethodInfo only, not by target, so registering the same
			// method again replaces the earlier subscription, even one made from another instance.
			// Any number of old entries with that method are removed before the new one is added,
			// so each method is subscribed at most once.
			if (beginChangedHandler != null)
			{
				Delegate[] invList = beginChangedHandler.GetInvocationList();
				for (int i = 0; i < invList.Length; i++)
					if (invList[i].Method == handler.Method)
						BeginPropertiesChangedEvent -= (BeginPropertiesChangedHandler)invList[i];
				BeginPropertiesChangedEvent += handler;
				return;
			}
			BeginPropertiesChangedEvent += handler;
		}

		private EndPropertiesChangedHandler endChangedHandler;

		public event EndPropertiesChangedHandler EndPropertiesChangedEvent
		{
			add { endChangedHandler += value; }
			remove { endChangedHandler -= value; }
		}

		/// <summary>
		/// Добавляет EventHandler EndPropertyChanged, в который можно добавить методы,
		/// которые будут вызваны после применения изменений к зарегистрированному тегу. 
		/// Первый параметр методов при их вызове - выбранные пользователем теги, второй - имя
		/// изменённого в настройках поля, третий - его новое значение, четвёртый - старое.
		/// </summary>
		/// <param name="handler"> </param>
		public void RegisterEndPropertiesChanged(EndPropertiesChangedHandler handler)
		{
			// Same replace-by-method rule as for the begin handlers: an earlier subscription with
			// the same method is dropped, whatever its target, and then the new handler is added.
			if (endChangedHandler != null)
			{
				Delegate[] invList = endChangedHandler.GetInvocationList();
				for (int i = 0; i < invList.Length; i++)
					if (invList[i].Method == handler.Method)
						EndPropertiesChangedEvent -= (EndPropertiesChangedHandler)invList[i];
				EndPropertiesChangedEvent += handler;
				return;
			}
			EndPropertiesChangedEvent += handler;
		}

		/// <summary>
		/// Убивание всех событий
		/// </summary>
		private void ResetChangedHandlers()
		{
			beginChangedHandler = null;
			endChangedHandler = null;
		}

		// Список (модель) выбранных тегов для предоставления пользователю информации о текущем свойстве.
		// Устанавливается извне.
		private ObservableCollection<TProperty> m_oSelectedItems;

		// Выбранные объекты
		public ObservableCollection<TProperty> SelectedItems
		{
			get { return m_oSelectedItems; }
		}

		//следующие свойства служат для групповораго изменения свойств тегов 
		//в обоих словарях первый уровень - имя сбойства 
		//PropertyInfo описывает  свойство одного объекта
		private Dictionary<string, Dictionary<object, PropertyDescriptor>> nestedDescriptors =
			new Dictionary<string, Dictionary<object, PropertyDescriptor>>();
		/// <summary>
		/// The live dictionary is returned, not a copy, so changes made by callers affect this
		/// object's state.
		/// </summary>
		public Dictionary<string, Dictionary<object, PropertyDescriptor>> ObjectProperties
		{
			get { return nestedDescriptors; }
		}

		// равны ли все объекты в множестве. Bool? чтобы имел папнулл значения
		private Dictionary<string, bool?> commonBoolValues = new Dictionary<string, bool?>();
		/// <summary>
		/// Null is a third state here alongside true and false, so callers must handle all three.
		/// </summary>
		public Dictionary<string, bool?> EqualsProp { get { return commonBoolValues; } }

		//если свойство объекта сложного типа может быть развернуто (напрмер уставки)
		private Dictionary<string, Dictionary<object, PropertyInfo>> subPropertyInfos =
			new Dictionary<string, Dictionary<object, PropertyInfo>>();
		public Dictionary<string, Dictionary<object, PropertyInfo>> SubProperties { get { return subPropertyInfos; } }

		private Dictionary<string, bool?> commonBoolStates = new Dictionary<string, bool?>();
		public Dictionary<string, bool?> EqualsSubProp { get { return commonBoolStates; } }

		/// <summary>
		/// очистка
		/// </summary>
		public void Clear()
		{
			// ClearHelpers also empties the descriptor, notifier and sub-property dictionaries.
			// Only the selection and the two equality maps are cleared directly here.
			m_oSelectedItems.Clear();
			commonBoolValues.Clear();
			ClearHelpers();
			commonBoolStates.Clear();
		}

		#region for groupChange

		private Dictionary<string, INotifyPropertyChanged> notifiers =
					   new Dictionary<string, INotifyPropertyChanged>();
		private Dictionary<string, INotifyPropertyChanged> changeNotifiers =
					   new Dictionary<string, INotifyPropertyChanged>();
		private Dictionary<string, INotifyPropertyChanged> commonProperties =
					   new Dictionary<string, INotifyPropertyChanged>();

		//нужны для сбора изменяемых свойств 
		//в случае IDisposable dispose будет убит!
		//(прим. когда свойства создаются истыдны  конструкторы свойств прошивая хелперы)
		private Dictionary<string, object> enabledSourceValues =
							   new Dictionary<string, object>();
		private Dictionary<string, object> errorSourceValues =
					   new Dictionary<string, object>();
		private object lastValue = null;

		private Dictionary<string, object> m_oSettedHelpers = new Dictionary<string, object>();

		private bool isHistoryIdle;
		private bool m_bState;

		//содержит словарь ICommonTagProperty (первый уровень -имена свойств объекта)-
		//получается собиранием всех ICommonTagProperty
		private Dictionary<string, ICommonTagProperty> m_oCommonProperties =
							   new Dictionary<string, ICommonTagProperty>();

		//методы регистрации свойств
		public void RegisterItemsChanged(PropertyChangedEventHandler handler)
		{
			// Only items that are in the selection at the time of this call get the handler. Items
			// selected later are not subscribed.
			foreach (TProperty item in m_oSelectedItems)
				item.RegisterOnPropertyChanged(handler);
		}

		/// <summary>
		/// очистка хелперов
		/// </summary>
		public void ClearHelpers()
		{
			//очистка словаря свойств
			nestedDescriptors.Clear();
			notifiers.Clear();
			subPropertyInfos.Clear();
			changeNotifiers.Clear();
			// This drops every begin and end subscriber, including ones added through
			// RegisterBeginPropertiesChanged or RegisterEndPropertiesChanged, so callers must
			// register again after a reset.
			ResetChangedHandlers();
			m_oCommonProperties.Clear();
			// Undo history is cleared together with the helpers, so undo never reaches edits made
			// before the reset.
			if (undoHistory != null)
				undoHistory.Clear();

			//очистка словаря хелперов изменяемости
			while (enabledSourceValues.Count > 0)
			{
				// The loop takes the first entry and removes it on each pass instead of using
				// foreach, because a dictionary cannot be modified while it is being enumerated.
				// Each helper is unsubscribed from this object's handlers before it is disposed.
				var dict = enabledSourceValues.ElementAt(0);
				if (dict.Value is ICommonTagProperty)
				{
					((ICommonTagProperty)dict.Value).UnregisterOnPropertyChanging(OnCommonPropertyChanging);
					((ICommonTagProperty)dict.Value).UnregisterOnPropertyChanged(HandleSourcePropertyChanged);
				}
				// Disposal happens here, so a helper stored in this dictionary must not be used by
				// anyone else after ClearHelpers.
				if (dict.Value is IDisposable)
					((IDisposable)dict.Value).Dispose();
				enabledSourceValues.Remove(dict.Key);
			}

			//очистка словаря хелперов изменения значения
			while (errorSourceValues.Count > 0)
			{
				// Same unsubscribe, dispose and remove order as for the enabled-state helpers
				// above.
				var dict = errorSourceValues.ElementAt(0);
				if (dict.Value is ICommonTagProperty)
				{
					((ICommonTagProperty)dict.Value).UnregisterOnPropertyChanging(OnCommonPropertyChanging);
					((ICommonTagProperty)dict.Value).UnregisterOnPropertyChanged(HandleSourcePropertyChanged);
				}
				if (dict.Value is IDisposable)
					((IDisposable)dict.Value).Dispose();
				errorSourceValues.Remove(dict.Key);
			}

			//окончательганя очистка
			enabledSourceValues.Clear();
			errorSourceValues.Clear();
			lastValue = null;
		}
		#endregion
		/// <summary>
		/// непосредственно переменная массив тегов которая удоботывает с массивом тегов 
		/// </summary>
		protected AbstractVector m_oTagArray;

		[Browsable(false)]
		public override object TagObject
		{
			get { return m_oTagArray; }
		}

		/// <summary>
		/// тег того же типа, что и образец из массива
		/// </summary>
		[Browsable(false)]
		private ITag SampleTag
		{
			get
			{
				// A new allocator and a new tag are created on every read. The result is null when
				// the allocated object is not an ITag.
				TagsEditor.Controls.TagsList.TagItemAllocator allocator = new TagsEditor.Controls.TagsList.TagItemAllocator();
				return allocator.alloc(m_oTagArray.getSample().StringType) as ITag;
			}
		}

		#region ICommonObject
		private Memento.UndoRedoHistory<Dictionary<string, ICommonTagProperty>> undoHistory;

		public void BeginCompoundDo()
		{
			// When no undo history is set, compound grouping is silently skipped and edits are not
			// grouped.
			if (undoHistory != null)
				undoHistory.BeginCompoundDo();
		}

		public void EndCompoundDo()
		{
			if (undoHistory != null)
				undoHistory.EndCompoundDo();
		}
		#endregion

	}
}
