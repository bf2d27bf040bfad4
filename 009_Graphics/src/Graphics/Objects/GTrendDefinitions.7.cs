using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GTrendDefinitions :
        INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, Properties.IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Properties
#if false // repeat of GTrendDefinitions.8.cs
        public delegate DictionaryOfScreenTags ScreenTags();
#endif
        #endregion
        #region Methods
#if false // repeat of GTrendDefinitions.8.cs
        /// <summary>
        /// Every pen is validated even after one fails, because &amp;= does not short-circuit, so
        /// errors collects all problems. No pens gives true.
        /// </summary>
        public virtual bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool val = true;
            foreach (var pen in this.initialPens)
                val &= pen.Validate(ref errors, ScreenTagDic?.Dic, propertyName, objectName, fileName);
            return val;
        }
        public void UpdateTooltip()
        {
            this.SetChanged("TooltipName");
        }

        [OnDeserialized]
        private void InitializeAfterDeserialize(StreamingContext context)
        {
            // Records ShowMultipleScales as it was when loaded.
            initialShowMultipleScales = ShowMultipleScales;

            // Deserialization can leave these fields null or zero; each gets a usable default.
            if (additionalPens == null)
                additionalPens = new List<string>();

            if (spcThickness == 0.0d)
                spcThickness = 1;

            if (samplingFactor == null)
                samplingFactor = 1;
        }
#endif

        /// <summary>
        /// Maps the legend position to a quoted corner code: 0 nw, 1 ne, 2 sw. Null, 3 and any
        /// other value give 'se'. The quotes are part of the result.
        /// </summary>
        public string ConvertTrendPositionHtml()
        {
            var num = legendPosition ?? 3;
            if (num == 0)
                return "'nw'";
            if (num == 1)
                return "'ne'";
            if (num == 2)
                return "'sw'";
            return "'se'";
        }
#if false // repeat of GTrendDefinitions.8.cs
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // isDirty doubles as the disposed flag, so a second call does nothing.
            if (isDirty)
                return;

            if (disposing && initialPens != null)
            {
                // Handlers come off first so that nulling and clearing the pens below do not call
                // back into this object.
                initialPens.UnregisterOnCollectionChanged(OnInitialPensCollectionChanged);
                initialPens.UnregisterOnPropertyChanging(OnInitialPensChanging);
                int index1;
                for (index1 = 0; index1 < initialPens.Count; ++index1)
                {
                    // Null entries are skipped.
                    if (initialPens[index1] == null)
                        continue;
                    if (initialPens[index1].GPenColor != null)
                    {
                        initialPens[index1].GPenColor.UnregisterOnPropertyChanged(OnPenPropertyChanged);
                        initialPens[index1].GPenColor.UnregisterOnPropertyChanging(OnPenPropertyChanging);
                    }
                    initialPens[index1].UnregisterOnPropertyChanged(OnPenPropertyChanged);
                    initialPens[index1].UnregisterOnPropertyChanging(OnPenPropertyChanging);
                    initialPens[index1].Dispose();
                }

                int index2 = 0;
                for (int count = initialPens.Count; index2 < count; ++index2)
                    initialPens[index2] = null;

                initialPens.Clear();
                initialPens = null;

                if (extraPenNames != null)
                {
                    for (int index3 = 0; index3 < extraPenNames.Count; ++index3)
                        extraPenNames[index3] = null;
                    extraPenNames.Clear();
                    extraPenNames = null;
                }
            }

            isDirty = true;
        }
#endif
        #endregion
    }
}
