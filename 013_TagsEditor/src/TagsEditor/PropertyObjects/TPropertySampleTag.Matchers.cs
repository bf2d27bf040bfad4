/*
 * These classes hold a target object and test dictionary entries against it by reference. Their
 * methods are shaped to serve as predicates over key/value pairs whose values are either plain
 * objects or common property objects.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Свойство выборки тегов
    /// </summary>
    public partial class TPropertySampleTag
    {
        /// <summary>
        /// Сравнение значения элемента с заданным значением
        /// </summary>
        private sealed class ChangeContext
        {
            public object Value;

            internal bool MatchesValue(KeyValuePair<string, object> oItem)
            {
                // Both operands are typed object, so == compares references. Two boxed values with
                // equal contents do not match unless they are the same instance.
                return oItem.Value == Value;
            }

            internal bool MatchesValueAgain(KeyValuePair<string, object> oItem)
            {
                return oItem.Value == Value;
            }
        }

        /// <summary>
        /// Сравнение общего свойства с заданным объектом свойства
        /// </summary>
        private sealed class ValueMatcher
        {
            public object ExpectedProperty;

            internal bool MatchesProperty(KeyValuePair<string, INotifyPropertyChanged> oCommonProperty)
            {
                // With an interface type on one side and object on the other, == is also reference
                // equality. An entry whose value is null matches when ExpectedProperty is null.
                return oCommonProperty.Value == ExpectedProperty;
            }

            internal bool MatchesPropertyAgain(KeyValuePair<string, INotifyPropertyChanged> oCommonProperty)
            {
                return oCommonProperty.Value == ExpectedProperty;
            }
        }
    }
}
