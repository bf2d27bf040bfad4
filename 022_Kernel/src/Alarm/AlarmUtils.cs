namespace Kernel.Alarm;

/// <summary>
///     Alarm utilities.
/// </summary>
public abstract class AlarmUtils
{
    /// <summary>
    ///     Determines whether the specified reference value is checked.
    /// </summary>
    /// <param name="actual">The actual.</param>
    /// <param name="referenceValue">The reference value.</param>
    /// <returns>
    ///     <c>true</c> if the specified reference value is checked; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsChecked(AlarmFields actual, AlarmFields referenceValue)
    {
        // Every bit set in referenceValue must also be set in actual; extra bits in actual are
        // ignored, and an empty (zero) referenceValue always yields true.
        return (actual & referenceValue) == referenceValue;
    }
}
