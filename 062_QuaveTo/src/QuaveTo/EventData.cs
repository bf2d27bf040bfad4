using System ;
using System.Reflection ;
using System.Security.Cryptography ;
using System.Security.Cryptography.X509Certificates ;

namespace QuaveTo {
	/// <summary>
/// Event data
/// </summary>
    public class EventData {
        /// <summary>
/// Changed mask
/// </summary>
        public int ChangeMask = 0 ;
		/// <summary>
/// New status
/// </summary>
        public int NewState = 0 ;
		/// <summary>
/// Source name
/// </summary>
        public string Source ;
		/// <summary>
/// Time
/// </summary>
        public DateTime Time ;
		/// <summary>
/// Event message
/// </summary>
        public string Message ;
		/// <summary>
/// Event type
/// </summary>
        public int EventType = 0 ;
		/// <summary>
/// Event category
/// </summary>
        public int EventCategory = 0 ;
		/// <summary>
/// Severity 
/// </summary>
        public int Severity = 0 ;
		/// <summary>
/// Condition name
/// </summary>
        public string ConditionName ;
		/// <summary>
/// Subcondition name
/// </summary>
        public string SubconditionName ;
		/// <summary>
/// Quality
/// </summary>
        public int Quality = 0 ;
		/// <summary>
/// Confirmation required flag
/// </summary>
        public bool AckRequired = false ;
		/// <summary>
/// Activation time
/// </summary>
        public DateTime ActiveTime ;
		/// <summary>
/// Cookie
/// </summary>
        public int Cookie = 0 ;
		/// <summary>
/// Number of additional parameters
/// </summary>
        public int NumEventAttrs = 0 ;
		/// <summary>
/// Additional parameters values
/// </summary>
        public object[] EventAttributes ;
		/// <summary>
/// Actor identifier
/// </summary>
        public string ActorID ;
		/// <summary>
/// Initializes a new instance of the <seealso cref="EventData"/> class
/// </summary>
        public EventData() {
            // A new record gets its time in UTC when it is built, so it has a time even if the
            // source supplies none. Its Kind is Utc, so convert it before showing local time.
            Time = DateTime.UtcNow ;
            // ActiveTime is a non-nullable DateTime, so DateTime.MinValue stands for "not
            // activated yet". Anything reading ActiveTime should treat that value as unset, not as
            // a real moment.
            ActiveTime = DateTime.MinValue ;
        }
    }


}
