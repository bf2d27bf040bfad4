/*
 * Undo/redo snapshot for one entry of a tag-property dictionary: Restore writes the saved value
 * back to the entry at a stored position and returns a new memento holding what that entry held
 * before, so applying the returned memento reverses the change.
 */
using Editors.PropertyObjects;
using Memento;
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class TagPropertiesMemento : IMemento<Dictionary<string, ICommonTagProperty>>
{
	public abstract IMemento<Dictionary<string, ICommonTagProperty>> Restore(Dictionary<string, ICommonTagProperty> state);
	#region Вложенные классы: PropertyValueMemento

	public class PropertyValueMemento : TagPropertiesMemento
	{
		private int _columnKey;
		private string _value;
		private bool _isBadvalue;
		private object _tag;
		private bool _useEmptyValue;


		public PropertyValueMemento(int oColumnKey, string sValue, bool bIsBadvalue, object oValue, bool bUseEmptyValue)
		{
			this._columnKey = oColumnKey;
			this._value = sValue;
			this._isBadvalue = bIsBadvalue;
			this._tag = oValue;
			this._useEmptyValue = bUseEmptyValue;
		}

		public override IMemento<Dictionary<string, ICommonTagProperty>> Restore(Dictionary<string, ICommonTagProperty> state)
		{
			// The key is a position in the dictionary's enumeration order, not a lookup key;
			// ElementAt throws if it is out of range.
			KeyValuePair<string, ICommonTagProperty> oColumn = state.ElementAt(this._columnKey);
			// Built before SetValue so it clones the value as it was; the string and bad-value
			// flag carry over unchanged.
			PropertyValueMemento oMemento = new PropertyValueMemento(this._columnKey, this._value, this._isBadvalue, ((ICloneable)oColumn.Value).Clone(), oColumn.Value.IsCommonPropertyEqual);

			// Установка параметров колонки
			oColumn.Value.SetValue(this._tag, this._value);
			return oMemento;
		}

		#region Свойства
		public bool GetIsDirty()
		{
			return this._isBadvalue;
		}
		public string GetPropertyName()
		{
			return this._value;
		}
		public object GetSavedValue()
		{
			return this._tag;
		}
		public bool GetUseCommonEquality()
		{
			return this._useEmptyValue;
		}
		#endregion
	}

	#endregion
}
