namespace Kernel.History;

using System;
using System.Runtime.Serialization;

[Serializable]
[DataContract(Name = "HistoryItem", Namespace = "Kernel.History")]
public class HistoryItem
{
    /// <summary>
    ///     The timestamp when the history item was generated
    /// </summary>
    [DataMember(Name = "Timestamp", Order = 1)]
    public DateTime Timestamp { get; set; }

    /// <summary>
    ///     The value of the item
    /// </summary>
    [DataMember(Name = "Value", Order = 2)]
    public string Value
    {
        get => _value;
        set
        {
            _value = value;
            // Swaps '.' and ',' so the stored text uses the current culture's decimal separator,
            // e.g. "3.5" becomes "3,5" under a comma culture; text that is no number then stays
            // as it is. A null value throws here; other separators leave the text unchanged.
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (_value.Contains(".") && double.TryParse(_value.Replace(".", ","), out _))
                {
                    _value = _value.Replace(".", ",");
                }
            }
            else if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (_value.Contains(",") && double.TryParse(_value.Replace(",", "."), out _))
                {
                    _value = _value.Replace(",", ".");
                }
            }
        }
    }

    /// <summary>
    ///     The quality of the value
    /// </summary>
    [DataMember(Name = "Quality", Order = 3)]
    public int Quality { get; set; }

    /// <summary>
    ///     Name of the tag
    /// </summary>
    [DataMember(Name = "TagName", Order = 4)]
    public string TagName { get; set; } = "";

    private string _value;

    public HistoryItem()
    {
    }

    public HistoryItem(Kernel.Tag.ITag tag)
    {
        Timestamp = tag.Timestamp.ValueDateTime;
        if (tag is Tag.ITagBool)
        {
            // Boolean tags are stored as "1" or "0" so they read as numbers.
            Value = ((tag.Value.ValueBool)? 1 : 0).ToString();
        }
        else
        {
            Value = tag.Value.ValueString;
        }

        Quality = tag.Quality.ValueInt;
    }

    public HistoryItem(HistoryItem item)
    {
        // Copying from itself leaves the object as it is.
        if (item == this)
        {
            return;
        }

        Timestamp = item.Timestamp;
        // Re-formats the value through double in the current culture; text that does not parse
        // becomes "0". TagName is not copied.
        if (double.TryParse(item.Value, out var value))
        {
            Value = value.ToString();
        }
        else
        {
            Value = "0";
        }

        Quality = item.Quality;
    }

    public string getTxtFormat()
    {
        var s = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator;
        return $"{Timestamp.ToString(s)} {_value}";
    }
}
