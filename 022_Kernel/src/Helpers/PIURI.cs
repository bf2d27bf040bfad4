/*
 * PIURI stores a set of query settings as numbered fields packed into the single Item string it
 * inherits from CommURI, split on a one-character separator. Each property reads or writes one
 * field position through the StringLine helpers, converting it to text, int, DateTime or bool.
 * Every setter rewrites Item and calls SetChanged with the property's name. Mode and ModeIndex
 * both work on field 11.
 */
using System;

namespace Kernel.Helpers;

/// <summary>
/// Holds no state of its own. Each property value lives only inside Item, so changing Item directly
/// also changes what every property returns.
/// </summary>
public class PIURI : CommURI, IPIURI
{
    /// <summary>
    /// Field delimiter used by every StringLine call below. Changing it would misread Item strings
    /// already built with this character.
    /// </summary>
    private const char Separator = '¨';

    /// <summary>
    /// Takes the raw uri and leaves it to the base class. Field reads here rely on the Item it
    /// provides.
    /// </summary>
    public PIURI(string uri)
        : base(uri)
    {
    }

    /// <summary>
    ///  位号
    /// </summary>
    public string? ItemPI
    {
        get => StringLine.GetElement(this.Item, 0, Separator);
        set
        {
            // The setter first compares against the current value, so assigning an equal value
            // neither rewrites Item nor calls SetChanged.
            if (this.ItemPI != value)
            {
                this.Item = StringLine.SetElement(this.Item, 0, value, Separator);
                // Called only after Item has been rewritten, so code reacting to the change reads
                // the new field.
                this.SetChanged("ItemPI");
            }
        }
    }

    /// <summary>
    ///  类型
    /// </summary>
    public int Type
    {
        // Field 1 is stored as text and converted to int by GetElementInt on each read.
        get => StringLine.GetElementInt(this.Item, 1, Separator);
        set
        {
            if (this.Type != value)
            {
                this.Item = StringLine.SetElementInt(this.Item, 1, value, Separator);
                this.SetChanged("Type");
            }
        }
    }

    /// <summary>
    ///  初始标签
    /// </summary>
    public string? InitialTag
    {
        get => StringLine.GetElement(this.Item, 2, Separator);
        set
        {
            if (this.InitialTag != value)
            {
                this.Item = StringLine.SetElement(this.Item, 2, value, Separator);
                this.SetChanged("InitialTag");
            }
        }
    }
    
    /// <summary>
    ///  开始时间
    /// </summary>
    public DateTime StartTime
    {
        // Fields 3 and 4 hold date-times as text, converted on each read and write by the DateTime
        // helpers.
        get => StringLine.GetElementDateTime(this.Item, 3, Separator);
        set
        {
            if (this.StartTime != value)
            {
                this.Item = StringLine.SetElementDateTime(this.Item, 3, value, Separator);
                this.SetChanged("StartTime");
            }
        }
    }

    /// <summary>
    ///  结束时间
    /// </summary>
    public DateTime EndTime
    {
        get => StringLine.GetElementDateTime(this.Item, 4, Separator);
        set
        {
            if (this.EndTime != value)
            {
                this.Item = StringLine.SetElementDateTime(this.Item, 4, value, Separator);
                this.SetChanged("EndTime");
            }
        }
    }

    /// <summary>
    ///  开始日期索引位
    /// </summary>
    public int IndexStartDate
    {
        // Fields 5 and 6 are plain integers, independent of StartTime and EndTime in fields 3 and
        // 4.
        get => StringLine.GetElementInt(this.Item, 5, Separator);
        set
        {
            if (this.IndexStartDate != value)
            {
                this.Item = StringLine.SetElementInt(this.Item, 5, value, Separator);
                this.SetChanged("IndexStartDate");
            }
        }
    }

    /// <summary>
    ///  结束日期索引位
    /// </summary>
    public int IndexEndDate
    {
        get => StringLine.GetElementInt(this.Item, 6, Separator);
        set
        {
            if (this.IndexEndDate != value)
            {
                this.Item = StringLine.SetElementInt(this.Item, 6, value, Separator);
                this.SetChanged("IndexEndDate");
            }
        }
    }

    /// <summary>
    ///  开始日期标签名
    /// </summary>
    public string? StartDateTagName
    {
        get => StringLine.GetElement(this.Item, 7, Separator);
        set
        {
            if (this.StartDateTagName != value)
            {
                this.Item = StringLine.SetElement(this.Item, 7, value, Separator);
                this.SetChanged("StartDateTagName");
            }
        }
    }

