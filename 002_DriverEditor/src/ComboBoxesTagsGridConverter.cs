using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Documents;
using Kernel.Helpers.Drivers;


namespace DriverEditor
{
    /// <summary>
    /// Конвертер для заполнения комбо-боксов в пространстве имен и классов.
    /// </summary>
    public class ComboBoxesTagsGridConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Expects three bound values in order: the choice dictionary, the tag row item, and the
        /// key selecting the namespace or class list.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;
            //Массив выбора областей имен и классов
            var outDictionary = values[0] as IDictionary<IDriverItem, Dictionary<string, List<string>>>;
            //Выбор данного тега из тегов драйвера
            var item = values[1] as IDriverItem;
            //Определение выбора тега из областей имен или классов. В зависимости от этого будет определяться соответствующий список комбо-бокса.
            var key = values[2] as string;
            // Any binding value not yet resolved or of the wrong type leaves the target unchanged
            // instead of clearing the list.
            if (outDictionary == null)
                return Binding.DoNothing;
            if (item == null)
                return Binding.DoNothing;
            if (key == null)
                return Binding.DoNothing;
            // Tags with no entry keep their current list; the inner key lookup is not guarded.
            if (!outDictionary.ContainsKey(item))
                return Binding.DoNothing;
            //Возвращается список областей имен или классов.
            return outDictionary[item][key];
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, CultureInfo culture)
        {
            // Only used for one-way bindings.
            throw new NotImplementedException();
        }

        #endregion
    }
}
