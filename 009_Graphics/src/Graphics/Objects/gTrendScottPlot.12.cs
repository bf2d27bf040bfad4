/*
 * Looks up trend pens by tag name and exposes each pen's SPC flags, values and settings, plus
 * "entire data" retrieval for all pens or chosen ones. FindPen strips any path from both the
 * requested name and each pen's tag, upper-cases them and returns the first exact match; the
 * Has/Get queries and GetEntireData(tags) all resolve pens through it. The SPC getters log a
 * critical message and return a fallback (0, or -1 for sigma) when the pen is missing or the
 * matching SPC flag is off. SetAllPensSPC and SetPenSPC collect pens and hand them to
 * ApplySpcToPens, which changes only the settings that differ and asks trendPlot to regenerate the
 * affected lines. Everything depends on the shared trendPlot field and does nothing or returns
 * empty results while it is null.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, INumberOfDecimals
    {

        /// <summary>
        /// metodo per il recupero della penna
        /// </summary>
        /// <param name="a">nome del tag o pathtag</param>
        Pena FindPen(string a)
        {
            // Null or empty names return null before any path handling, so callers get "not found"
            // instead of a failure inside GetNameFromPath.
            if (string.IsNullOrEmpty(a))
                return null;

            //se il path tag contiene / prendo il solo nome
            a = Kernel.Helpers.Paths.GetNameFromPath(a).ToUpper();

            if (this.trendPlot != null)
            {
                // The first match wins: if two pens normalize to the same name, FindPen never
                // returns the later ones, unlike SetPenSPC, which collects every match.
                foreach (var p in this.trendPlot.Pens)
                {
                    var b = p.Tag;
                    // Pens with no tag can never match and are skipped.
                    if (!string.IsNullOrEmpty(b))
                    {
                        b = Kernel.Helpers.Paths.GetNameFromPath(b).ToUpper();
                        //L'uso di Equals e non Contains mi trova tag simili ma diversi
                        //es TA21 TA21a. PErò non mi mette a posto "Node1:."
                        //Ho messo toUpper per sicurezza
                        if (b.Equals(a))
                            return p;
                    }
                }
                return null;
            }
            else
                return null;

        }




        #region ISPC

        /// <summary>
        /// Unlike the Get methods, the Has methods never log: an unknown tag and a disabled flag
        /// both give false.
        /// </summary>
        public bool HasPenSPCMin(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
                return pen.SPC_Min;
            else
                return false;
        }

        public bool HasPenSPCMax(string tagName)
        {
            var pen = FindPen(tagName);
            return pen != null && pen.SPC_Max;
        }

        public bool HasPenSPCAvg(string tagName)
        {
            var pen = FindPen(tagName);
            return pen != null && pen.SPC_Average;
        }

        public bool HasPenSPCDev(string tagName)
        {
            var pen = FindPen(tagName);
            return pen != null && (pen.SPC_StandardDeviation);
        }


        /// <summary>
        /// The sigma is returned only when standard deviation is enabled; otherwise a critical
        /// message naming the tag and the deviation setting is logged and -1 is returned.
        /// </summary>
        public int GetPenSPCDevSigma(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
            {
                if (pen.SPC_StandardDeviation)
                    return pen.Spc_StandardDeviationSigma;
            }

            var message = string.Format(ConfigSuite.Internationalization.StringTable.Pen_SPC_NotConfigured, tagName, ConfigSuite.Internationalization.StringTable.SPC_StandardDeviation);
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Critical,
                Kernel.Messages.RuntimeSource.GENERICFUNCTION,
                message
                );

            return -1;
        }

        /// <summary>
        /// The fallback 0 cannot be told apart from a real minimum of 0, so callers that care
        /// should check HasPenSPCMin first.
        /// </summary>
        public double GetPenSPCMin(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
            {
                if (pen.SPC_Min)
                {
                    return pen.SpcMinValue;
                }
            }

            var message = string.Format(ConfigSuite.Internationalization.StringTable.Pen_SPC_NotConfigured, tagName, ConfigSuite.Internationalization.StringTable.SPC_Min);
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Critical,
                Kernel.Messages.RuntimeSource.GENERICFUNCTION,
                message
                );

            return 0;
        }

        public double GetPenSPCMax(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
            {
                if (pen.SPC_Max)
                {
                    return pen.SpcMaxValue;
                }
            }

            var message = string.Format(ConfigSuite.Internationalization.StringTable.Pen_SPC_NotConfigured, tagName, ConfigSuite.Internationalization.StringTable.SPC_Max);
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Critical,
                Kernel.Messages.RuntimeSource.GENERICFUNCTION,
                message
                );

            return 0;
        }


        public double GetPenSPCAvg(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
            {
                if (pen.SPC_Average)
                {
                    return pen.SpcAvgValue;
                }
            }

            var message = string.Format(ConfigSuite.Internationalization.StringTable.Pen_SPC_NotConfigured, tagName, ConfigSuite.Internationalization.StringTable.SPC_Average);
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Critical,
                Kernel.Messages.RuntimeSource.GENERICFUNCTION,
                message
                );

            return 0;
        }

        public double GetPenSPCDev(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
            {
                if (pen.SPC_StandardDeviation)
                {
                    return pen.SpcDevValue;
                }
            }

            var message = string.Format(ConfigSuite.Internationalization.StringTable.Pen_SPC_NotConfigured, tagName, ConfigSuite.Internationalization.StringTable.SPC_StandardDeviation);
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Critical,
                Kernel.Messages.RuntimeSource.GENERICFUNCTION,
                message
                );

            return 0;
        }


        /// <summary>
        /// This is gated by the standard deviation flag, like GetPenSPCDev, and logs the same
        /// message when it is off.
        /// </summary>
        public double GetPenSPCDevPositive(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
            {
                if (pen.SPC_StandardDeviation)
                {
                    return pen.SpcDevPosValue;
                }
            }

            var message = string.Format(ConfigSuite.Internationalization.StringTable.Pen_SPC_NotConfigured, tagName, ConfigSuite.Internationalization.StringTable.SPC_StandardDeviation);
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Critical,
                Kernel.Messages.RuntimeSource.GENERICFUNCTION,
                message
                );

            return 0;

        }

        /// <summary>
        /// This uses the same gating and message as GetPenSPCDevPositive, returning the negative
        /// band value instead.
        /// </summary>
        public double GetPenSPCDevNegative(string tagName)
        {
            var pen = FindPen(tagName);
            if (pen != null)
            {

                if (pen.SPC_StandardDeviation)
                {
                    return pen.SpcDevNegValue;
                }
            }

            var message = string.Format(ConfigSuite.Internationalization.StringTable.Pen_SPC_NotConfigured, tagName, ConfigSuite.Internationalization.StringTable.SPC_StandardDeviation);
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Critical,
                Kernel.Messages.RuntimeSource.GENERICFUNCTION,
                message
                );

            return 0;
        }


        public void SetAllPensSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (trendPlot != null)
            {
                // ApplySpcToPens iterates this copied list rather than trendPlot.Pens itself.
                var pens = new List<Pena>(trendPlot.Pens);

                ApplySpcToPens(pens, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
            }
        }

        /// <summary>
        /// Matching here compares the full tag case-insensitively without stripping the path, so
        /// "Node1/TA21" and "TA21" do not match here although FindPen treats them as equal.
        /// </summary>
        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (string.IsNullOrEmpty(tagName))
                return;

            var pens = new List<Pena>();
            if (trendPlot != null)
            {
                foreach (var p in this.trendPlot.Pens)
                {
                    // Pens without a tag are skipped, and every pen whose tag matches is updated,
                    // duplicates included.
                    if (p.Tag != null && p.Tag.ToUpper().Equals(tagName.ToUpper()))
                    {
                        pens.Add(p);
                    }
                }
            }

            // When trendPlot is null the list is empty and the call does nothing.
            ApplySpcToPens(pens, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Each SPC line is regenerated only when its flag actually changes, so repeating a call
        /// with the same values does no plot work. Both callers supply an empty list when trendPlot
        /// is null, so trendPlot is non-null whenever the loop body runs.
        /// </summary>
        void ApplySpcToPens(List<Pena> pens, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            foreach (var p in pens)
            {
                //se modificato rigenero la linea
                if (p.SPC_Min != showSpcMin)
                {
                    p.SPC_Min = showSpcMin;
                    this.trendPlot.SetUnsetSpcPen(p, showSpcMin, "Min");
                }
                if (p.SPC_Max != showSpcMax)
                {
                    p.SPC_Max = showSpcMax;
                    this.trendPlot.SetUnsetSpcPen(p, showSpcMax, "Max");
                }
                if (p.SPC_Average != showSpcAvg)
                {
                    p.SPC_Average = showSpcAvg;
                    this.trendPlot.SetUnsetSpcPen(p, showSpcAvg, "Average");
                }

                //modifico se o standard Deviation è cambiata o Sigma è cambiato
                if (p.SPC_StandardDeviation != showSpcDev || p.Spc_StandardDeviationSigmaIndex != spcDevSigma - 1)
                {
                    p.SPC_StandardDeviation = showSpcDev;
                    p.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1;
                    this.trendPlot.SetUnsetSpcPen(p, showSpcDev, "StandardDeviationPositive");
                    this.trendPlot.SetUnsetSpcPen(p, showSpcDev, "StandardDeviationNegative");

                }
            }

        }

        #endregion

        #region IEntire Data

        /// <summary>
        /// recupera gli entire data di TUTTE le penne della trend
        /// </summary>
        /// <returns>la lista di tutti i dati della trend</returns>
        public System.Collections.Generic.List<System.Collections.Generic.List<object>> GetEntireData()
        {
            // An empty list is returned instead of null, so callers can iterate the result without
            // checks.
            if (this.trendPlot == null || this.trendPlot.Pens == null)
                return new System.Collections.Generic.List<System.Collections.Generic.List<object>>();

            // The current pens are copied before being passed to trendPlot.GetEntireData.
            var pens = this.trendPlot.Pens.ToList();
            return this.trendPlot.GetEntireData(pens);
        }

        /// <summary>
        /// recupera gli entire data relativi ai tag passati come parametro, recupero in quest'ordine.
        /// Se la lista è vuota i dati restituiti sono vuoti.
        /// Se ci sono tag non corrispendenti a quelli della trend vengono proprio ignorati.
        /// Se passo doppioni, vengono restituiti doppioni.
        /// </summary>
        /// <returns>Tutti i dati della trend</returns>
        public System.Collections.Generic.List<System.Collections.Generic.List<object>> GetEntireData(List<string> tags)
        {
            // A null tag list or a missing plot gives an empty result. An empty tag list gives
            // trendPlot.GetEntireData an empty pen list.
            if (tags == null || this.trendPlot == null)
                return new System.Collections.Generic.List<System.Collections.Generic.List<object>>();

            var pens = new List<Pena>();
            foreach (var temp in tags)
            {
                // Because FindPen normalizes names, "node1/ta21" and "TA21" resolve to the same
                // pen. Unknown tags are dropped, and repeated tags add the same pen again, in the
                // order given.
                var pen = FindPen(temp);
                if (pen != null)
                    pens.Add(pen);
            }

            return this.trendPlot.GetEntireData(pens);
        }



        #endregion


    }

}
