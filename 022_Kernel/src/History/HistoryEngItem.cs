/*
 * Holds one historized sample (value text, quality and a timestamp in ticks), built from a live
 * tag or from a HistoryItem. It converts to and from a pipe-separated line. The Value setter
 * rewrites decimal separators to match the current culture. WriteItemDeadBand compares the sample
 * with the last recorded value and quality stored on the configuration item, decides whether to
 * record it, and moves that reference.
 */
namespace Kernel.History;

using System;
using System.Runtime.Serialization;
using ConfigSuite.ProjectSettings;
using Helpers;
using Tag;

[DataContract(Name = "HistoryEngItem", Namespace = "HistoryEngine")]
public class HistoryEngItem : IEquatable<HistoryEngItem>
{
    /// <summary>
    ///     The value of the item
    /// </summary>
    [DataMember(Name = "Value", Order = 1)]
    private string _value;

    /// <summary>
    ///     The quality of the value
    /// </summary>
    [DataMember(Name = "Quality", Order = 2)]
    private int _quality;

    /// <summary>
    ///     The timestamp when the history item was generated
    /// </summary>
    [DataMember(Name = "Timestamp", Order = 3)]
    private long _timestamp;

    public long Timestamp
    {
        get => _timestamp;
        set => _timestamp = value;
    }

    public string Value
    {
        get => _value;
        set
        {
            _value = value;
            // Swaps '.' and ',' toward the current culture's decimal separator, but only when the
            // swapped text parses as a number; a null value throws at Contains.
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

    public int Quality
    {
        get => _quality;
        set => _quality = value;
    }

    /// <summary>
    ///     The timestamp when the history item was generated
    /// </summary>
    public DateTime TimeFormatted
    {
        // The stored ticks round-trip with DateTime.Ticks, and the result has
        // DateTimeKind.Unspecified.
        get => new DateTime(this._timestamp);
        set => this._timestamp = value.Ticks;
    }

    public HistoryEngItem()
    {
    }

    public HistoryEngItem(ITag tag)
    {
        Timestamp = tag.Timestamp.ValueDateTime.Ticks;
        if (tag is ITagBool)
        {
            // Boolean tags become "1" or "0", so the numeric deadband parsing can handle them.
            Value = ((tag.Value.ValueBool)? 1 : 0).ToString();
        }
        else
        {
            Value = tag.Value.ValueString;
        }

        Quality = tag.Quality.ValueInt;
    }

    public HistoryEngItem(HistoryItem item)
    {
        if (double.TryParse(item.Value, out var value))
        {
            // Non-numeric input is stored as "0"; numeric input is re-printed with the current
            // culture's formatting.
            Value = value.ToString();
        }
        else
        {
            Value = "0";
        }

        Timestamp = item.Timestamp.Ticks;
        Quality = item.Quality;
    }

    public string Serialize()
    {
        // For example, Value "3.5", Quality 192 and Timestamp 1000 give "3.5|192|1000".
        return String.Format("{0}|{1}|{2}", Value.ToString(), Quality.ToString(),
            Timestamp.ToString());
    }

    /// <summary>
    /// Returns null for empty input or any field count other than three, so a value containing '|'
    /// is rejected. Non-numeric quality or timestamp fields make Parse throw.
    /// </summary>
    public static HistoryEngItem Deserialize(string sLine)
    {
        if (string.IsNullOrEmpty(sLine))
        {
            return null;
        }

        var split = sLine.Split('|');
        if (split.Length != 3)
        {
            return null;
        }

        return new HistoryEngItem()
        {
            Value = split[0],
            Quality = int.Parse(split[1]),
            Timestamp = long.Parse(split[2])
        };
    }

    public bool Equals(HistoryEngItem other)
    {
        if (other == null)
        {
            return false;
        }

        if (this.Value == other.Value)
        {
            if (this.Quality == other.Quality)
            {
                return this.Timestamp == other.Timestamp;
            }
        }

        return false;
    }

    public override bool Equals(object obj) => Equals(obj as HistoryEngItem);

    /// <summary>
    /// Combines the same three fields that Equals compares, so equal items hash alike.
    /// </summary>
    public override int GetHashCode() => (Value, Quality, Timestamp).GetHashCode();

    public bool WriteItemDeadBand(IHistoryItem confItem)
    {
        bool flag = false;
        // When the save trigger does not fire, the reference value is left untouched and nothing
        // is recorded.
        if (!confItem.EvaluateSaveTrigger())
        {
            return flag;
        }

        // The first sample with no stored reference is always recorded and becomes the reference.
        if (string.IsNullOrEmpty(confItem.LastValue))
        {
            confItem.LastValue = Value;
            confItem.LastQuality = Quality;
            return true;
        }

        if (TagManager.GetITag(confItem.Tag) is ITagNumeric)
        {
            try
            {
                // A quality change short-circuits to true without parsing. For example, with
                // deadband 0.5 and last value 10, a value of 10.4 is skipped and 10.6 is recorded.
                // A negative deadband acts like its absolute value, and a parse failure is
                // swallowed, leaving false.
                if (Quality != confItem.LastQuality
                    || Math.Abs(double.Parse(Value) - double.Parse(confItem.LastValue)) > Math.Abs(confItem.TagChangeDeadBand))
                {
                    flag = true;
                }

                // The reference moves only when a sample is recorded, so slow drift accumulates
                // until it exceeds the deadband.
                if (flag)
                {
                    confItem.LastValue = Value;
                    confItem.LastQuality = Quality;
                }
            }
            catch
            {
            }
        }
        else
        {
            // For non-numeric tags, any change in text or quality records the sample, and the
            // reference is updated on every call.
            if (confItem.LastValue != Value || confItem.LastQuality != Quality)
            {
                flag = true;
            }

            confItem.LastValue = Value;
            confItem.LastQuality = Quality;
        }

        return flag;
    }
}
