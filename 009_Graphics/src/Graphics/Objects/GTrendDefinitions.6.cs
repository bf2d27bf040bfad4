/*
 * Copies trend-display settings from another GTrendDefinitions into this one, either a single
 * named property or, when the name is null or empty, a fixed group of them. It also tracks a
 * change-notified flag for whether a common property is equal, and reports an error state from its
 * initial pens. Before serialization, that error state decides whether Validate runs.
 */
using Graphics.Common;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
using WPFHelpers.Collections;
using Kernel.Helpers;
using GFilters.Common;

namespace Graphics.Objects
{
    public partial class GTrendDefinitions : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Methods

        /// <summary>
        /// Only a GTrendDefinitions argument is used. Any other type, or null, leaves this object
        /// unchanged because the cast yields null and the method returns. An unknown property name
        /// matches no case and also changes nothing.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GTrendDefinitions data = newValue as GTrendDefinitions;

            if (data == null) return;

            switch (propertyName)
            {
                case "TagEndDate": TagEndDate = data.TagEndDate; break;
                // Initial pens are passed to SetInitialPens rather than assigned, unlike every
                // other property here.
                case "InitialPens": SetInitialPens(data.InitialPens); break;
                case "ShowPenArea": ShowPenArea = data.ShowPenArea; break;
                case "ShowToolbar": ShowToolbar = data.ShowToolbar; break;
                case "StartCursor": StartCursor = data.StartCursor; break;
                case "StartPaused": StartPaused = data.StartPaused; break;
                case "AdditionalPens": AdditionalPens = data.AdditionalPens; break;
                case "TrendGridIndex": TrendGridIndex = data.TrendGridIndex; break;
                case "TagInitialDate": TagInitialDate = data.TagInitialDate; break;
                case "SamplingFactor": SamplingFactor = data.SamplingFactor; break;
                case "InitialDuration": InitialDuration = data.InitialDuration; break;
                case "UseDownsampling": UseDownsampling = data.UseDownsampling; break;
                case "PenAreaGridIndex": PenAreaGridIndex = data.PenAreaGridIndex; break;
                case "ShowTimestampArea": ShowTimestampArea = data.ShowTimestampArea; break;
                case "ShowMultipleScales": ShowMultipleScales = data.ShowMultipleScales; break;
                case "LimitAdditionalPens": LimitAdditionalPens = data.LimitAdditionalPens; break;
                case "TimestampAreaGridIndex": TimestampAreaGridIndex = data.TimestampAreaGridIndex; break;
                // A null or empty name copies the settings listed below in one pass.
                // AdditionalPens and LimitAdditionalPens are not in this group, so they are only
                // copied when named explicitly.
                case null:
                case "":
                    TrendGridIndex = data.TrendGridIndex;
                    PenAreaGridIndex = data.PenAreaGridIndex;
                    TimestampAreaGridIndex = data.TimestampAreaGridIndex;
                    StartPaused = data.StartPaused;
                    StartCursor = data.StartCursor;
                    ShowPenArea = data.ShowPenArea;
                    ShowToolbar = data.ShowToolbar;
                    ShowTimestampArea = data.ShowTimestampArea;
                    ShowMultipleScales = data.ShowMultipleScales;
                    InitialDuration = data.InitialDuration;
                    TagInitialDate = data.TagInitialDate;
                    TagEndDate = data.TagEndDate; 
                    SetInitialPens(data.InitialPens);
                    UseDownsampling = data.UseDownsampling;
                    SamplingFactor = data.SamplingFactor;
                    break;
            }
        }

        #endregion

        #region ICommonProperty

        [System.ComponentModel.Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set 
            {
                // Returning early on an equal value means SetChanged fires only on a real change,
                // so bound listeners see no redundant notifications.
                if (isCommonPropertyEqual == value) return;
                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
        /// <summary>
        /// The body is empty; because the method is virtual, a derived class may override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion

        /// <summary>
        /// Validacion de la característica
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool HasError
        {
            // This returns true at the first pen that reports an error. An empty pen list gives
            // false.
            get
            {
                foreach (var pen in initialPens)
                {
                    if (pen.HasError)
                        return true;
                }
                return false;
            }
        }

        #region Events

        /// <summary>
        /// The OnSerializing attribute makes the serializer call this method before it writes the
        /// object.
        /// </summary>
        [OnSerializing()]
        void ValidateOnSerializing(StreamingContext context)
        {
            if (HasError)
            {
                var mensajes = new List<MessageData>();
                // Validate runs only when a pen is in error. The messages it collects are cleared
                // right after, so none are passed on to the caller.
                Validate("", ref mensajes, "", "",  "",  "");
                mensajes.Clear();
            }
        }

        #endregion
    }
}
