using System;
using System.Globalization;
using System.Windows.Data;
using Kernel.Helpers;
namespace Graphics.Objects.ChartObjects;

/// <summary>
///   Конвертер для установки кол-ва знаков после запятой в биндинге
/// </summary>
public class DecimalCountConverter : IValueConverter {
    /// <summary>
    ///   Кол-во знаков после запятой
    /// </summary>
    public int DecimalCount;

    #region IValueConverter Members

    /// <summary>
    ///   Конвертирование значения с округлением до заданного кол-ва знаков после запятой
    /// </summary>
    /// <param name="value">Значение</param>
    /// <param name="targetType">Тип целевой переменной</param>
    /// <param name="parameter">Дополнительные конвертируемы параметры не используются</param>
    /// <param name="culture">Кулчуре информации</param>
    /// <returns>Конвертируемый результат</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        // DecimalCount is clamped to 0..15 on every call, because Math.Round throws for digit
        // counts outside that range; the clamped value is written back to the field.
        DecimalCount = DecimalCount < 0 ? 0 : DecimalCount;
        DecimalCount = DecimalCount > 15 ? 15 : DecimalCount;

        if (value == null)
            return value;

        // Dots become the current culture's decimal separator before parsing; e.g. "3.14159" with
        // DecimalCount 2 gives 3,14 under a comma culture and 3.14 under a dot culture.
        string result = value.ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        try {
            double val;
            // Text that does not parse is returned as the separator-replaced string, not the original
            // value.
            if (double.TryParse(result, out val)) {
                double vl = Math.Round(val, DecimalCount);
                result = vl.ToString();
            }
        } catch (Exception ex) {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
        }

        return result;
    }

    /// <summary>
    ///   Метод не реализован
    /// </summary>
    /// <param name="value">Значение</param>
    /// <param name="targetType">Тип целевой переменной</param>
    /// <param name="parameter">Дополнительные конвертируемы параметры не используются</param>
    /// <param name="culture">Кулчуре информации</param>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        // Only one-way bindings are supported.
        throw new NotSupportedException();
    }

    #endregion

    #region Constructors

    /// <summary>
    ///   Конструктор конвертера
    /// </summary>
    public DecimalCountConverter() {
    }

    #endregion
}
