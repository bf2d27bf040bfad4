using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ConfigSuite;
using Kernel;
using Kernel.Tag;
using System.Runtime.Serialization.Json;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Forms.VisualStyles;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Microsoft.Research.DynamicDataDisplay;

namespace Graphics.Objects
{
    #region Trend
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region SPC of Tag

#if false // repeat of GTrend.4.cs
        /// <summary>
        /// Check if pen has SPC Min
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC Min of pen</returns>
        public Boolean HasPenSPCMin(string tagName)
        {
            // The Has* checks return false both for an unknown tag and for an unset flag, and they
            // never log.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                return pena.SPC_Min;
            }

            return false;
        }

        /// <summary>
        /// Check if pen has SPC Max
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC Max of pen</returns>
        public Boolean HasPenSPCMax(string tagName)
        {
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                return pena.SPC_Max;
            }

            return false;
        }

        /// <summary>
        /// Check if pen has SPC Avg
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC Average of pen</returns>
        public Boolean HasPenSPCAvg(string tagName)
        {
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                return pena.SPC_Average;
            }

            return false;
        }

        /// <summary>
        /// Check if pen has SPC Dev
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC Standard Deviation of pen</returns>
        public Boolean HasPenSPCDev(string tagName)
        {
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                return pena.SPC_StandardDeviation;
            }

            return false;
        }

        /// <summary>
        /// Get the SPC Sigma associated with the Pen
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>The SPC Sigma</returns>
        public int GetPenSPCDevSigma(string tagName)
        {
            // Returns -1 both when no pen matches and when standard deviation is not enabled.
            // Callers cannot tell these cases apart, and no warning is logged, unlike the value
            // getters.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                if (pena.SPC_StandardDeviation)
                {
                    return pena.Spc_StandardDeviationSigma;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get SPC Min value of Pen
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC Min value of Pen</returns>
        public Double GetPenSPCMin(string tagName)
        {
            // A value is returned only when the pen exists and its SPC_Min flag is set. Otherwise
            // a warning is logged and 0.0 is returned, so a missing limit cannot be told from a
            // real limit of 0.0 without calling HasPenSPCMin first.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                if (pena.SPC_Min)
                {
                    return pena.SpcMinValue;
                }
            }

            // The message takes the tag name and the localized limit name as its two format
            // arguments. The same message is used for a missing pen and for a limit that is not
            // configured.
            string trace = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_Min);
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.GRAPHICS, trace);

            return 0.0d;
        }

        /// <summary>
        /// Get SPC Max value of Pen
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC Max value of Pen</returns>
        public Double GetPenSPCMax(string tagName)
        {
            // Same contract as GetPenSPCMin, gated by the SPC_Max flag, returning 0.0 and logging
            // a warning when that flag is not set.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                if (pena.SPC_Max)
                {
                    return pena.SpcMaxValue;
                }
            }

            string trace = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_Max);
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.GRAPHICS, trace);

            return 0.0d;
        }

        /// <summary>
        /// Get SPC Avgo of Pen
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC Average value of Pen</returns>
        public Double GetPenSPCAvg(string tagName)
        {
            // Same contract as GetPenSPCMin, gated by the SPC_Average flag.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                if (pena.SPC_Average)
                {
                    return pena.SpcAvgValue;
                }
            }

            string trace = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_Average);
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.GRAPHICS, trace);

            return 0.0d;
        }

        /// <summary>
        /// Get SPC Dev value of Pen
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC SStandardDeviation value of Pen</returns>
        public Double GetPenSPCDev(string tagName)
        {
            // Gated by the SPC_StandardDeviation flag, the same flag used by the positive and
            // negative variants and by GetPenSPCDevSigma.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                if (pena.SPC_StandardDeviation)
                {
                    return pena.SpcDevValue;
                }
            }

            string trace = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation);
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.GRAPHICS, trace);

            return 0.0d;
        }