    /// <summary>
    ///  结束日期标签名
    /// </summary>
    public string? EndDateTagName
    {
        get => StringLine.GetElement(this.Item, 8, Separator);
        set
        {
            if (this.EndDateTagName != value)
            {
                this.Item = StringLine.SetElement(this.Item, 8, value, Separator);
                this.SetChanged("EndDateTagName");
            }
        }
    }

    /// <summary>
    ///  是否同步
    /// </summary>
    public bool IsSync
    {
        // Field 9 is converted to bool by GetElementBool on each read.
        get => StringLine.GetElementBool(this.Item, 9, Separator);
        set
        {
            if (this.IsSync != value)
            {
                this.Item = StringLine.SetElementBool(this.Item, 9, value, Separator);
                this.SetChanged("IsSync");
            }
        }
    }
    
    /// <summary>
    ///  分表间隔
    /// </summary>
    public string? Interval
    {
        get => StringLine.GetElement(this.Item, 10, Separator);
        set
        {
            if (this.Interval != value)
            {
                this.Item = StringLine.SetElement(this.Item, 10, value, Separator);
                this.SetChanged("Interval");
            }
        }
    }

    /// <summary>
    ///  查询模式，小于1时取1
    /// </summary>
    public int Mode
    {
        get
        {
            // The raw stored number is read first, and the check below adjusts it.
            var a = StringLine.GetElementInt(this.Item, 11, Separator);

            // Stored values of 0 or -3 both read as 1, and 4 reads as 4.
            return a < 1 ? 1 : a;
        }
        set
        {
            // The comparison uses the adjusted reading. If field 11 holds 0 and 1 is assigned,
            // they count as equal, so Item stays 0.
            if (this.Mode != value)
            {
                this.Item = StringLine.SetElementInt(this.Item, 11, value, Separator);
                this.SetChanged("Mode");
            }
        }
    }

    /// <summary>
    ///  取模式索引
    /// </summary>
    public int ModeIndex
    {
        get
        {
            var type = typeof(QueryMode);
            string value;
            // Enum.Parse accepts the numeric text of Mode even when no QueryMode member has that
            // value. ToString then yields the member name, or the digits if none matches.
            value = Enum.Parse(type, this.Mode.ToString()!).ToString()!;
            // Parsing that name or those digits back gives the same number. For example, Mode 2
            // returns 2.
            return (int)Enum.Parse(typeof(QueryMode), value);
        }
        set
        {
            // The value goes through the same round trip and comes back unchanged.
            var name = Enum.Parse(typeof(QueryMode), value.ToString()).ToString();
            // Assigning through Mode applies Mode's equality check, so field 11 is rewritten only
            // when the number differs.
            this.Mode = (int)Enum.Parse(typeof(QueryMode), name!);
            // SetChanged("ModeIndex") runs on every assignment, even when the Mode setter made no
            // change.
            this.SetChanged("ModeIndex");
        }
    }


    /// <summary>
    ///  汇总类型
    /// </summary>
    public int SummaryType
    {
        // Field 12 is read and written as an integer.
        get => StringLine.GetElementInt(this.Item, 12, Separator);
        set
        {
            if (this.SummaryType != value)
            {
                this.Item = StringLine.SetElementInt(this.Item, 12, value, Separator);
                this.SetChanged("SummaryType");
            }
        }
    }

    /// <summary>
    ///  计算依据
    /// </summary>
    public int CalculationBasis
    {
        // Field 13 is read and written as an integer.
        get => StringLine.GetElementInt(this.Item, 13, Separator);
        set
        {
            if (this.CalculationBasis != value)
            {
                this.Item = StringLine.SetElementInt(this.Item, 13, value, Separator);
                this.SetChanged("CalculationBasis");
            }
        }
    }
    
    /// <summary>
    ///  是否时间间隔
    /// </summary>
    public bool IsTimeInterval
    {
        // Field 16 is read and written as a bool.
        get => StringLine.GetElementBool(this.Item, 16, Separator);
        set
        {
            if (this.IsTimeInterval != value)
            {
                this.Item = StringLine.SetElementBool(this.Item, 16, value, Separator);
                this.SetChanged("IsTimeInterval");
            }
        }
    }
}
