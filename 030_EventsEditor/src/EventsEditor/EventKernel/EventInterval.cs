/*
 * Defines an interval-type event. Only the user-defined TimeSpan is serialized. The two DateTime
 * fields are runtime state and come back as default(DateTime) after deserialization. Disposal only
 * forwards to the base class, once.
 */
using System;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;


namespace EventsEditor.EventKernel
{
    [DataContract(Namespace = "EventsEditor.EventKernel", Name="EventInterval")]
    public class EventInterval : AbstractEvent , IEventIntervalTrigger 
    {
        /// <summary>
        /// This field is the only data member in the class.
        /// </summary>
        [DataMember(Name="IntervalTrigger")]
        TimeSpan _intervalTimeTrigger; // user defined !
        DateTime _intervalTimeTriggerInitDt; // RUNTIME
        DateTime _intervalTimeTriggerTemp; // RUNTIME

        public override EnumEventType Type
        {
            get
            {
                return EnumEventType.Interval;
            }
        }

        public override string StringType
        {
            get
            {
                return StringTable.ListEvent_ComboInterval;
            }
        }

        #region IEventIntervalTrigger Members

        /// <summary>
        /// The setter does no validation, so a zero or negative TimeSpan is stored as given.
        /// </summary>
        public TimeSpan IntervalTrigger
        {
            get
            {
                return _intervalTimeTrigger;
            }
            set
            {
                _intervalTimeTrigger = value;
            }
        }

        /// <summary>
        /// intial and runtime metrics
        /// reset each event if we successfuly fire
        /// </summary>
        public DateTime IntervalTimeTriggerInitDt
        {
            get
            {
                return _intervalTimeTriggerInitDt;
            }
            set
            {
                _intervalTimeTriggerInitDt = value;
            }
        }
        /// <summary>
        /// Nothing in this class ties this value to IntervalTimeTriggerInitDt; the code that runs
        /// the schedule decides how the two are compared.
        /// </summary>
        public DateTime IntervalTimeTriggerTemp
        {
            get
            {
                return _intervalTimeTriggerTemp;
            }
            set
            {
                _intervalTimeTriggerTemp = value;
            }
        }
        #endregion

        #region Editor Messages helper
        public override Kernel.Messages.EditorReference GetEditorReference()
        {
            // The reference has the same shape as the condition event's, with the type name
            // "Interval".
            return new Kernel.Messages.EventsEditorReference(this.Id, this.Type.ToString());
        }
        #endregion

        bool _disposed = false;
        /// <summary>
        /// No fields of its own are released here; the flag keeps repeated calls from reaching the
        /// base class more than once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(_disposed) {
                return;
            }
            base.Dispose(disposing);
            _disposed = true;
        }
    }

}