#endif

        /// <summary>
        /// Get SPC Dev value of Pen
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC SStandardDeviation value of Pen</returns>
        public Double GetPenSPCDevPositive(string tagName)
        {
            // Returns SpcDevPosValue under the standard-deviation flag. The warning names the
            // standard-deviation limit, not a positive band.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                if (pena.SPC_StandardDeviation)
                {
                    return pena.SpcDevPosValue;
                }
            }

            string trace = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation);
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.GRAPHICS, trace);

            return 0.0d;
        }

        
        /// <summary>
        /// Get SPC Dev value of Pen
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <returns>SPC SStandardDeviation value of Pen</returns>
        public Double GetPenSPCDevNegative(string tagName)
        {
            // Returns SpcDevNegValue under the standard-deviation flag. The warning text is
            // identical to the positive variant's.
            Pena pena;
            if ((pena = this.FindPen(tagName)) != null)
            {
                if (pena.SPC_StandardDeviation)
                {
                    return pena.SpcDevNegValue;
                }
            }

            string trace = string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation);
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.GRAPHICS, trace);

            return 0.0d;
        }

        #endregion

        #region Pen managing - Pen is definide by tag name

        /// <summary>
        /// Get a pen by name
        /// </summary>
        /// <param name="penName">Name of pen</param>
        /// <returns>Pen found ordefault value if there is no pen with name</returns>
        private Pena FindPen(string penName)
        {
            Pena pena;
            // A null name never matches and yields null. An empty name is still compared against
            // each pen's tag.
            if (penName != null)
            {
                foreach (Pena bindableLine in this.suiteTrendObject.trendObject.Penas)
                {
                    pena = bindableLine;
                    // Tags are compared case-insensitively by upper-casing both sides, and the
                    // first matching pen wins. A pen with a null Tag would throw here.
                    if (pena.Tag.ToUpper().Equals(penName.ToUpper()))
                    {
                        return pena;
                    }
                }
            }

            // Pena is a reference type here, since callers compare the result with null, so this
            // returns null.
            return default(Pena);
        }

        /// <summary>
        /// Hide a pen with the specific tag name
        /// </summary>
        /// <param name="tagName">Tag name which is connected with the pen</param>
        /// <param name="isHide">True if hide, false if enable</param>
        public void HidePen(string tagName, bool isHide)
        {
            var ctag = tagName;
            // The match here is exact and case-sensitive, unlike FindPen and RemovePen, which
            // compare upper-cased tags. A pen whose tag differs only in case is not found here and
            // falls through to the stored-setting branch.
            var pena = this.suiteTrendObject.trendObject.Penas.FirstOrDefault(p => (p as Pena)?.Tag == ctag);

            if (pena == null)
            {
                // When no pen carries this tag yet, the hide state is stored as a setting under
                // the key "isHide", the parameter name via nameof. Renaming the parameter changes
                // that key.
                this.SetPenSetting(ctag, nameof(isHide), isHide);

                return;
            }

            this.suiteTrendObject.trendObject.HidePen(pena, isHide);
        }

        /// <summary>
        /// Remove a pen from tendObject with the specific tag name.
        /// </summary>
        /// <param name="tagName">Tag name which is connected with the pen</param>
        public void RemovePen(string tagName)
        {
            // Matches are collected first and removed afterwards, because removing from Penas
            // while the foreach walks it would invalidate the enumerator. Every pen whose tag
            // matches is removed, not just the first, so duplicate tags all go.
            List<IPena> listOfPensRemove = new List<IPena>();
            if (tagName != null)
            {
                foreach (Pena pena in this.suiteTrendObject.trendObject.Penas)
                {
                    if (pena.Tag.ToUpper().Equals(tagName.ToUpper()))
                    {
                        listOfPensRemove.Add(pena);
                    }
                }

                foreach (Pena virt_pena in listOfPensRemove)
                {
                    this.suiteTrendObject.trendObject.RemovePen(virt_pena);
                }
            }           
        }

        #endregion
    }
    #endregion
}
