using System;
using System.Windows;
using System.Runtime.Serialization;

using ConfigSuite;
using ConfigSuite.AttributeHelper;


namespace Graphics.Objects.ChartObjects
{
    [DataContract(Name = "GScatterGraph", Namespace = "Graphics.Objects.ChartObjects")]
    [AttributeDisplayName("DisplayName_GScatterGraph")]
    public partial class GScatterGraph : GAbstractGraph
    {
#if false // repeat of GScatterGraph.9.2.cs
        public override void SetDefaults()
        {
            Title.Expression = "Line Chart";
            base.SetDefaults();
            // Assigned after base.SetDefaults, so this subtype is the one in place when the method
            // returns.
            Config.SubType.SelectedIndex = 1;
        }
#endif

        #region Запрос определенного поля

        public override string HTMLExpressions
        {
            get
            {
                string result = base.HTMLExpressions;

                string start;
                string end;

                // Set only when the start date comes from a tag; the line break depends on it.
                bool flag = false;

                if (Config.HistoricalData.Value)
                {
                    if (Config.HistoricalDataDates.IndexCBStart == 1)
                    {
                        flag = true;

                        start = Config.HistoricalDataDates.TagNameStartDate;

                        if (start.StartsWith("@"))
                        {
                            start = start.Substring(1);
                        }
                        else if (start.StartsWith("#"))
                        {
                            start = start.Substring(1);
                        }
                    }

                    if (Config.HistoricalDataDates.IndexCBEnd == 1)
                    {
                        end = Config.HistoricalDataDates.TagNameEndDate;

                        if (end.StartsWith("@"))
                        {
                            end = end.Substring(1);
                        }
                        else if (end.StartsWith('#'))
                        {
                            // For "#Tag" this gives "Tag#", since the "#" is appended before the
                            // first character is dropped.
                            end += "#";
                            end = end.Substring(1);
                        }
                        else
                        {
                            // An end tag name without a "@" or "#" prefix returns the base
                            // expressions with no line break.
                            return result;
                        }
                    }
                    else
                    {
                        return result;
                    }

                }

                // Reached with flag set only when both dates come from tags and the end tag name
                // has a prefix. With historical data off, the base expressions pass through
                // unchanged.
                if (flag)
                    result += "\n";

                return result;
            }
        }

        #endregion
    }
}
