using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.ComponentModel;
using Kernel.Tag;
using Memento;
using ConfigSuite.AttributeHelper;

using Editors.PropertyObjects;
using Kernel.Helpers;

namespace TagsEditor.PropertyObjects
{
	/// <summary>
	/// PropertyObject для свойств семплов тегов
	/// </summary>
	public partial class TPropertySampleTag : TProperty, ICommonObject
	{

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

		//следующие свойства служат для групповораго изменения свойств тегов 
		//в обоих словарях первый уровень - имя сбойства 
		//PropertyInfo описывает  свойство одного объекта
		private Dictionary<string, Dictionary<object, PropertyDescriptor>> nestedDescriptors =
			new Dictionary<string, Dictionary<object, PropertyDescriptor>>();

		// равны ли все объекты в множестве. Bool? чтобы имел папнулл значения
		private Dictionary<string, bool?> commonBoolValues = new Dictionary<string, bool?>();

		//если свойство объекта сложного типа может быть развернуто (напрмер уставки)
		private Dictionary<string, Dictionary<object, PropertyInfo>> subPropertyInfos =
			new Dictionary<string, Dictionary<object, PropertyInfo>>();

		private Dictionary<string, bool?> commonBoolStates = new Dictionary<string, bool?>();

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

		private Dictionary<string, object> m_oSettedHelpers = new Dictionary<string, object>();

		private bool isHistoryIdle;
		private bool m_bState;

		//содержит словарь ICommonTagProperty (первый уровень -имена свойств объекта)-
		//получается собиранием всех ICommonTagProperty
		private Dictionary<string, ICommonTagProperty> m_oCommonProperties =
							   new Dictionary<string, ICommonTagProperty>();
		#endregion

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
		#endregion

	}
}
