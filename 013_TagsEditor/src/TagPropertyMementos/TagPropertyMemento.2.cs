/*
 * Undo records for tag property edits: each record holds a property's position in a dictionary of
 * common tag properties, a key and a saved value. Restore writes that value back and returns a new
 * record of the state it replaced, so every restore yields its own inverse. Positions are
 * enumeration indexes, so the dictionary must keep the same entries in the same order between
 * recording and restoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Editors.PropertyObjects;
using Memento;

namespace TagPropertyMementos
{
    /// <summary>
    /// Базовый класс восстанавливаемого состояния свойств тегов
    /// </summary>
    internal abstract class TagPropertyMemento : IMemento<Dictionary<string, ICommonTagProperty>>
    {
        /// <summary>
        /// Applies the stored state to oItem and returns a record that reverses it.
        /// </summary>
        public abstract IMemento<Dictionary<string, ICommonTagProperty>> Restore(Dictionary<string, ICommonTagProperty> oItem);

        /// <summary>
        /// Запись изменения свойства элемента выборки
        /// </summary>
        public class PropertyChangeRecord : TagPropertyMemento
        {
            private int Index;
            private string Key;
            private bool UsedProperty;
            private object Value;
            private bool UsedCommon;

            public PropertyChangeRecord(int index, string Key, bool UsedProperty, object Value, bool UsedCommon)
            {
                this.Index = index;
                this.Key = Key;
                this.UsedProperty = UsedProperty;
                this.Value = Value;
                this.UsedCommon = UsedCommon;
            }

            /// <summary>
            /// Метод восстановления предыдущего значения
            /// </summary>
            public override IMemento<Dictionary<string, ICommonTagProperty>> Restore(Dictionary<string, ICommonTagProperty> oItem)
            {
                // ElementAt picks the entry by enumeration position and throws
                // ArgumentOutOfRangeException when Index is past the last entry.
                var oPropertyEdit = oItem.ElementAt(Index);
                // The inverse record is built before SetValue so that it holds a clone of the
                // property as it was. The property object must implement ICloneable, or this cast
                // throws InvalidCastException.
                var oMemento = new PropertyChangeRecord(Index, Key, UsedProperty, ((ICloneable)oPropertyEdit.Value).Clone(), oPropertyEdit.Value.IsCommonPropertyEqual);
                oPropertyEdit.Value.SetValue(Value, Key);
                return oMemento;
            }

            public bool GetIsOverride()
            {
                return UsedProperty;
            }

            public string GetKey()
            {
                return Key;
            }

            public object GetSavedValue()
            {
                return Value;
            }

            public bool GetHasEqualityCheck()
            {
                return UsedCommon;
            }
        }
    }
}
