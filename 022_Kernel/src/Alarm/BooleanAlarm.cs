/*
 * Raises or clears an alarm on a boolean tag, depending on whether the tag's current value matches
 * the configured trigger state. Check reads the monitored tag and calls setAlarm with the value as
 * text, or clears the alarm. An enable flag is kept as a TagProperty placed right after the base
 * class parameters, so the header, export and import routines each add one column after the base
 * columns. initProperties and SetTag bind the tag and the enable property. updateBooleanAlarm then
 * passes the tag to updateAlarm only while the alarm is enabled.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Kernel.Tag;
using Kernel.Messages;
using Kernel.Helpers;

namespace Kernel.Alarm
{
    /// <summary>
    /// Classe che permette la gestione degli allarmi su valori di tipo booleano
    /// </summary>
    [DataContract(Namespace = "Kernel.Alarm", Name = "BooleanAlarm")]
    public class BooleanAlarm : AbstractAlarm, IBooleanAlarm, IAlarm, ICloneable, IDisposable, IAlarmEnabled
    {
        public BooleanAlarm() : base() { }


        /// <summary>
        /// The enable property is bound to the same tag and initialised as a boolean at index
        /// base.NumParams, the slot that follows the inherited parameters.
        /// </summary>
        public BooleanAlarm(ITag tag, AlarmFields alarmType, bool isEnabled) : base (tag)
        {
            AlarmType   = alarmType;            
            enabledProperty  = new TagProperty(tag);            
            enabledProperty.Init(EnumTagType.Boolean, base.NumParams);
            enabledProperty.ValueBool = isEnabled;

            monitoredTag = tag;
        }


        public override string Type
        {
            get
            {
                // Any AlarmType other than True, including values that are neither True nor False,
                // is reported as "False".
                if (AlarmType == AlarmFields.True) return "True";
                return "False";
            }
        }


        public ITag ParentTag
        {
            get { return monitoredTag; }
            set { monitoredTag = value; }
        }

        public override void Check()
        {
            try
            {
                // With no tag bound, nothing is evaluated and the alarm keeps its previous state.
                if (monitoredTag != null)
                {
                    // Both rules together act as an equality test: for example, AlarmType False
                    // with a value of false raises the alarm with text "False". Any other
                    // AlarmType never raises it.
                    if (((monitoredTag.Value.ValueBool) && (AlarmType == AlarmFields.True))
                        || ((!monitoredTag.Value.ValueBool) && (AlarmType == AlarmFields.False)))
                    {
                        setAlarm(true, monitoredTag.Value.ValueBool.ToString());
                    }
                    else
                    {
                        setAlarm(false, null);
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged as warnings and not rethrown, so a failing check leaves
                // the alarm state unchanged.
                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.warning,
                    RuntimeSource.Alarm,
                    "Boolean Alarm Check(): " + exc.Message,
                    exc
                );
            }
        }

        internal override Byte NumParams
        {
            get
            {
                // The one extra parameter is the enable flag.
                return (Byte)(base.NumParams + 1);
            }
        }


        internal override void GetHeader(StringLine sl)
        {
            base.GetHeader(sl);
            // The column order here must match GetParams and SetParams.
            sl.Add(StringTable.BooleanAlarm_Header_Enable);
        }


        internal override void GetParams(StringLine sl)
        {
            base.GetParams(sl);
            sl.Add(IsEnabled.ValueString);
        }


        internal override void SetParams(StringLine sl, int offSet)
        {
            base.SetParams(sl, offSet);
            // The enable value is read at base.NumParams + offSet. For example, 5 base parameters
            // and an offset of 2 read element 7.
            IsEnabled.ValueString = sl.GetElement(base.NumParams + offSet);
        }


        public override void initProperties(ITag tag)
        {
            base.initProperties(tag);
            monitoredTag = tag;

            initEnabledProperty(tag);
        }

        /// <summary>
        /// Only tag references that are still null are filled in; an existing monitored tag or
        /// enable-property tag is never replaced.
        /// </summary>
        public override void SetTag(ITag tag)
        {
            if (monitoredTag == null)
            {
                monitoredTag = tag;
            }

            if ((enabledProperty != null) && (enabledProperty.Tag == null))
            {
                enabledProperty.Tag = tag;
            }

            base.SetTag(tag);
        }


        [DataMember(Order = 2, Name = "IsEnabled")] /* SERIALIZZAZIONE PER GRPC */
        private TagProperty enabledProperty;     //abilitazione dell'allarme        
        private ITag        monitoredTag;     //tag da monitorare

        
        private void initEnabledProperty(ITag tag)
        {
            // With no enable property there is nothing to bind or initialise.
            if (enabledProperty         == null) { return; }

            if (enabledProperty.Tag     == null)
            {
                // The index and tag are set only while the property is still unbound, so an
                // existing binding is kept.
                enabledProperty.Index = base.NumParams;
                enabledProperty.Tag = tag;
            }

            // For a TagBool, the enable flag is overwritten with the tag's own setting for the
            // matching direction, replacing any value set earlier.
            if (tag is TagBool)
            {
                if (AlarmType == AlarmFields.True)
                {
                    enabledProperty.ValueBool = ((TagBool)tag).IsBooleanAlarmTrueEnabled;
                }
                else if (AlarmType == AlarmFields.False)
                {
                    enabledProperty.ValueBool = ((TagBool)tag).IsBooleanAlarmFalseEnabled;
                }
            }
        }


        /// <summary>
        /// While enabled, the monitored tag is handed to updateAlarm with true. Otherwise null and
        /// false are passed.
        /// </summary>
        public void updateBooleanAlarm()
        {
            if ((enabledProperty.ValueBool))
            {
                updateAlarm(monitoredTag, true);
            }
            else
            {
                updateAlarm(null, false);
            }
        }

        /// <summary>
        /// abilita la gestione della push degli allarmi
        /// </summary>
        public bool CanPush
        {
            get
            {
                return canPush;
            }
            set
            {
                canPush = value;
            }
        }
        private bool canPush = true;

        /********************************************************************/
        #region IAlarmEnabled
        public ITagProperty IsEnabled
        {
            get { return enabledProperty; }
        }
        #endregion
        /********************************************************************/

        /*************************
         *  IDisposable          *
         *************************/
        #region IDisposable

        public override void Dispose(bool disposing)
        {
            // A repeated Dispose call returns early, so the enable property is disposed at most
            // once.
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                if (enabledProperty != null)
                {
                    enabledProperty.Dispose();
                    enabledProperty = null;
                }
                monitoredTag = null;
            }
            base.Dispose(disposing);

            disposed = true;
        }
        private bool disposed = false;

        #endregion


        /********************************************************************/
        /// <summary>
        /// Clona l'oggetto corrente.
        /// </summary>
        /// <param name="tag">Tag di riferimento a cui collegarsi</param>
        public override object Clone(object tag)
        {
            // The enable property is cloned against the passed tag and assigned to the copy. When
            // it is null, the copy keeps whatever the base clone produced.
            BooleanAlarm clonedAlarm = base.Clone(tag) as BooleanAlarm;

            if (enabledProperty != null)
            {
                clonedAlarm.enabledProperty = enabledProperty.Clone(tag) as TagProperty;
            }

            return clonedAlarm;
        }

        /********************************************************************/
    }
}
