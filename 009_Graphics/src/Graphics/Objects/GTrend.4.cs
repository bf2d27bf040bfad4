using ConfigSuite.Internationalization;
using Graphics.Objects.Trend;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using WPFHelpers;
using Microsoft.Research.DynamicDataDisplay;
using ConfigSuite;


namespace Graphics.Objects
{
    #region Properties of GTrend
    public partial class GTrend : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// On = legend will be shown
        /// </summary>
        public void SetPenaShowLegend(string tagName, bool showLegend)
        {
            if (tagName != null)
            {
                // The tag match ignores case and skips pens without a tag; the first match wins,
                // and with no match nothing happens.
                IPena pena = this.suiteTrend.trendObject.Penas.FirstOrDefault(a => a.Tag != null && a.Tag.ToUpper() == tagName.ToUpper());
                if (pena != null)
                {
                    this.suiteTrend.trendObject.ShowLegend(pena, showLegend);
                    // The legend choice is also recorded in the per-pen settings, keyed by the
                    // setting name "showLegend".
                    SetPenProperty(tagName, "showLegend", showLegend);
                }
            }
        }

        /// <summary>
        /// Update setting in the pen properties dictionary
        /// </summary>
        /// <param name="tagName">Name of the tag</param>
        /// <param name="setting">Which setting should be changed</param>
        /// <param name="value">What should the new setting be</param>
        private void SetPenProperty(string tagName, string setting, object value)
        {
            // Without a settings dictionary the call does nothing.
            if (this.penProperties == null)
                return;

            // The lock is taken around both the lookup and the update, so they happen as one step
            // for any code locking the same dictionary.
            lock (this.penProperties)
            {
                // The dictionary is keyed by pen, but the pen is found by tag, ignoring case; a
                // pen with no entry gets nothing stored.
                IPena pena = this.penProperties.Keys.FirstOrDefault(a => a.Tag != null && a.Tag.ToUpper() == tagName.ToUpper());
                if (pena == null)
                    return;

                Dictionary<string, string> propertiesDictionary = this.penProperties[pena];
                // A pen whose settings dictionary is null gets nothing stored.
                if (propertiesDictionary != null)
                {
                    // An existing setting is overwritten and a new one is added; the value is
                    // stored as text, so true becomes "True".
                    if (propertiesDictionary.ContainsKey(setting))
                    {
                        propertiesDictionary[setting] = value.ToString();
                    }
                    else
                    {
                        propertiesDictionary.Add(setting, value.ToString());
                    }
                }
            }
        }

