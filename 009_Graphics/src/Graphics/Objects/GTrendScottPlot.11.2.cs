using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Stll = ConfigSuite.Internationalization.StringTable;
using LotES = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics.Objects
{
    /// <summary>
    /// Anzeige einer Zeitkurve - Graphobjekt für GTrend
    /// </summary>
    [DataContract(Name = "GTrendScottPlot", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GTrend")]
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Felder
#if false // repeat of GTrendScottPlot.21.cs
        /// <summary>
        /// Objekt für die Plot-Anzeige
        /// </summary>
        private TrendScottPlotObject plotObject;
#endif
        #endregion

        #region SPC Pens
        /// <summary>
        /// Aktuellen SPC Avg Pen Status liefern
        /// </summary>
        /// <param name="tagName">Tagnamen des Pens</param>
        /// <returns>True falls der Pen für den SPC Average Wert konfiguriert ist, sonst false</returns>
        public bool HasPenSPCAvg(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                return pen.SPC_Average;
            }

            return false;
        }

        /// <summary>
        /// Aktuellen SPC Stdav Pen Status liefern
        /// </summary>
        /// <param name="tagName">Tagnamen des Pens</param>
        /// <returns>True falls der Pen für den SPC Standard Deviation Wert konfiguriert ist, sonst false</returns>
        public bool HasPenSPCDev(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                return pen.SPC_StandardDeviation;
            }

            return false;
        }

        /// <summary>
        /// Anzahl der Sigma für den SPC Std.Dev Wert liefern
        /// </summary>
        /// <param name="tagName">Tagnamen des Pens</param>
        /// <returns>Anzahl der Sigma</returns>
        public int GetPenSPCDevSigma(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                if (pen.SPC_StandardDeviation)
                {
                    return pen.Spc_StandardDeviationSigma;
                }

                // This logs only when the pen exists but has no deviation configured. An unknown
                // tag returns -1 without a log entry.
                string message = string.Format(Stll.Pen_SPC_NotConfigured, tagName, Stll.SPC_StandardDeviation);
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, message);
            }

            // -1 means either no matching pen or no deviation configured. A valid sigma count is
            // never negative, so callers can test for it.
            return -1;
        }

        /// <summary>
        /// Gibt das SpcMinValue liefern
        /// </summary>
        /// <param name="tagName"> Tag nmae of the pen</param>
        /// <returns>SpcMin</returns>
        public double GetPenSPCMin(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                if (pen.SPC_Min)
                {
                    return pen.SpcMinValue;
                }

                string message = string.Format(Stll.Pen_SPC_NotConfigured, tagName, Stll.SPC_Min);
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, message);
            }

            // The fallback 0 cannot be told apart from a real minimum of 0. Use the matching SPC
            // flag or HasPen method to tell the two apart.
            return 0;
        }

        /// <summary>
        /// Gibt das SpcMax liefern
        /// </summary>
        /// <param name="tagName"> Tag name of the pen</param>
        /// <returns>SpcMax</returns>
        public double GetPenSPCMax(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                if (pen.SPC_Max)
                {
                    return pen.SpcMaxValue;
                }

                string message = string.Format(Stll.Pen_SPC_NotConfigured, tagName, Stll.SPC_Max);
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, message);
            }

            // As with the minimum, 0 here also means "no pen" or "maximum not configured".
            return 0;
        }

        /// <summary>
        /// Gibt die SpcAvgValue liefern
        /// </summary>
        /// <param name="tagName"> Tag name of the pen</param>
        /// <returns>SpcAverage</returns>
        public double GetPenSPCAvg(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                if (pen.SPC_Average)
                {
                    return pen.SpcAvgValue;
                }

                string message = string.Format(Stll.Pen_SPC_NotConfigured, tagName, Stll.SPC_Average);
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, message);
            }

            // This returns 0 both for a missing pen and for an average that is switched off.
            return 0;
        }

        /// <summary>
        /// Gibt den SPC Standard Deviation (Positiv liefern)
        /// </summary>
        /// <param name="tagName"> Tag name of the pen</param>
        /// <returns> SpcDev</returns>
        public double GetPenSPCDev(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                if (pen.SPC_StandardDeviation)
                {
                    return pen.SpcDevValue;
                }

                string message = string.Format(Stll.Pen_SPC_NotConfigured, tagName, Stll.SPC_StandardDeviation);
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, message);
            }

            // This returns 0 when the pen is missing or the deviation is switched off.
            return 0;

        }

        /// <summary>
        /// Gibt den SPC Standard Deviation (Pos) liefern
        /// </summary>
        /// <param name="tagName"> Tag name of the pen</param>
        /// <returns> SpcDev</returns>
        public double GetPenSPCDevPositive(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                if (pen.SPC_StandardDeviation)
                {
                    return pen.SpcDevPosValue;
                }

                string message = string.Format(Stll.Pen_SPC_NotConfigured, tagName, Stll.SPC_StandardDeviation);
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, message);
            }

            // The positive band value uses the same fallback of 0 as the other SPC getters.
            return 0;

        }

        /// <summary>
        /// Gibt den SPC Standard Deviation (Negativ liefern)
        /// </summary>
        /// <param name="tagName"> Tag name of the pen</param>
        /// <returns> SpcDev</returns>
        public double GetPenSPCDevNegative(string tagName)
        {
            Pena pen = FindPenByTag(tagName);
            if (pen != null)
            {
                if (pen.SPC_StandardDeviation)
                {
                    return pen.SpcDevNegValue;
                }

                string message = string.Format(Stll.Pen_SPC_NotConfigured, tagName, Stll.SPC_StandardDeviation);
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, message);
            }

            // The negative band value also falls back to 0, which can coincide with a genuine band
            // value.
            return 0;

        }

        /// <summary>
        /// Setzt alle SPC Pens zu den angegebenen Einstellungen
        /// </summary>
        /// <param name="showSpcMin">Anzeigen des MIN Pen für alle Pens in True/False</param>
        /// <param name="showSpcMax">Anzeigen des MAX Pen für alle Pens in True/False</param>
        /// <param name="showSpcAvg">Anzeigen des AVG Pen für alle Pens in True/False</param>
        /// <param name="showSpcDev">Anzeigen der Std Dev Pens für alle Pens in True/False</param>
        /// <param name="spcDevSigma">Anzahl der Sigma für die Std Dev (zwischen 1-6)</param>
        public void SetAllPensSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // The pens are copied into a new list, so the loop works on the pens present at call
            // time rather than on the plot object's own collection.
            List<Pena> pens = new List<Pena>(plotObject.Pens);
            ApplySpcSettings(pens, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Setzt einen SPC Pen zu den angegebenen Einstellungen
        /// </summary>
        /// <param name="tagName">Tagnamen des Pens</param>
        /// <param name="showSpcMin">Anzeigen des MIN Pen für alle Pens in True/False</param>
        /// <param name="showSpcMax">Anzeigen des MAX Pen für alle Pens in True/False</param>
        /// <param name="showSpcAvg">Anzeigen des AVG Pen für alle Pens in True/False</param>
        /// <param name="showSpcDev">Anzeigen der Std Dev Pens für alle Pens in True/False</param>
        /// <param name="spcDevSigma">Anzahl der Sigma für die Std Dev (zwischen 1-6)</param>
        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // A null or empty tag name changes nothing and logs nothing.
            if (!string.IsNullOrEmpty(tagName))
            {
                List<Pena> pens = new List<Pena>();
                foreach (Pena item in plotObject.Pens)
                {
                    // Tags are compared case-insensitively. Every pen with a matching tag is
                    // changed, not only the first.
                    if (item.Tag != null && item.Tag.ToUpper().Equals(tagName.ToUpper()))
                    {
                        pens.Add(item);
                    }
                }

                // If no pen matches, the list is empty and ApplySpcSettings does nothing.
                ApplySpcSettings(pens, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
            }
        }

        /// <summary>
        /// Setzt die SPC Pens der angegebenen Pens zu den angegebenen Einstellungen
        /// </summary>
        /// <param name="pens">Zu ändernde Pens</param>
        /// <param name="showSpcMin">Anzeigen des MIN Pen für alle Pens in True/False</param>
        /// <param name="showSpcMax">Anzeigen des MAX Pen für alle Pens in True/False</param>
        /// <param name="showSpcAvg">Anzeigen des AVG Pen für alle Pens in True/False</param>
        /// <param name="showSpcDev">Anzeigen der Std Dev Pens für alle Pens in True/False</param>
        /// <param name="spcDevSigma">Anzahl der Sigma für die Std Dev (zwischen 1-6)</param>
        private void ApplySpcSettings(List<Pena> pens, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            foreach (Pena item in pens)
            {
                // Each setting is applied only when it differs from the pen's current state.
                // Repeated calls with the same values do not touch the plot.
                if (item.SPC_Min != showSpcMin)
                {
                    item.SPC_Min = showSpcMin;
                    plotObject.SetUnsetSpcPen(item, showSpcMin, "Min");
                }

                if (item.SPC_Max != showSpcMax)
                {
                    item.SPC_Max = showSpcMax;
                    plotObject.SetUnsetSpcPen(item, showSpcMax, "Max");
                }

                if (item.SPC_Average != showSpcAvg)
                {
                    item.SPC_Average = showSpcAvg;
                    plotObject.SetUnsetSpcPen(item, showSpcAvg, "Average");
                }

                // Sigma is stored as a zero-based index, so a sigma of 3 is stored as index 2. A
                // changed sigma re-applies the deviation lines even when showSpcDev is unchanged.
                if ((item.SPC_StandardDeviation != showSpcDev) || (item.Spc_StandardDeviationSigmaIndex != spcDevSigma - 1))
                {
                    // Both flags are written before SetUnsetSpcPen is called, so the plot object
                    // sees the new sigma when it redraws the bands.
                    item.SPC_StandardDeviation = showSpcDev;
                    item.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1;
                    // The positive and negative deviation bands are always switched together. They
                    // never differ in visibility after this call.
                    plotObject.SetUnsetSpcPen(item, showSpcDev, "StandardDeviationPositive");
                    plotObject.SetUnsetSpcPen(item, showSpcDev, "StandardDeviationNegative");
                }
            }
        }
        #endregion

        #region Daten
        /// <summary>
        /// Export der aktuell in der Trend-Anzeige dargestellten Werte
        /// </summary>
        /// <returns>Liste der Datenzeilen</returns>
        public List<List<object>> GetEntireData()
        {
            // With no plot object or pen collection, this returns an empty row list instead of
            // failing.
            if (plotObject == null || plotObject.Pens == null)
            {
                return new List<List<object>>();
            }

            List<Pena> trendPensList = new List<Pena>(plotObject.Pens);
            return plotObject.GetEntireData(trendPensList);
        }

        /// <summary>
        /// Export der aktuell in der Trend-Anzeige dargestellten Werte
        /// </summary>
        /// <param name="tags">Tagnamen des Pens</param>
        /// <returns>Liste der Datenzeilen</returns>
        public List<List<object>> GetEntireData(List<string> tags)
        {
            // A null tag list or a missing plot object gives no rows. An empty list still reaches
            // the plot object with no pens.
            if (tags == null || plotObject == null)
            {
                return new List<List<object>>();
            }

            List<Pena> trendPensList = new List<Pena>();
            foreach (string tagName in tags)
            {
                // Unknown tags are skipped silently. Pens keep the order of the given tags, and a
                // repeated tag adds the same pen twice.
                Pena trendPen = FindPenByTag(tagName);
                if (trendPen != null)
                {
                    trendPensList.Add(trendPen);
                }
            }

            return plotObject.GetEntireData(trendPensList);
        }

        /// <summary>
        ///  Export der aktuell in der Trend-Anzeige für alle Pens dargestellten Werte
        /// </summary>
        /// <param name="path">DateiPfad der exportiert werden soll</param>
        /// <returns>True wenn erfolreich exportiert, sonst false</returns>
        public bool ExportToCsv(string path)
        {
            List<Pena> trendPensList;

            // There is nothing to export without a plot object or pens, so false is returned and
            // no file is written.
            if (plotObject == null)
            {
                return false;
            }

            if (plotObject.Pens == null)
            {
                return false;
            }

            trendPensList = new List<Pena>(plotObject.Pens);
            return plotObject.ExportToCsv(path, trendPensList);
        }

        /// <summary>
        /// Export der aktuell in der Trend-Anzeige für alle Pens dargestellten Werte
        /// </summary>
        /// <param name="path">DateiPfad der exportiert werden soll</param>
        /// <param name="tags">Liste von Tagnamen der exportiert werden sollen</param>
        /// <returns>True wenn erfolreich exportiert, sonst false</returns>
        public bool ExportToCsv(string path, List<string> tags)
        {
            // A null tag list is rejected before the file path is used.
            if (tags == null)
            {
                return false;
            }

            List<Pena> trendPensList = new List<Pena>();
            foreach (string tagName in tags)
            {
                // Tags without a matching pen are dropped. The export continues with the remaining
                // pens, even when none remain.
                Pena trendPen = FindPenByTag(tagName);
                if (trendPen != null)
                {
                    trendPensList.Add(trendPen);
                }
            }

            return plotObject != null ? plotObject.ExportToCsv(path, trendPensList) : false;
        }

        /// <summary>
        /// Liefert den SPC Minimalwert eines Pens
        /// </summary>
        /// <param name="tagName">Tagname des anzuzeigenden Pens</param>
        /// <param name="onlyDisplayedData"> Nur dargestellte Werte verwenden, false bedeutet, dass die im Archiv vorhandenen historischen Werte bei den Statistischen Zeitfenstern berücksichtigt werden.</param>
        /// <returns>Gibt den Minimalwert zurück</returns>
        public double GetPenMin(string tagName, bool onlyDisplayedData)
        {
            Pena trendPen = FindPenByTag(tagName);
            if (trendPen != null && plotObject != null)
            {
                // The statistics are read with onlyDisplayedData passed through. When it is false,
                // archived history can enter the minimum as well as the visible points.
                double?[] spcValues = plotObject.GetSPCValues(trendPen, onlyDisplayedData);
                if (spcValues.Length != 0)
                {
                    // The minimum is taken from the first entry of the SPC value array.
                    double? minValue = spcValues[0];
                    // default of double? is null, so this only rejects a missing value. A minimum
                    // of 0.0 is still returned.
                    if (minValue != default)
                    {
                        return minValue.Value;
                    }

                    // A missing minimum and an empty value array both give 0, with no log entry.
                    return 0;
                }
            }
            else
            {
                // The error is logged when either the pen is unknown or the plot object is absent.
                // The message names only the tag.
                Kernel.Helpers.RuntimeLogger.Log(LotES.Error, RuntimeSource.Client, string.Format(Stll.Trend_Function_Error_NoPen, tagName));
            }

            return 0;
        }
        #endregion
    }
}