        #region SPC
        /// <summary>
        /// Set all tag SPC
        /// </summary>
        /// <param name="showSpcMin">Show SPC min</param>
        /// <param name="showSpcMax">Show SPC max</param>
        /// <param name="showSpcAvg">Show SPC average</param>
        /// <param name="showSpcDev">Show SPC standard deviation</param>
        /// <param name="spcDevSigma">SPC standard deviation sigma</param>
        public void SetAllPensSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // The pens are copied into a new list, so the loop works on the pens present at call
            // time.
            List<IPena> penList = new List<IPena>(suiteTrend.trendObject.Penas);
            ApplySpcToPens(penList, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Set specific tag SPC
        /// </summary>
        /// <param name="tagName">Name of the pen to set the SPC values</param>
        /// <param name="showSpcMin">Show SPC min</param>
        /// <param name="showSpcMax">Show SPC max</param>
        /// <param name="showSpcAvg">Show SPC average</param>
        /// <param name="showSpcDev">Show SPC standard deviation</param>
        /// <param name="spcDevSigma">SPC standard deviation sigma</param>
        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // A null or empty tag changes nothing.
            if (string.IsNullOrEmpty(tagName))
                return;

            List<IPena> penList = new List<IPena>();

            // Tags are compared case-insensitively; only the first matching pen is used.
            foreach (Pena pena in this.suiteTrend.trendObject.Penas)
            {
                if (pena.Tag.ToUpper().Equals(tagName.ToUpper()))
                {
                    penList.Add(pena);
                    break;
                }
            }
            // With no match the list is empty and no pen changes.
            ApplySpcToPens(penList, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Set SPC for pen list
        /// </summary>
        /// <param name="penList">Pens to update</param>
        /// <param name="showSpcMin">Show SPC min</param>
        /// <param name="showSpcMax">Show SPC max</param>
        /// <param name="showSpcAvg">Show SPC average</param>
        /// <param name="showSpcDev">Show SPC standard deviation</param>
        /// <param name="spcDevSigma">SPC standard deviation sigma</param>
        private void ApplySpcToPens(List<IPena> penList, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // Each entry is cast to Pena, so every pen in the list must be a Pena or the loop
            // throws InvalidCastException.
            foreach (Pena pena in penList)
            {
                // The stored flags are what the HasPenSPC and GetPenSPC methods report for this
                // pen.
                pena.SPC_Min = showSpcMin;
                pena.SPC_Max = showSpcMax;
                pena.SPC_Average = showSpcAvg;
                pena.SPC_StandardDeviation = showSpcDev;
                // Callers pass the sigma 1-based, but the pen stores it as a zero-based index, so
                // a sigma of 3 is stored as 2.
                pena.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1;

                suiteTrend.trendObject.SetUnsetSpcPen(pena, showSpcMin, "Min");
                suiteTrend.trendObject.SetUnsetSpcPen(pena, showSpcMax, "Max");
                suiteTrend.trendObject.SetUnsetSpcPen(pena, showSpcAvg, "Average");
                // One deviation flag drives both the positive and the negative line, so they are
                // always shown or hidden together.
                suiteTrend.trendObject.SetUnsetSpcPen(pena, showSpcDev, "StandardDeviationPositive");
                suiteTrend.trendObject.SetUnsetSpcPen(pena, showSpcDev, "StandardDeviationNegative");
            }
        }

        /// <summary>
        /// Check if min range SPC is configured for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>True if is configured, false if not</returns>
        public bool HasPenSPCMin(string tagName)
        {
            Pena pena = FindPen(tagName);

            // An unknown tag gives false, the same as a pen whose minimum line is off.
            if(pena != null)
                return pena.SPC_Min;
            else
                return false;
        }

        /// <summary>
        /// Check if max range SPC is configured for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>True if is configured, false if not</returns>
        public bool HasPenSPCMax(string tagName)
        {
            Pena pena = FindPen(tagName);

            if (pena != null)
                return pena.SPC_Max;
            else
                return false;

        }

        /// <summary>
        /// Check if avg range SPC is configured for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>True if is configured, false if not</returns>
        public bool HasPenSPCAvg(string tagName)
        {
            Pena pena = FindPen(tagName);

            if (pena != null)
                return pena.SPC_Average;
            else
                return false;
        }

        /// <summary>
        /// Check if dev range SPC is configured for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>True if is configured, false if not</returns>
        public bool HasPenSPCDev(string tagName)
        {
            Pena pena = FindPen(tagName);
            if(pena != null)
                return pena.SPC_StandardDeviation;
            else
                return false;
        }

        /// <summary>
        /// Get the sigma of standard deviation SPC range for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>Range in the normal distribution curve, but not where it is calculated, it is the literal value, so to play in the curve should be (index + 1)</returns>
        public int GetPenSPCDevSigma(string tagName)
        {
            Pena pena = FindPen(tagName);

            if (pena != null)
            {
                if (pena.SPC_StandardDeviation)
                {
                    return pena.Spc_StandardDeviationSigma;
                }
                
            }

            // -1 is returned both when no pen matches and when the deviation line is off.
            return -1;
        }

        /// <summary>
        /// Get the minimum value of SPC range for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>Minimum value</returns>
        public double GetPenSPCMin(string tagName)
        {
            Pena pena = FindPen(tagName);

            if(pena != null)
            {
                if (pena.SPC_Min)
                {
                    return pena.SpcMinValue;
                }
                else
                {
                    // The message gets the tag name and the localized name of the SPC line that
                    // was requested.
                    string message = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_Min);
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.User, message);
                }
            }

            // Zero comes back both when the tag matches no pen (nothing logged) and when the
            // minimum line is off (error logged), so callers cannot tell these apart from a real
            // zero.
            return 0;
        }

        /// <summary>
        /// Get the maximum value of SPC range for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>Maximum value</returns>
        public double GetPenSPCMax(string tagName)
        {
            Pena pena = FindPen(tagName);

            if (pena != null)
            {
                if (pena.SPC_Max)
                {
                    return pena.SpcMaxValue;
                }
                else
                {
                    string message = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_Max);
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.User, message);
                }
            }

            return 0;
        }

        /// <summary>
        /// Get the average value of SPC range for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>Average value</returns>
        public double GetPenSPCAvg(string tagName)
        {
            Pena pena = FindPen(tagName);

            if (pena != null)
            {
                if (pena.SPC_Average)
                {
                    return pena.SpcAvgValue;
                }
                else
                {
                    string message = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_Average);
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.User, message);
                }
            }

            return 0;
        }

        /// <summary>
        /// Get the standard deviation value of SPC range for the specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>Standard deviation value</returns>
        public double GetPenSPCDev(string tagName)
        {
            Pena pena = FindPen(tagName);

            if (pena != null)
            {
                if (pena.SPC_StandardDeviation)
                {
                    return pena.SpcDevValue;
                }
                else
                {
                    string message = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation);
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.User, message);
                }
            }

            return 0;

        }
        #endregion //SPC
    }
    #endregion //Properties of GTrend
}
